/*
 * Exposes one device channel's settings for binding: trace type (force or tension), tension
 * length, main filter and its parameter, visibility and force range. Trace settings go to the
 * session TraceType with the same device id and channel number. That TraceType is found at
 * construction or, if it does not exist yet, when the session data later raises TraceTypes. Range
 * data is read fresh from the device's DeviceInfo on every access. Events from the session data,
 * the trace type and its filter become property notifications. Instances come from Create and must
 * be disposed to detach those handlers.
 */
using System;
using System.ComponentModel;
using System.Linq;
using OBRAZO;
using PELRETO.Flatbuffers;
using OBRAZO.CommUpdate;
using OBRAZO.Config;
using OBRAZO.Filters;
using OBRAZO.Session;
using OBRAZO.CommUpdate.Latest;

namespace MyoDAQ.ViewModels.MainWindowRibbonSetup
{
    public class DeviceChannelViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Read from the device's current DeviceInfo, which the engine's device_info replaces.
        /// </summary>
        DeviceChannelT _cv => _device.DeviceInfo?.Channels.Where(c => c.Number == _channel)?.FirstOrDefault();

        /// <summary>
        /// The session trace type for this channel; it stays null until one with this device id and
        /// channel number exists, and the members below treat null as no trace.
        /// </summary>
        TraceType _tt;

        IDevice _device;

        int _channel;

        /// <summary>
        /// Unit text chosen once in the constructor; every range label appends it.
        /// </summary>
        string _forceUnit;

        /// <summary>
        /// Choices for CurrentTraceType: an empty list without a trace, a single entry for
        /// temperature channels, otherwise "Force" at index 0 and "Tension" at index 1.
        /// </summary>
        public string[] TraceTypes
        {
            get
            {
                if (_tt is null)
                {
                    return new string[] { };
                }
                else if (_tt.Type == ChannelTypes.Temperature)
                {
                    return new string[] { "Temperature" };
                }
                else
                {
                    return new string[] { "Force", "Tension" };
                }
            }
        }

        public int CurrentTraceType
        {
            get
            {
                // Index into TraceTypes: only a tension trace gives 1, while force, normal,
                // temperature and a missing trace all give 0.
                if (_tt is null)
                {
                    return 0;
                }

                switch (_tt.Type)
                {
                    case ChannelTypes.Tension:

                        return 1;

                    default:

                        return 0;
                }
            }
            set
            {
                if (_tt is null)
                {
                    return;
                }

                // Converts only between force and tension. Index 0 turns a tension trace into
                // force, and index 1 turns a force trace into tension. Temperature and normal
                // traces, an unchanged type and any other index are left alone.
                switch (value)
                {
                    case 0: //Force


                        switch (_tt.Type)
                        {
                            case ChannelTypes.Temperature:
                            case ChannelTypes.Normal:
                            case ChannelTypes.Force:
                                break;
                            case ChannelTypes.Tension:

                                _tt.SetForce();

                                break;
                        }

                        break;

                    case 1: //Tension

                        switch (_tt.Type)
                        {
                            case ChannelTypes.Temperature:
                            case ChannelTypes.Normal:
                                break;
                            case ChannelTypes.Force:

                                _tt.SetTension();
                                break;
                            case ChannelTypes.Tension:
                                break;
                        }

                        break;
                }
            }
        }


        public double TensionParam
        {
            get
            {
                // The length exists only on a tension calculation; any other trace reads 0 and
                // ignores writes.
                if (_tt?.Calculation is TraceValueCalculationTension tcal)
                {
                    return tcal.Length;
                }

                return 0;
            }
            set
            {
                if (_tt?.Calculation is TraceValueCalculationTension tcal)
                {
                    tcal.Length = value;
                    // Asks the trace to refresh once the new length is set.
                    RefreshTrace();
                }
            }
        }
        public bool TensionParamsVisible => _tt?.Type == ChannelTypes.Tension;


        public string[] Filters => new string[] { "None", "Low Pass" };

        /// <summary>
        /// Filters can be chosen only for force and tension traces; the result is false without a
        /// trace.
        /// </summary>
        public bool CanChangeFilters => _tt?.Type == ChannelTypes.Force || _tt?.Type == ChannelTypes.Tension;
        public int CurrentFilter
        {
            get
            {
                // An offset of one maps the enum to the Filters list. A trace with no filters
                // yields the enum default 0, and 0 - 1 = -1 is clamped to index 0, "None". The
                // None fallback applies only when there is no trace.
                var type = _tt?.Filter.Filters.Select(x => x.FilterType).FirstOrDefault() ?? FilterTypes.None;

                return Math.Max(0, (int)type - 1);
            }
            set
            {
                // Writes the inverse mapping, index + 1, then raises every property derived from
                // the main filter. Without a trace nothing is set, but the events are still
                // raised.
                _tt?.SetMainFilter((FilterTypes)(value + 1));

                OnNotifyPropertyChanged(nameof(CurrentFilter));
                OnNotifyPropertyChanged(nameof(FilterParamsVisible));
                OnNotifyPropertyChanged(nameof(FilterParam));
                OnNotifyPropertyChanged(nameof(CanChangeFilters));
            }
        }
        /// <summary>
        /// Looks only at the first filter; without a trace the lifted comparison yields false.
        /// </summary>
        public bool FilterParamsVisible => _tt?.Filter.Filters[0].FilterType > FilterTypes.None;

        public string FilterParamName
        {
            get
            {
                var filter = _tt?.Filter?.Filters[0];
                var param = filter?.Params?.FirstOrDefault();

                if (param is null)
                {
                    return "";
                }

                // A frequency parameter gets a fixed label and any other parameter shows its own
                // name; no trace or no parameter gives an empty label.
                return param.ParameterType == FilterParams.Types.Frequency ? "Cut off Hz" : param.ParameterName;
            }
        }

        public double FilterParam
        {
            get
            {
                // Value of the first frequency parameter of the first filter; it is 0 when there
                // is no trace, no parameter list or no frequency parameter.
                return _tt?.Filter?.Filters[0].Params?.Where(x => x.ParameterType == FilterParams.Types.Frequency).Select(x => x.Value).FirstOrDefault() ?? 0;
            }
            set
            {
                _tt?.UpdateMainFilterParam(value);

                OnNotifyPropertyChanged(nameof(FilterParam));
            }
        }

        public bool IsVisible
        {
            get
            {
                return _tt != null && _tt.Visible;
            }
            set
            {
                // Writes only when a trace exists, the value differs and BeginUpdate returns true.
                if (_tt != null && _tt.Visible != value && BeginUpdate(nameof(IsVisible)))
                {
                    _tt.Visible = value;

                    OnNotifyPropertyChanged(nameof(IsVisible));
                    EndUpdate(nameof(IsVisible));
                }
            }
        }

        public int Range
        {
            get
            {
                // An index into the channel's AvailableRangesUi; it is 0 when the device has no
                // info for this channel.
                if (_cv == null)
                {
                    return 0;
                }

                return _cv.Range;
            }
            set
            {
                // The range is set on the device through the engine, which answers with a
                // device_info; ssd_PropertyChanged then raises Range, read from it.
                if (_cv is not null && value != _cv.Range && BeginUpdate(nameof(Range)))
                {
                    OBRAZO.Config.Shared.Instance().SetForceRange(_device.DeviceId, _channel, value);
                    EndUpdate(nameof(Range));
                }
            }
        }

        public string[] Ranges
        {
            get
            {
                // One label per available range, e.g. Min 0 and Max 50 give "0 to 50 " followed by
                // the unit text; the list is empty without channel info.
                return _cv is not null ? _cv.AvailableRangesUi.Select(x => $"{x.Min} to {x.Max} {_forceUnit}").ToArray() : new string[] { };
            }
        }

        public string CurrentRange
        {
            get
            {
                if (_cv == null)
                {
                    return "";
                }

                // Uses Range as the index, so this is the label that Ranges holds at position
                // Range.
                return $"{_cv.AvailableRangesUi[_cv.Range].Min} to {_cv.AvailableRangesUi[_cv.Range].Max} {_forceUnit}";
            }
        }

        public bool RangeIsReadonly
        {
            get
            {
                // Read-only without channel info or when the channel reports it cannot change its
                // force range; RangeIsEnabled is the inverse.
                return _cv is null || !_cv.CanChangeForceRange;
            }
        }

        public bool RangeIsEnabled => !RangeIsReadonly;

        public string DeviceName => _device.Name;

        public string ChannelName => _tt?.Name;

        public string ChannelType => _tt?.ChannelTypeName;

        private DeviceChannelViewModel(IDevice device, int channel)
        {
            // Both fields are set first because _cv reads them.
            _device = device;
            _channel = channel;
            // Channel numbers are matched as given; DevicesViewModel passes numbers starting at 1.
            // A device without DeviceInfo or without that channel gets no unit, like the other
            // members that treat a missing channel as valid.
            _forceUnit = _cv is null ? "" : OBRAZO.Utils.ForceUnitStrings.Unit(_cv.UnitUi);

            // The session data handler is attached before the lookup, so that if no trace exists
            // yet, a later TraceTypes change can fill _tt in ssd_PropertyChanged.
            using (var l = new SessionDataLock())
            {
                l.D.PropertyChanged += ssd_PropertyChanged;
                _tt = l.D.TraceTypes.Where(x => x.DeviceId == device.DeviceId && x.Channel == channel).FirstOrDefault();

            }

            // Trace and filter handlers are attached only when a trace was found; otherwise
            // ssd_PropertyChanged attaches them later.
            if (_tt is not null)
            {
                _tt.PropertyChanged += tt_PropertyChanged;
                _tt.Filter.PropertyChanged += Filter_PropertyChanged;
            }
        }

        private void ssd_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // The lookup is repeated only while no trace is known; once _tt is set, later
            // TraceTypes changes are ignored here.
            if (_tt is null && e.PropertyName == nameof(SessionSharedData.TraceTypes))
            {
                using var l = new SessionDataLock();

                _tt = l.D.TraceTypes.Where(x => x.DeviceId == _device.DeviceId && x.Channel == _channel).FirstOrDefault();

                if (_tt is not null)
                {
                    _tt.PropertyChanged += tt_PropertyChanged;
                    _tt.Filter.PropertyChanged += Filter_PropertyChanged;
                    // Every property read from _tt changes now, so all of them are raised.
                    OnNotifyPropertyChanged(string.Empty);
                }
            }
            else if (e.PropertyName == "DeviceInfo")
            {
                // A new DeviceInfo can carry another range index, and _cv reads it on the next
                // access.
                OnNotifyPropertyChanged(nameof(Range));
            }
        }

        /// <summary>
        /// Any filter change can alter the type, the parameters and the allowed choices, so every
        /// filter-derived property is raised.
        /// </summary>
        private void Filter_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            OnNotifyPropertyChanged(nameof(CurrentFilter));
            OnNotifyPropertyChanged(nameof(FilterParamsVisible));
            OnNotifyPropertyChanged(nameof(FilterParamName));
            OnNotifyPropertyChanged(nameof(FilterParam));
            OnNotifyPropertyChanged(nameof(CanChangeFilters));
        }

        private void tt_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // A type change shows or hides the tension length and changes its value; a filter
            // change raises the same set as Filter_PropertyChanged.
            if (e.PropertyName == nameof(TraceType.Type))
            {
                OnNotifyPropertyChanged(nameof(TensionParamsVisible));
                OnNotifyPropertyChanged(nameof(TensionParam));
            }
            else if (e.PropertyName == nameof(TraceType.Filter))
            {
                OnNotifyPropertyChanged(nameof(CurrentFilter));
                OnNotifyPropertyChanged(nameof(FilterParamsVisible));
                OnNotifyPropertyChanged(nameof(FilterParamName));
                OnNotifyPropertyChanged(nameof(FilterParam));
                OnNotifyPropertyChanged(nameof(CanChangeFilters));
            }
        }


        /// <summary>
        /// Called only from the TensionParam setter after its tension check, so _tt is not null
        /// here.
        /// </summary>
        private void RefreshTrace()
        {
            _tt.RefreshTrace();
        }

        /// <summary>
        /// The only way to build an instance, since the constructor is private.
        /// </summary>
        public static DeviceChannelViewModel Create(IDevice device, int channel)
        {
            return new DeviceChannelViewModel(device, channel);
        }

        /// <summary>
        /// The base disposal runs first. The session data handler is then detached under a
        /// SessionDataLock, and the trace and filter handlers are detached when a trace was found.
        /// </summary>
        protected override void DoDispose(bool isDisposing)
        {
            base.DoDispose(isDisposing);

            if (isDisposing)
            {
                using (var l = new SessionDataLock())
                {
                    l.D.PropertyChanged -= ssd_PropertyChanged;
                }

                if (_tt is not null)
                {
                    _tt.PropertyChanged -= tt_PropertyChanged;
                    _tt.Filter.PropertyChanged -= Filter_PropertyChanged;
                }
            }
        }
    }

}
