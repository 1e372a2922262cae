/*
 * Presents one device: names, force unit, connection state, time from connection to last
 * communication, current ranges and one DeviceChannelViewModel per channel. Create builds the
 * instance and then calls Init, which attaches handlers to the device and the session data and
 * builds the channel list. Device events become property notifications; a new DeviceInfo raises
 * all of them and rebuilds the channels on the thread pool. The session data reference is dropped
 * when it reports Destroyed. Disposal marks the instance Removed and detaches the remaining
 * handlers.
 */
using System;
using System.Collections.Generic;
using OBRAZO.CommUpdate;
using OBRAZO.Utils;
using PELRETO.Flatbuffers;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace MyoDAQ.ViewModels.MainWindowRibbonSetup
{
    public class DevicesViewModel : OBRAZO.NotifyPropertyChanged
    {
        private List<DeviceChannelViewModel> _deviceChannels;

        private bool _isVisible;

        private IDevice _device;

        private bool _removed;

        public IDevice Device => _device;

        public bool Removed => _removed;

        public string Name => _device.DeviceInfo.FriendlyName;

        public string DeviceName => _device.DeviceInfo.DeviceName;

        public string DeviceForceUnit => $"Force Unit: {CurrentUnit}";
        public bool IsConnected => _device.IsConnected;

        public string LastCommTime
        {
            get
            {
                var ts = (_device.LastCommTime - _device.ConnectedTime);

                // This round-trip through milliseconds drops sub-millisecond ticks. The hours are
                // the total hours, so whole days are kept.
                ts = TimeSpan.FromMilliseconds(ts.TotalMilliseconds);

                // Example: 1 day 2 h 3 min 5 s has TotalHours 26.05 and gives "26:03:05"; hours
                // under ten are padded to two digits.
                return $"{(int)ts.TotalHours:00}:{ts:mm\\:ss}";

            }
        }

        public string CurrentUnit => OBRAZO.Utils.ForceUnitStrings.Unit(_device.DeviceInfo.ForceUnit);

        /// <summary>
        /// Is 0 while the device has no DeviceInfo.
        /// </summary>
        public int Channels => _device.DeviceInfo?.Channels.Count ?? 0;

        /// <summary>
        /// Treated as true while no DeviceInfo is known.
        /// </summary>
        public bool CanSendContinuousData => _device.DeviceInfo?.CanSendContinuousData ?? true;

        public List<DeviceChannelViewModel> DeviceChannels => _deviceChannels;

        public bool IsVisible => _isVisible;

        public string Range
        {
            get
            {
                // Each channel's current range is looked up by its Range index, e.g. two channels
                // at 0 to 10 and 0 to 50 give "0-10, 0-50".
                var ranges = _device.DeviceInfo.Channels.Select(c =>
                {
                    var r = c.AvailableRangesUi[c.Range];
                    return $"{r.Min}-{r.Max}";
                });

                return string.Join(", ", ranges);

            }
        }

        /// <summary>
        /// Set to null once the session data reports Destroyed, so DoDispose detaches only from an
        /// instance that still holds its handlers.
        /// </summary>
        OBRAZO.Config.SessionSharedData _ssd;
        private DevicesViewModel(IDevice device, OBRAZO.Config.SessionSharedData ssd)
        {
            _device = device;
            _removed = false;
            _ssd = ssd;

            _deviceChannels = new List<DeviceChannelViewModel>();
        }

        private void Init()
        {
            _device.PropertyChanged += device_PropertyChanged;

            _ssd.PropertyChanged += _ssd_PropertyChanged;

            _ssd.TraceTypes.CollectionChanged += _ssdTraceTypes_CollectionChanged;

            RefreshChannels();
        }

        private void _ssdTraceTypes_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
        }

        private void _ssd_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // On destruction both session data handlers are detached and the reference is cleared,
            // so DoDispose skips them.
            if (e.PropertyName == nameof(OBRAZO.Config.SessionSharedData.Destroyed))
            {
                _ssd!.TraceTypes.CollectionChanged -= _ssdTraceTypes_CollectionChanged;
                _ssd.PropertyChanged -= _ssd_PropertyChanged;
                _ssd = null;
            }
        }

        /// <summary>
        /// Called from DoDispose; raises Removed with the flag already set.
        /// </summary>
        private void Remove()
        {
            _removed = true;
            OnNotifyPropertyChanged(nameof(Removed));
        }
        private void device_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(IDevice.IsConnected):
                    OnNotifyPropertyChanged(nameof(IsConnected));
                    break;
                case nameof(IDevice.LastCommTime):
                    OnNotifyPropertyChanged(nameof(LastCommTime));
                    break;
                // Matches the property name "CurrentUnit" from the device, and also raises
                // DeviceForceUnit because that text embeds CurrentUnit.
                case nameof(CurrentUnit):
                    OnNotifyPropertyChanged(nameof(CurrentUnit));
                    OnNotifyPropertyChanged(nameof(DeviceForceUnit));
                    break;
                case nameof(IDevice.DeviceInfo):
                    // Name, units, ranges and capabilities are read from DeviceInfo, so all
                    // properties are raised.
                    OnNotifyPropertyChanged(string.Empty);

                    // The channel list is rebuilt on the thread pool, after the notifications
                    // above have been raised.
                    Task.Run(() =>
                    {
                        RefreshChannels();
                    });

                    break;
            }
        }

        private void RefreshChannels()
        {
            // The lock on this instance serializes the rebuild started from Init and the ones
            // started by DeviceInfo changes.
            lock (this)
            {
                if (_device.DeviceInfo is not null)
                {
                    // Channels are rebuilt only when the count changes; a same-size DeviceInfo
                    // keeps the old view models. The replaced ones are not disposed.
                    if (_deviceChannels.Count != _device.DeviceInfo.Channels?.Count)
                    {
                        // Filled before it replaces the bound list, so the UI never reads a list
                        // that this thread is still changing, and sees a new reference.
                        var channels = new List<DeviceChannelViewModel>();

                        for (int i = 0; i < _device.DeviceInfo.Channels.Count; i++)
                        {
                            // Channel numbers passed on run from 1 to Count, e.g. four channels
                            // give 1, 2, 3 and 4.
                            channels.Add(DeviceChannelViewModel.Create(_device, i + 1));
                        }

                        _deviceChannels = channels;
                        OnNotifyPropertyChanged(nameof(DeviceChannels));
                        OnNotifyPropertyChanged(nameof(Channels));
                    }
                }
            }
        }

        /// <summary>
        /// The base disposal runs first, then Removed is set and raised before the handlers are
        /// detached; session data handlers are detached only while _ssd is still set.
        /// </summary>
        protected override void DoDispose(bool isDisposing)
        {
            base.DoDispose(isDisposing);

            if (isDisposing)
            {
                Remove();

                _device.PropertyChanged -= device_PropertyChanged;

                if (_ssd is not null)
                {
                    _ssd.TraceTypes.CollectionChanged -= _ssdTraceTypes_CollectionChanged;

                    _ssd.PropertyChanged -= _ssd_PropertyChanged;
                }
            }
        }


        /// <summary>
        /// Construction and Init are separate steps, so handlers are attached and channels built
        /// only after every field is set.
        /// </summary>
        public static DevicesViewModel Create(IDevice device, OBRAZO.Config.SessionSharedData ssd)
        {
            var vm = new DevicesViewModel(device, ssd);

            vm.Init();

            return vm;
        }


    }


}
