/*
 * Holds a device's channel settings, turns unit and trace-type values into display text, and
 * models one device whose property setters raise change notifications. Device starts with defaults
 * for a four-channel chamber. Each public setter and its matching Set method write a field and
 * then notify. SetConnected records one timestamp as the connect or disconnect time and as the
 * last communication time. A change of CurrentUnit sets a private Dirty flag, and a task on a
 * timer clears it about a second later under _lock.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace OBRAZO
{
    namespace CommUpdate
    {
        /// <summary>
        /// A plain holder with no checks of its own; Device fills it with defaults, and the
        /// ChannelsInfo setter swaps the whole object.
        /// </summary>
        public class DeviceChannelsInfo
        {
            public UInt32 NumberOfChannels { get; set; }
            public DeviceUnits[] Units { get; set; }
            public DeviceUnits DefaultUnit { get; set; }
            public String TraceTitle { get; set; }
            public int[] ForceRanges { get; set; }
            public int DefaultForceRange { get; set; }
            public UInt32[] SampleRates { get; set; }
            public UInt32 DefaultSampleRate { get; set; }
            public String Name { get; set; }
        }

        public static class DeviceConstants
        {
            /// <summary>
            /// Units start at 1, so the unit value minus one is the array index, for example 1
            /// gives "mN".
            /// </summary>
            public static string UnitToString(DeviceUnits unit)
            {
                // A unit value outside 1 to 3 gives an index outside the three entries, so the
                // lookup throws IndexOutOfRangeException.
                return UnitStrings[(byte)unit - 1];
            }

            public static string TraceTypeToString(TraceTypes type)
            {
                // Here the enum value is the index directly, so 0 gives "None".
                return TraceTypeStrings[(int)type];
            }

            /// <summary>
            /// The order must follow the DeviceUnits numbering minus one.
            /// </summary>
            public static readonly string[] UnitStrings = { "mN", "Gram", "°C" };
            /// <summary>
            /// The order must follow the TraceTypes values, starting at index 0.
            /// </summary>
            public static readonly string[] TraceTypeStrings = { "None", "Force", "Temp" };
        }

        /// <summary>
        /// Device model with defaults for a four-channel chamber until the engine sends real
        /// channel info.
        /// </summary>
        class Device : IDevice
        {
            bool _dirty = false;
            string _name = "";
            DateTime _connectedTime = System.DateTime.MinValue;
            DateTime _disconnectedTime = System.DateTime.MinValue;
            DateTime _lastCommTime = System.DateTime.MinValue;
            ulong _deviceid = 0;
            /// <summary>
            /// Starts true, so a new device counts as connected until SetConnected(false) or the
            /// IsConnected setter changes it.
            /// </summary>
            bool _isConnected = true;
            DeviceUnits _currentUnit = DeviceUnits.mN;
            DeviceChannelsInfo _channelsInfo;
            /// <summary>
            /// Only the delayed reset of Dirty takes this lock; the setters run without it.
            /// </summary>
            object _lock = new object();

            public Device()
            {
                // The defaults are members of their lists: 200 is the first force range and 1000
                // is the last sample rate.
                _channelsInfo = new DeviceChannelsInfo()
                {
                    DefaultForceRange = 200,
                    DefaultSampleRate = 1000,
                    Units = new DeviceUnits[] { DeviceUnits.mN, DeviceUnits.Gram },
                    DefaultUnit = DeviceUnits.mN,
                    ForceRanges = new int[] { 200, 400, 800, 1600 },
                    Name = "Chamber",
                    NumberOfChannels = 4,
                    SampleRates = new UInt32[] { 1, 5, 10, 20, 40, 100, 1000 },
                    TraceTitle = "630/840"
                };

                // Assigning through the property raises change notification and sets Dirty once
                // from the construction-time value.
                CurrentUnit = _channelsInfo.DefaultUnit;
            }

            public override ulong DeviceId
            {
                get { return _deviceid; }
                set
                {
                    // Unlike IsConnected and CurrentUnit, this setter notifies even when the value
                    // is unchanged.
                    _deviceid = value;
                    OnNotifyPropertyChanged(nameof(DeviceId));
                }
            }

            public override string Name {
                get { return _name; }
                set
                {
                    _name = value;
                    OnNotifyPropertyChanged(nameof(Name));
                }
            }
            public override DateTime ConnectedTime {
                get { return _connectedTime; }
                set
                {
                    _connectedTime = value;
                    OnNotifyPropertyChanged(nameof(ConnectedTime));
                }
            }
            public override DateTime DisconnectedTime {
                get { return _disconnectedTime; }
                set
                {
                    _disconnectedTime = value;
                    OnNotifyPropertyChanged(nameof(DisconnectedTime));
                }
            }
            public override DateTime LastCommTime {
                get { return _lastCommTime; }
                set
                {
                    _lastCommTime = value;
                    OnNotifyPropertyChanged(nameof(LastCommTime));
                }
            }

            public override bool IsConnected {
                get
                {
                    return _isConnected;
                }
                set
                {
                    // Only a real change notifies, so setting the same value twice raises one
                    // event.
                    if (_isConnected != value)
                    {
                        _isConnected = value;
                        OnNotifyPropertyChanged(nameof(IsConnected));
                    }
                }
            }
            public override DeviceChannelsInfo ChannelsInfo { get { return _channelsInfo; }
                set
                {
                    // A new info object does not reset CurrentUnit to its DefaultUnit.
                    _channelsInfo = value;
                    this.OnNotifyPropertyChanged(nameof(ChannelsInfo));
                }
            }
            public override DeviceUnits CurrentUnit {
                get { return _currentUnit; }
                set
                {
                    // Setting the current unit again neither notifies nor marks the device dirty.
                    if (_currentUnit != value)
                    {
                        _currentUnit = value;
                        OnNotifyPropertyChanged(nameof(CurrentUnit));
                        // Set after the CurrentUnit notification, so listeners see the unit change
                        // before the Dirty pulse.
                        Dirty = true;
                    }
                }
            }

            /// <summary>
            /// Does the same as the DeviceId setter; the other Set methods match their setters in
            /// the same way.
            /// </summary>
            public void SetDeviceId(ulong id)
            {
                _deviceid = id;
                OnNotifyPropertyChanged(nameof(DeviceId));
            }

            public void SetName(string name)
            {
                _name = name;
                OnNotifyPropertyChanged(nameof(Name));
            }
            public void SetConnectedTime(DateTime time)
            {
                _connectedTime = time;
                OnNotifyPropertyChanged(nameof(ConnectedTime));
            }
            public void SetDisconnectedTime(DateTime time)
            {
                _disconnectedTime = time;
                OnNotifyPropertyChanged(nameof(DisconnectedTime));
            }
            public void SetLastCommTime(DateTime time)
            {
                _lastCommTime = time;
                OnNotifyPropertyChanged(nameof(LastCommTime));
            }
            /// <summary>
            /// One timestamp updates both the connect or disconnect time and the last communication
            /// time.
            /// </summary>
            public void SetConnected(bool connected)
            {
                // Writes the field rather than the IsConnected property, so the IsConnected
                // notification always comes last, after the time notifications, even when the
                // value is unchanged.
                _isConnected = connected;
                // Local time from DateTime.Now; the same value goes into both timestamps.
                DateTime dt = System.DateTime.Now;

                if (connected)
                    SetConnectedTime(dt);
                else
                    SetDisconnectedTime(dt);

                SetLastCommTime(dt);
                OnNotifyPropertyChanged(nameof(IsConnected));
            }

            public override string SerializeToJSON()
            {
                // Serializes this instance through Newtonsoft.Json as indented text.
                return Newtonsoft.Json.JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented);
            }
            public override void DeserializeFromJSON(string json)
            {
                // Always throws, so SerializeToJSON output cannot be read back into a Device.
                throw new NotSupportedException("Deserializing a device from JSON is not supported.");
            }

            /// <summary>
            /// Private; in this class only the CurrentUnit setter sets it to true.
            /// </summary>
            bool Dirty
            {
                get {
                    return _dirty;
                }
                set
                {
                    if (_dirty != value)
                    {
                        _dirty = value;

                        OnNotifyPropertyChanged(nameof(Dirty));

                        // Dirty clears itself about a second after being set, so listeners see a
                        // short true then false pulse.
                        if (_dirty)
                        {
                            // The continuation runs on a thread-pool thread. For example, a unit
                            // change at 0 s notifies true, and near 1 s the continuation sets
                            // false and notifies again.
                            Task.Delay(1000).ContinueWith(t=> {
                                lock (_lock)
                                {
                                    // The check under the lock skips the reset when the flag is
                                    // already false; the setter itself does not take the lock.
                                    if (_dirty)
                                        Dirty = false;
                                }
                            });
                        }
                    }
                }
            }
        }
    }
}
