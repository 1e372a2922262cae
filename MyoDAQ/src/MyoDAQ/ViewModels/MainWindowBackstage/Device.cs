/*
 * Backstage entry for one device, identified by DeviceId and tied to a live device only when
 * Refresh runs. Refresh looks the id up in the session's device map under SessionDataLock and
 * builds one Channels view model per trace type with that id, handing each the same device object.
 * Until a device is found, the display properties fall back to empty text, zero, false or
 * Collapsed. Properties marked JsonIgnore are left out of JSON output, so the saved form carries
 * the id, device name, overview flag and channel list but not live readings.
 */
using OBRAZO;
using OBRAZO.CommUpdate;
using OBRAZO.Session;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;


namespace MyoDAQ.ViewModels.MainWindowBackstage
{
    public class Device : NotifyPropertyChanged
    {
        private IDevice _device;
        private ulong _deviceid;
        /// <summary>
        /// Rebuilt in place by Refresh, so only the Channels notification Refresh raises tells the
        /// UI that the list changed.
        /// </summary>
        public List<Channels> Channels { get; set; } = new List<Channels>();

        private SessionView _asv = OBRAZO.Config.Shared.Instance().ActiveSessionView;

        /// <summary>
        /// Stored preference, kept even while IncludeInOverview reports false for a device that
        /// cannot stream.
        /// </summary>
        private bool _includeInOverview = true;
        public Device() : base() { }

        public ulong DeviceId 
        { 
            get 
            { 
                return _deviceid; 
            } 
            set
            {
                // Changing the id does not release a device that is already resolved, because
                // Refresh resolves only while none is held.
                if(_deviceid != value)
                {
                    _deviceid = value;
                    OnNotifyPropertyChanged("DeviceId");
                }
            }
        }

        [JsonIgnore]
        public bool IsConnected 
        { 
            get 
            {
                if (_device == null)
                {
                    return false;
                }
                return _device.IsConnected;
            } 
        }

        [JsonIgnore]
        public string SamplesPrSecondString 
        {
            get
            {
                if (_device == null)
                {
                    return "";
                }
                // Devices without continuous data show N/A rather than a rate.
                return _device.DeviceInfo.CanSendContinuousData ? _device.DeviceInfo.CurrentSamplesPrSecond.ToString() : "N/A";
            }
        }

        [JsonIgnore]
        public ushort MaxSamplesPrSecond 
        {
            get
            {
                if (_device == null)
                {
                    return 0;
                }
                return _device.DeviceInfo.MaxSamplesPrSecond;
            }
        }

        [JsonIgnore]
        public ushort SamplesPrSecond
        {
            get
            {
                if (_device == null)
                {
                    return 0;
                }
                return _device.DeviceInfo.CurrentSamplesPrSecond;
            }
        }

        [JsonIgnore]
        public string Name 
        { 
            get 
            {
                if (_device == null)
                {
                    return "";
                }
                return _device.DeviceInfo.FriendlyName; 
            } 
        }

        public string DeviceName 
        {
            get
            {
                if (_device == null)
                {
                    return "";
                }
                return _device.DeviceInfo.DeviceName;
            }
        }

        public Visibility Visibility
        {
            get
            {
                if (_device == null)
                {
                    return Visibility.Collapsed;
                }
                return _device.DeviceInfo.CanSendContinuousData ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        [JsonIgnore]
        public string Unit 
        {
            get
            {
                if (_device == null)
                {
                    return "";
                }
                // Here grams are labelled "Gram", while Channels uses "g".
                switch (_device.DeviceInfo.ForceUnit)
                {
                    case PELRETO.Flatbuffers.ForceUnit.Mn:
                        return "mN";
                    case PELRETO.Flatbuffers.ForceUnit.Gram:
                        return "Gram";
                    case PELRETO.Flatbuffers.ForceUnit.DegreesCelcius:
                        return "°C";
                    default:
                        return "";
                }
            }
        }

        [JsonIgnore]
        public bool CanSendContinuousData
        {
            get
            {
                // Also treats a missing DeviceInfo as false.
                if (_device == null || _device.DeviceInfo == null)
                {
                    return false;
                }
                return _device.DeviceInfo.CanSendContinuousData;
            }
        }

        public bool IncludeInOverview 
        {
            get
            {
                // A device that cannot stream is reported as excluded whatever the stored flag
                // says; the stored flag shows again once CanSendContinuousData turns true.
                if (!CanSendContinuousData)
                {
                    return false;
                }
                return _includeInOverview;
            }
            set
            {
                if ( _includeInOverview != value)
                {
                    _includeInOverview = value;
                    OnNotifyPropertyChanged("IncludeInOverview");
                }
            }
        }

        public void Refresh()
        {
            // Works only while no device is held, so once one is resolved later calls return at
            // once and the channel list is not rebuilt. If the id is missing from the map, _device
            // stays null, the next call tries again, and channels are still created with a null
            // device.
            if (_device == null)
            {
                using (var d = new OBRAZO.Config.SessionDataLock())
                {
                    var devices = d.D.Devices;
                    _device = devices.ContainsKey(_deviceid) ? devices[_deviceid] : null;
                    Channels.Clear();
                    d.D.TraceTypes.Where(x => x.DeviceId == _deviceid).ToList().ForEach(x => Channels.Add(new Channels(x, _device)));
                }
                // Raised after the lock is disposed; the device map and trace types are read only
                // inside it.
                OnNotifyPropertyChanged("Channels");
            }
        }
    }
}
