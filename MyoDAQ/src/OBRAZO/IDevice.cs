/*
 * Defines the abstract device that subclasses fill in with JSON serialization and identity and
 * connection properties, while the base class holds the device info and force ranges and raises
 * change notifications for them. Every command sent through a device gets that device's DeviceId
 * written into its "params" map before the shared CommCall forwards it. SendCommandCborAsync runs
 * the blocking CBOR send on a thread-pool task.
 */
using System;
using System.Threading.Tasks;
using PELRETO.Flatbuffers;
using Dahomey.Cbor.ObjectModel;
using Newtonsoft.Json;
using OBRAZO.Config;

namespace OBRAZO
{
    namespace CommUpdate
    {
        public abstract class IDevice : NotifyPropertyChanged
        {
            public abstract string SerializeToJSON();
            public abstract void DeserializeFromJSON(string json);

            /// <summary>
            /// This is the value AddDeviceId writes into each outgoing command's "params" map.
            /// </summary>
            public abstract UInt64 DeviceId { get; set; }
            public abstract string Name { get; set; }
            public abstract DateTime ConnectedTime { get; set; }
            public abstract DateTime DisconnectedTime { get; set; }
            public abstract DateTime LastCommTime { get; set; }
            public abstract bool IsConnected { get; set; }
            public abstract DeviceChannelsInfo ChannelsInfo { get; set; }
            public abstract DeviceUnits CurrentUnit { get; set; }

            PELRETO.Flatbuffers.ForceRangesT? _forceRanges;
            PELRETO.Flatbuffers.DeviceInfoT? _deviceinfoT;

            public PELRETO.Flatbuffers.DeviceInfoT? DeviceInfo
            {
                get { return _deviceinfoT; }
                set
                {
                    _deviceinfoT = value;
                    // Notification is raised on every set, even when the new value equals the old
                    // one.
                    OnNotifyPropertyChanged(nameof(DeviceInfo));
                }
            }

            public PELRETO.Flatbuffers.ForceRangesT? ForceRanges
            {
                get { return this._forceRanges; }
                set
                {
                    this._forceRanges = value;
                    // As with DeviceInfo, every set notifies, with no check for an unchanged
                    // value.
                    OnNotifyPropertyChanged(nameof(ForceRanges));
                }
            }
            /// <summary>
            /// The caller's cmd object is changed in place, because its "params" map gains
            /// "deviceid". CommCall is then called with its own deviceid argument set to false, and
            /// func receives the reply while payload travels beside the command.
            /// </summary>
            public void SendCommand(CborObject cmd, bool deviceid = true, PELRETO.ResponseFunction? func = null, byte[] payload = null, PELRETO.DATA_TYPES payloadType = PELRETO.DATA_TYPES.NONE)
            {
                if (deviceid && cmd != null)
                {
                    CborObject? p = cmd["params"] as CborObject;
                    if (p == null)
                        cmd["params"] = p = new CborObject();
                    p["deviceid"] = DeviceId;
                }

                Shared.Instance().CommCall.SendCommand(AddDeviceId(in cmd, true), func, false, payload, payloadType);
            }

            /// <summary>
            /// The ! only silences the nullable warning and does not check the value, so a caller
            /// can still get null back when the underlying call produces no reply.
            /// </summary>
            public CborObject SendCommandCbor(CborObject cmd, bool deviceid = true, byte[] payload = null, PELRETO.DATA_TYPES payloadType = PELRETO.DATA_TYPES.NONE)
            {
                return Shared.Instance().CommCall.SendCommandCbor(AddDeviceId(in cmd, true), false, payload, payloadType)!;
            }

            /// <summary>
            /// Task.Run moves the blocking SendCommandCbor call off the caller's thread, so
            /// awaiting it does not block that thread.
            /// </summary>
            public async Task<CborObject> SendCommandCborAsync(CborObject cmd, bool deviceid = true, byte[] payload = null, PELRETO.DATA_TYPES payloadType = PELRETO.DATA_TYPES.NONE)
            {
                return await Task.Run(() =>
                {
                    return SendCommandCbor(cmd, deviceid, payload, payloadType)!;
                });
            }

            /// <summary>
            /// The in modifier only stops the reference from being reassigned, and the CborObject
            /// itself is still modified. A null cmd is returned unchanged.
            /// </summary>
            private CborObject AddDeviceId(in CborObject cmd, bool add = true)
            {
                // I dont know if we really want to have the deviceid here... since basically it should be bound on the PELRETO side of things.
                // Alternativly block any communcation with other devices.
                if (add && cmd != null)
                {
                    var p = cmd["params"] as CborObject;
                    if (p == null)
                        cmd["params"] = new CborObject();
                    // Params is read again after a possible replacement, so p refers to the map
                    // actually stored in cmd. This covers the case where "params" was missing or
                    // was not a map.
                    p = cmd["params"] as CborObject;
                    p!["deviceid"] = this.DeviceId;
                }

                return cmd;
            }
        }
    }
}
