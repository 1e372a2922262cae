/*
 * Handles each incoming device message under one static lock. A FlatBuffers payload is
 * deserialized into a MainT, and each of its entries is routed by device id and entry type. An
 * entry can register or remove a device, or append telegram data to that device's Latest630840
 * buffers in the session data, which is held through SessionDataLock. Markers are passed to the
 * active session view on the dispatcher. The session lock is released around those blocking calls.
 * After all entries, DoneUpdating runs on every Latest entry, then the sample count and timestamps
 * are stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using OBRAZO.Config;
using PELRETO.Flatbuffers;
using OBRAZO.CommUpdate;
using OBRAZO.CommUpdate.Latest;
using Dahomey.Cbor;
using Google.FlatBuffers;
using System.Windows;

namespace OBRAZO
{
  public class Updates : NotifyPropertyChanged
  {
    /// <summary>
    /// Static, so HandleMessage calls are serialized across every Updates instance, not just within
    /// one.
    /// </summary>
    static object _lock = new object();

    DateTime _lastUpdate = DateTime.MinValue;
    DateTime _lastIntervalUpdate = DateTime.MinValue;
    ulong _numberOfForceSamples = 0;

    /// <summary>
    /// Set from MainT.NumberOfSamples after each parsed payload, without a change notification,
    /// unlike the two timestamps below.
    /// </summary>
    public ulong NumberOfForceSamples
    {
      get { return _numberOfForceSamples; }
      set
      {
        _numberOfForceSamples = value;
      }
    }

    /// <summary>
    /// Set only after a FlatBuffers payload with a nonzero size has been parsed.
    /// </summary>
    public DateTime LastIntervalUpdate
    {
      set
      {
        _lastIntervalUpdate = value;
        OnNotifyPropertyChanged("LastIntervalUpdate");
      }

      get => _lastIntervalUpdate;
    }

    public DateTime LastUpdate
    {
      set
      {
        _lastUpdate = value;
        OnNotifyPropertyChanged("LastUpdate");
      }

      get => _lastUpdate;
    }

    /// <summary>
    /// A new Device is built before the lock is taken. If the id is already registered, the
    /// registered device is returned and the new or passed one is dropped. The Devices and Latest
    /// entries are added together, so both hold the same ids.
    /// </summary>
    public IDevice AddDevice(ulong deviceid, IDevice existingDevice = null)
    {
      Device d = null;
      if (existingDevice == null)
      {
        d = new Device();
        d.SetDeviceId(deviceid);
        d.SetName("");
        d.SetConnected(true);
      }
      else
      {
        d = existingDevice as Device;
      }

      using (var sd = new SessionDataLock(null))
      {
        if (!sd.D.Devices.ContainsKey(deviceid))
        {
          sd.D.Devices[deviceid] = d;
          sd.D.Latest[deviceid] = new Latest630840 { DeviceId = deviceid };
          sd.Notify("Devices");
          sd.Notify("Latest");
        }
        else
          d = (sd.D.Devices[deviceid]) as Device;

        return d;
      }
    }

    /// <summary>
    /// ToList copies the matching trace types first, so removing them does not change the sequence
    /// being enumerated.
    /// </summary>
    public void RemoveDevice(ulong deviceid)
    {
      using (var sd = new SessionDataLock(null))
      {
        sd.D.Devices.Remove(deviceid);
        sd.D.Latest.Remove(deviceid);
        sd.D.TraceTypes.Where(x => x.DeviceId == deviceid).ToList().ForEach(x => sd.D.TraceTypes.Remove(x));
        sd.Notify("Devices");
        sd.Notify("Latest");
        sd.Notify("TraceTypes");
      }
    }

    /// <summary>
    /// The Latest indexer throws KeyNotFoundException for an unregistered device id. That exception
    /// is caught, so the telegram is silently dropped.
    /// </summary>
    void ParseAsChannelValuesUpdate(TelegramDataUnion f)
    {
      try
      {
        using (var sd = new Config.SessionDataLock(null))
        {
          // This will throw an Exception if not found!
          var channelValues = f.Aschannel_values();
          (sd.D.Latest[channelValues.DeviceId] as Latest630840).SetTempChannelValues(channelValues);
        }
      }
      catch (KeyNotFoundException) { }
    }

    void ParseAsMarker(TelegramDataUnion t)
    {
      var sessionView = Config.Shared.Instance().ActiveSessionView;
      var m = t.Asmarker();
      // Marker time in seconds is the sample count divided by the rate. For example, 5000 samples
      // at 1000 Hz gives 5.0.
      var time = (double)m.NumberOfSamples / sessionView.SampleRate;
      Application.Current.Dispatcher.Invoke(new Action(() =>
        {
          sessionView.AddMarker(m.Receiver, m.Channels.ToArray(), time, m.Marker_, m.CanMoveMarker);
        }));
    }

    /// <summary>
    /// When Asforce yields an object, its single force array is wrapped as a ForceValueChannelsT.
    /// Otherwise the telegram is read as force_values_channels, so both telegram types end up in
    /// the same buffer.
    /// </summary>
    void ParseAsForce(IDevice dest, TelegramDataUnion f)
    {
      if (dest != null)
      {
        try
        {
          using (var locker = new Config.SessionDataLock(null))
          {
            var latest = locker.D.Latest[dest.DeviceId] as Latest630840;
            // This will throw an Exception if not found!
            if (latest != null)
            {
              var force = f.Asforce();
              if (force != null)
              {
                PELRETO.Flatbuffers.ForceValueChannelsT forceValues = new PELRETO.Flatbuffers.ForceValueChannelsT();
                forceValues.Channels = force.Force;

                latest.GetTempForceValues().Add(forceValues);

                // Temperature, older models. Adding as unlimited channels for force collection
                var nroftempch = dest.DeviceInfo.Channels.Where(x => x.ChannelType == ChannelTypes.Temperature).Count();
                // For each temperature channel, a list is built holding NumberOfSamplesInTelegram
                // copies of the one probe temperature. For example, 2 channels and 10 samples give
                // 2 lists of 10 equal values.
                if (nroftempch > 0)
                {
                  var numValues = dest.DeviceInfo.NumberOfSamplesInTelegram;
                  PELRETO.Flatbuffers.TempTelegramT tt = new PELRETO.Flatbuffers.TempTelegramT();
                  tt.Temp = new List<PELRETO.Flatbuffers.DoubleValuesT>(nroftempch);
                  for (int i = 0; i < nroftempch; i++)
                  {
                    var temp = new PELRETO.Flatbuffers.DoubleValuesT();
                    temp.Values = new List<double>(numValues);
                    for (int j = 0; j < numValues; j++)
                      temp.Values.Add(force.ProbeTemp);

                    tt.Temp.Add(temp);
                  }
                  // Probe refers to the same list object as Temp, not a copy.
                  tt.Probe = tt.Temp;
                  latest.GetTempTemp().Add(tt);
                }

              }
              else
              {
                var forceValueChannels = f.Asforce_values_channels();
                latest.GetTempForceValues().Add(forceValueChannels);
              }
            }
          }
        }
        catch (KeyNotFoundException) { }
      }
    }

    void ParseAsTemp(IDevice dest, TelegramDataUnion f)
    {
      if (dest != null)
      {
        try
        {
          using (var locker = new Config.SessionDataLock(null))
          {
            var latest = locker.D.Latest[dest.DeviceId] as Latest630840;
            if (latest != null)
            {
              // This will throw an Exception if not found!
              latest.GetTempTemp().Add(f.Astemp());
            }
          }
        }
        catch (KeyNotFoundException) { }
      }
    }

    /// <summary>
    /// Returns the same object so the caller can also store it on the device. It is returned even
    /// when the device has no Latest entry.
    /// </summary>
    PELRETO.Flatbuffers.ForceRangesT ParseAsForceRange(IDevice dest, PELRETO.Flatbuffers.ForceRangesT r)
    {
      if (dest != null)
      {
        try
        {
          using (var locker = new Config.SessionDataLock(null))
          {
            (locker.D.Latest[dest.DeviceId] as Latest630840).GetTempForceRanges().Add(r);
          }
        }
        catch (KeyNotFoundException) { }
      }
      return r;
    }

    /// <summary>
    /// The lock is taken once per entry, not for the whole message. dest is resolved only for a
    /// nonzero, registered id, and that device's last communication time is stamped.
    /// </summary>
    private ulong ParseMainT(PELRETO.Flatbuffers.MainT main)
    {
      foreach (var data in main.Data)
      {
        var messageTime = data.MessageTime;
        var time = data.Time;

        ulong deviceId = data.Deviceid;

        IDevice dest = null;

        using (var locker = new Config.SessionDataLock(null))
        {
          if (deviceId != 0 && locker.D.Devices.ContainsKey(deviceId))
          {
            dest = locker.D.Devices[deviceId];

            if (dest as Device != null)
            {
              (dest as Device).SetLastCommTime(DateTime.Now);
            }
          }

          switch (data.Type)
          {
            // A Connected entry from an unknown id registers it through the shared Updates
            // instance before its times are set.
            case DataType.Connected:
              {
                var sessionView = Config.Shared.Instance().ActiveSessionView;
                var device = dest as Device;
                if (device == null)
                  device = Config.Shared.Instance().Updates.AddDevice(deviceId) as Device;

                device.SetConnectedTime(DateTime.Now);
                device.SetLastCommTime(DateTime.Now);

                if (sessionView.DataModeIsCollecting)
                {
                  // device and sessionView were read before unlocking, so the dispatcher delegate
                  // uses those references rather than session data that may change while unlocked.
                  locker.Unlock();
                  Application.Current.Dispatcher.Invoke(new Action(() =>
                    sessionView.AddMarker(device.DeviceId, (from x in device.DeviceInfo.Channels select (uint)x.Number).ToArray(), sessionView.CurrentPosition, "Connected", false)));
                  locker.Lock();
                }
                break;
              }

            // Disconnected entries for unknown devices are ignored. Outside collection the device
            // is removed entirely. During collection it stays registered, marked as disconnected,
            // and gets a marker.
            case DataType.Disconnected:
              {
                var sessionView = Config.Shared.Instance().ActiveSessionView;
                var device = dest as Device;
                if (device != null)
                {
                  device.SetDisconnectedTime(DateTime.Now);
                  device.SetConnected(false);
                  if (!sessionView.DataModeIsCollecting)
                  {
                    // RemoveDevice takes its own SessionDataLock, so this one is released first.
                    locker.Unlock();
                    Config.Shared.Instance().Updates.RemoveDevice(deviceId);
                    locker.Lock();
                  }
                  else
                  {
                    locker.Unlock();
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                         sessionView.AddMarker(device.DeviceId, (from x in device.DeviceInfo.Channels select (uint)x.Number).ToArray(), sessionView.CurrentPosition, "Disconnected", false)));
                    locker.Lock();
                  }
                }
                break;
              }

            // Data entries are handled only for registered devices, so telegrams from id 0 or
            // unknown ids are dropped.
            case DataType.Data:
              {
                if (dest as Device != null)
                {
                  switch (data.Data_.Type)
                  {
                    case TelegramData.force:
                    case TelegramData.force_values_channels:
                      {
                        ParseAsForce(dest, data.Data_);
                        break;
                      };

                    case TelegramData.temp:
                      {
                        ParseAsTemp(dest, data.Data_);
                        break;
                      }
                    case TelegramData.device_info:
                      {
                        (dest as Device).DeviceInfo = data.Data_.Asdevice_info();
                        locker.Notify("DeviceInfo");
                        break;
                      }
                    case TelegramData.forceranges:
                      {
                        (dest as Device).ForceRanges = ParseAsForceRange(dest, data.Data_.Asforceranges());
                        break;
                      }

                    case TelegramData.channel_values:
                      {
                        ParseAsChannelValuesUpdate(data.Data_);
                      }
                      break;
                    case TelegramData.marker:
                      {
                        // The session lock is released around the blocking dispatcher call, as for
                        // the Connected marker, so the UI thread can take it meanwhile.
                        locker.Unlock();
                        ParseAsMarker(data.Data_);
                        locker.Lock();
                        break;
                      }

                    default: break;
                  }
                }
                break;
              }

            default: break;
          }
        }
      }

      // DoneUpdating runs for every device in Latest, including devices that received nothing in
      // this message.
      using (var locker = new Config.SessionDataLock(null))
      {
        foreach (var device in locker.D.Latest)
        {
          (device.Value as Latest630840).DoneUpdating();

        }
      }

      // This is the sample count reported by the message, not a count of the values parsed above.
      return main.NumberOfSamples;
    }

    /// <summary>
    /// The native payload is copied into a managed array by ToArray before deserializing, so the
    /// result does not point into the caller's buffer.
    /// </summary>
    unsafe public void HandleMessage(PELRETO.DATA data)
    {

      lock (Updates._lock)
      {
        switch (data.PayloadType)
        {
          case (ushort)PELRETO.DATA_TYPES.FLATBUFFERS:
            {
              if (data.PayloadSize > 0)
              {
                byte* p = (byte*)data.Payload.ToPointer();
                var payload = MainT.DeserializeFromBinary(new ReadOnlySpan<byte>(p, (int)data.PayloadSize).ToArray());

                NumberOfForceSamples = ParseMainT(payload);
                LastIntervalUpdate = DateTime.Now;
              }
              break;
            }

          // Type 3 reads Data and Size rather than Payload and PayloadSize.
          case 3:
            {
              if (data.Size > 0)
              {
                byte* p = (byte*)data.Data.ToPointer();
                Cbor.Deserialize<Dahomey.Cbor.ObjectModel.CborObject>(new ReadOnlySpan<byte>(p, (int)data.Size), null);
              }
              break;
            }
        }
        // Set for every message, including empty payloads and unrecognized types.
        LastUpdate = DateTime.Now;
      }
    }
  }
}
