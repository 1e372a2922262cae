/*
 * Represents one measurement channel of a device as a trace. Its per-channel settings (type,
 * visibility, removal, filter types and parameters, tension length) live in a JSON-backed
 * SerializedData whose file name combines the device id and the channel number. The constructor
 * loads those settings and fills in default filter types and parameters where none were stored. It
 * then builds the FiltersInUse chain from them through Factory.Create and reapplies the stored
 * channel type through SetForce, SetTemp or SetTension. Samples go through Process into that
 * chain, while handlers on the session view, the device and the shared session data control when
 * saving is allowed and rewrite filter range parameters when device info changes.
 */
using OBRAZO.Filters;
using OBRAZO.CommUpdate;

namespace OBRAZO.Session
{
    using PELRETO.Flatbuffers;
    using Newtonsoft.Json;
    using System;
    using Google.FlatBuffers;
    using System.Linq;
    using System.Threading.Tasks;
    using CommUpdate.Latest;

    using Config;
    using Utils;

    public class TraceType : NotifyPropertyChanged
    {
        #region inner classes

        /// <summary>
        /// Shape of the persisted settings. FilterType and FilterParams are parallel arrays indexed
        /// by filter position, with index 0 the main filter. Channel and FilterParamInitialized are
        /// marked JsonIgnore, so they are set at run time and not read from the file.
        /// </summary>
        private class TraceTypeData
        {
            public bool Removed { get; set; } = false;
            [JsonIgnore]
            public int Channel { get; set; } = 0;

            public ChannelTypes Types { get; set; } = 0;
            public FilterTypes[] FilterType { get; set; }
            public FilterParam[][] FilterParams { get; set; }
            [JsonIgnore]
            public bool FilterParamInitialized { get; set; }

            public bool Visible { get; set; } = true;

            /// <summary>
            /// Copied into TraceValueCalculationTension by SetTension, and written back by
            /// TraceType_PropertyChanged whenever that calculation's Length changes.
            /// </summary>
            public double TensionLength { get; set; } = 1.0;
        }
        #endregion

        #region data members

        /// <summary>
        /// Last positive DeviceInfo timestamp handled by ssd_PropertyChanged; a repeat notification
        /// with the same timestamp does not rerun DeviceInfoChangedAsync.
        /// </summary>
        private ulong _deviceInfoTimestamp;

        /// <summary>
        /// DataDir comes from the shared session directory when the instance is created; FileName
        /// is assigned in the constructor before Load.
        /// </summary>
        private SerializedData<TraceTypeData> Config { get; set; } = new SerializedData<TraceTypeData>()
        {
            DataDir = Shared.Instance().SessionDir
        };



        private bool _removed = false;


        /// <summary>
        /// Channel number captured at construction. The device-info handlers read this field, not
        /// Config.Data.Channel, and return early when it is below 1.
        /// </summary>
        private int _channel = 0;

        private IDevice _device = null;

        private ITraceValueCalculation _calculation = null;

        private bool _visible = true;
        /// <summary>
        /// Session view that supplies DataMode and SampleRate; its changes arrive through
        /// ActiveSessionView_PropertyChanged.
        /// </summary>
        private SessionView _asv = null;

        /// <summary>
        /// Built once in the constructor. Filters[0] is the main filter that SetMainFilter,
        /// UpdateMainFilterParam and ToggleMainFilter work on.
        /// </summary>
        private FiltersInUse _filter = null;
        #endregion

        #region Properties

        public UInt64 DeviceId => _device.DeviceId;


        public string Name
        {
            get
            {
                // Channels are 1-based, so channel 1 reads Channels[0]. Channel 0 or below, or
                // missing device info, gives an empty name.
                if (Channel <= 0 || _device?.DeviceInfo == null)
                    return String.Empty;

                return _device.DeviceInfo.Channels[Channel - 1].Name;
            }
        }


        /// <summary>
        /// The label follows the device's ForceUnit. Force is mN or g, tension is the same unit per
        /// mm, and temperature is °C. Any unit other than Mn, including missing device info, falls
        /// back to g.
        /// </summary>
        public string ForceUnitString
        {
            get
            {
                switch (Type)
                {
                case ChannelTypes.Force:
                    return _device?.DeviceInfo?.ForceUnit == ForceUnit.Mn ? "mN" : "g";
                   
                case ChannelTypes.Temperature:
                    return "°C";
                case ChannelTypes.Tension:
                    return _device?.DeviceInfo?.ForceUnit == ForceUnit.Mn ? "mN/mm" : "g/mm";
                default:
                    return String.Empty;
                }
            }
        }


        public string ChannelTypeName
        {
            get
            {
                // Short type label; Temperature is shortened to Temp, and Unknown or any other
                // value gives an empty string.
                switch (Config.Data.Types)
                {
                    case ChannelTypes.Unknown:
                        return string.Empty;
                    case ChannelTypes.Force:
                        return "Force";
                    case ChannelTypes.Tension:
                        return "Tension";
                    case ChannelTypes.Temperature:
                        return "Temp";
                    default:
                        return string.Empty;
                }
            }
        }

        public string ChannelName
        {
            get
            {
                // Type label followed by the channel number; for example, a force trace on channel
                // 3 gives "Force 3".
                switch (Config.Data.Types)
                {
                    case ChannelTypes.Unknown:
                        return string.Empty;
                    case ChannelTypes.Force:
                        return $"Force {Channel}";
                    case ChannelTypes.Tension:
                        return $"Tension {Channel}";
                    case ChannelTypes.Temperature:
                        return $"Temp {Channel}";
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// The setters here share one pattern. They skip unchanged values and apply the change only
        /// when BeginUpdate grants it. Then they mark the settings dirty (except Device and
        /// Calculation), raise the notification and call EndUpdate.
        /// </summary>
        public bool Visible
        {
            get { return Config.Data.Visible; }
            set
            {
                if(Config.Data.Visible != value)
                {
                    if(BeginUpdate(nameof(Visible)))
                    {
                        Config.Data.Visible = value;

                        Config.SetDirty();
                        this.OnNotifyPropertyChanged(nameof(Visible));
                        EndUpdate(nameof(Visible));
                    }
                }
            }
        }

        public bool Removed
        {
            get { return Config.Data.Removed; }
            set
            {
                if (Config.Data.Removed != value)
                {
                    if (BeginUpdate(nameof(Removed)))
                    {
                        // Refreshes the saving switch from the current DataMode before this change
                        // is marked dirty.
                        Config.SerializationIsEnabled = _asv.DataMode < DataMode.Idle;
                        Config.Data.Removed = value;
                        Config.SetDirty();
                        this.OnNotifyPropertyChanged(nameof(Removed));
                        EndUpdate(nameof(Removed));
                    }
                }
            }
        }


        public int Channel
        {
            get { return Config.Data.Channel; }
            set
            {
                if (Config.Data.Channel != value)
                {
                    if (BeginUpdate(nameof(Channel)))
                    {
                        Config.Data.Channel = value;

                        Config.SetDirty();
                        this.OnNotifyPropertyChanged(nameof(Channel));
                        EndUpdate(nameof(Channel));
                    }
                }
            }
        }

        /// <summary>
        /// Same chain as Filter, exposed only through the IFiltersInUse interface.
        /// </summary>
        public IFiltersInUse FiltersForProcessing
        {
            get { return _filter; }
        }

        public FiltersInUse Filter => _filter;

        /// <summary>
        /// Replaces filter 0 with a new filter of the given type, built from the stored main
        /// parameters with no device passed to the factory. It records the type in the settings,
        /// then raises Filter and, through RefreshTrace, Type. Nothing happens when the live filter
        /// already has that type.
        /// </summary>
        public void SetMainFilter(FilterTypes ft)
        {
            if (ft != _filter.Filters[0].FilterType)
            {
                var mainFilterParams = Config.Data.FilterParams[0];
                _filter.Filters[0] = Factory.Create(ft, mainFilterParams, null);
                Config.Data.FilterType[0] = ft;
                Config.SetDirty();
                OnNotifyPropertyChanged(nameof(Filter));
                RefreshTrace();
            }
        }

        public void UpdateMainFilterParam(double v)
        {
            // In the constructor's default layout the first main-filter parameter is Frequency.
            // That is why [0][0] is written here together with the Frequency update on the live
            // filter.
            Config.Data.FilterParams[0][0].Value = v;

            _filter.Filters[0].UpdateParam(FilterParams.Types.Frequency, v);
            OnNotifyPropertyChanged(nameof(Filter));
            Config.SetDirty();
            RefreshTrace();

        }

        public void ToggleMainFilter()
        {
            // Flips the main filter between PassThrough and LowPassBiQuad. The stored type is
            // written before SetMainFilter runs. SetMainFilter compares against the live filter's
            // type, not the stored one, so the replacement still takes place.
            if (Config.Data.FilterType[0] == FilterTypes.PassThrough)
            {
                Config.Data.FilterType[0] = FilterTypes.LowPassBiQuad;
                SetMainFilter(FilterTypes.LowPassBiQuad);
            }
            else
            {
                Config.Data.FilterType[0] = FilterTypes.PassThrough;
                SetMainFilter(FilterTypes.PassThrough);
            }
        }

        /// <summary>
        /// Passes one sample through the whole filter chain and returns the filtered value.
        /// </summary>
        public double Process(double v) => _filter.Process(v);
        

        public IDevice Device
        {
            get { return _device; }

            set
            {
                if (_device != value)
                {
                    if (BeginUpdate(nameof(Device)))
                    {
                        _device = value;
                        OnNotifyPropertyChanged(nameof(Device));
                        EndUpdate(nameof(Device));
                    }
                }
            }
        }

        /// <summary>
        /// Value calculation for the current channel type; only SetForce, SetTemp and SetTension
        /// assign it.
        /// </summary>
        public ITraceValueCalculation Calculation
        {
            get { return _calculation; }
            private set
            {
                if (_calculation != value)
                {
                    if (BeginUpdate(nameof(Calculation)))
                    {
                        _calculation = value;
                        OnNotifyPropertyChanged(nameof(Calculation));
                        EndUpdate(nameof(Calculation));
                    }
                }
            }
        }

        /// <summary>
        /// Tension counts as a force type here, so both Force and Tension traces give true.
        /// </summary>
        public bool IsForceType => Type == ChannelTypes.Force || Type == ChannelTypes.Tension;

        /// <summary>
        /// Read straight from the settings. The private setter is used only by SetForce, SetTemp
        /// and SetTension, each of which also installs the matching Calculation.
        /// </summary>
        public ChannelTypes Type
        {
            get => Config.Data.Types;
            private set
            {
                if (Config.Data.Types != value)
                {
                    if (BeginUpdate(nameof(Type)))
                    {
                        Config.Data.Types = value;
                        Config.SetDirty();
                        OnNotifyPropertyChanged(nameof(Type));
                        EndUpdate(nameof(Type));
                    }
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Installs a tension calculation seeded with the stored TensionLength and subscribes to
        /// it, so later Length edits flow back into the settings. Runs under a lock on this
        /// instance, like SetForce and SetTemp.
        /// </summary>
        public void SetTension()
        {
            lock (this)
            {
                this.Calculation = new TraceValueCalculationTension()
                {
                    Length = Config.Data.TensionLength,
                };
                (this.Calculation as TraceValueCalculationTension).PropertyChanged += TraceType_PropertyChanged;
                this.Type = ChannelTypes.Tension;
                Config.SetDirty();
            }
        }

        /// <summary>
        /// Only a Length change is persisted; other property names from the calculation are
        /// ignored.
        /// </summary>
        private void TraceType_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(TraceValueCalculationTension.Length))
            {
                Config.Data.TensionLength = (sender as TraceValueCalculationTension).Length;
                Config.SetDirty();
            }
        }

        /// <summary>
        /// Installs TraceValueCalculationNone and marks the trace as Force under the instance lock.
        /// </summary>
        public void SetForce()
        {
            lock (this)
            {
                this.Calculation = new TraceValueCalculationNone();
                this.Type = ChannelTypes.Force;
                Config.SetDirty();
            }
        }

        public void SetTemp()
        {
            lock (this)
            {
                this.Calculation = new TraceValueCalculationNone();
                this.Type = ChannelTypes.Temperature;
                Config.SetDirty();
            }
        }

        /// <summary>
        /// Raises a Type notification without changing the type. The filter methods use it to tell
        /// listeners of Type that the trace output changed.
        /// </summary>
        public void RefreshTrace() => OnNotifyPropertyChanged(nameof(Type));
        

        #endregion

        public TraceType(IDevice device, int channel, SessionView asv)
        {
            _asv = asv;
            this._device = device;
            this._channel = channel;

            // One settings file per device and channel, with the channel padded to four digits;
            // device 7 and channel 3 give TraceType_7_0003.json.
            Config.FileName = $"TraceType_{_device.DeviceId}_{channel:D4}.json";
            _asv.PropertyChanged += ActiveSessionView_PropertyChanged;
            // Settings are saved only in modes below Idle (None, Record, Pause); this is
            // checked again whenever DataMode changes.
            Config.SerializationIsEnabled = _asv.DataMode < DataMode.Idle;


            Shared.Instance().PropertyChanged += shared_PropertyChanged;
            device.PropertyChanged += device_PropertyChanged;
            Shared.Instance().SessionData.PropertyChanged += ssd_PropertyChanged;
            // Load needs FileName, which is set above. Channel is assigned after loading because
            // it is excluded from the JSON.
            Config.Load();

            Config.Data.Channel = channel;

            // The channel is 1-based; with no device info yet, channelInfo is null and the channel type
            // cannot be used for defaults.
            DeviceChannelT channelInfo = device.DeviceInfo?.Channels[channel - 1];

            // With no stored filter types, a temperature channel gets a single PassThrough filter.
            // Every other case, including missing device info, gets a single LowPassBiQuad.
            if (Config.Data.FilterType == null)
            {
                if (channelInfo != null && channelInfo.ChannelType == ChannelTypes.Temperature)
                {
                    Config.Data.FilterType = new FilterTypes[] { FilterTypes.PassThrough, };
                }
                
                if(Config.Data.FilterType == null)
                    Config.Data.FilterType = new FilterTypes[] { FilterTypes.LowPassBiQuad, };
               
                Config.SetDirty();
            }


            // Default parameters for one filter: Frequency is 50, or 200 on an MC_CHAMBER device.
            // SampleRate is half the session rate but at least 500, so a rate of 2000 gives 1000
            // and a rate of 600 gives 500. When parameters were loaded, FilterParamInitialized is
            // set instead, which keeps DeviceInfoChangedAsync from changing the main frequency
            // later.
            if (Config.Data.FilterParams == null)
            {
                double f = 50;
                if (device.DeviceInfo != null)
                {
                    if (device.DeviceInfo.DeviceType == DeviceTypes.DEVICE_TYPE_MC_CHAMBER)
                        f = 200;
                }

                Config.Data.FilterParams = new FilterParam[1][];
                Config.Data.FilterParams[0] = new FilterParam[]
                {
                    new FilterParam(FilterParams.Types.Frequency, f),
                    new FilterParam(FilterParams.Types.SampleRate, Math.Max(500,_asv.SampleRate/2)),
                    new FilterParam(FilterParams.Types.Q, 0.707),
                };

                Config.SetDirty();
            }
            else
            {
                Config.Data.FilterParamInitialized = true;
            }

            
            // Builds one filter per stored type from the parameter array at the same index,
            // passing the device to the factory. FilterParams must have at least as many entries
            // as FilterType.
            if(_filter == null)
            {
                _filter = new FiltersInUse();

                var cnt = Config.Data.FilterType.Length;
                _filter.Filters = new IFilter[cnt];
                for (int i = 0; i < cnt; i++)
                {
                    var f = Factory.Create(Config.Data.FilterType[i],
                        Config.Data.FilterParams[i],
                        device);

                    _filter.Filters[i] = f;

                }
            }

            // Reapplies the stored channel type so the matching Calculation is created. An Unknown
            // type leaves Calculation null.
            switch (Config.Data.Types)
            {
                case ChannelTypes.Unknown:
                    break;

                case ChannelTypes.Force:
                    {
                        this.SetForce();
                        break;
                    }
                case ChannelTypes.Temperature:
                    {
                        this.SetTemp();
                        break;
                    }
                case ChannelTypes.Tension:
                    {
                        this.SetTension();
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// When Shared reports a new SessionData, subscribes to it so its notifications keep
        /// reaching ssd_PropertyChanged.
        /// </summary>
        private void shared_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if(e.PropertyName == nameof(Shared.SessionData))
            {
                Shared.Instance().SessionData.PropertyChanged += ssd_PropertyChanged;
            }
        }

        private void ssd_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A session data object that reports Destroyed is unsubscribed, and nothing else is
            // done for it.
            if(e.PropertyName == nameof(SessionSharedData.Destroyed))
            {
                (sender as SessionSharedData).PropertyChanged -= ssd_PropertyChanged;
                return;
            }

            if(e.PropertyName == "DeviceInfo")
            {
                // Reacts only to a device-info timestamp that is positive and differs from the
                // last one handled; the returned task is not awaited.
                if(_device.DeviceInfo?.Timestamp is {} t && t != _deviceInfoTimestamp && t > 0)
                {
                    _deviceInfoTimestamp = t;
                    DeviceInfoChangedAsync();
                }
            }
        }



        private void device_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Reacts to the device's own DeviceInfo change when info is present and the captured
            // channel is valid. Unlike ssd_PropertyChanged, it does not check the timestamp.
            if(e.PropertyName==nameof(Device.DeviceInfo))
            {
                if (_device.DeviceInfo != null && _channel > 0)
                {
                    DeviceInfoChangedAsync();
                }
            }
        }

        
        /// <summary>
        /// Does its work on a thread-pool task, so it runs concurrently with the caller; callers
        /// ignore the returned task.
        /// </summary>
        private Task DeviceInfoChangedAsync()
        {
            return Task.Run(() =>
            {
               
                if (_channel < 1) return;

                var deviceInfo = _device.DeviceInfo;
                if (deviceInfo == null) return;

                // Runs at most once, and only after default parameters were created. For a
                // LowPassBiQuad main filter on a force channel of an MC_CHAMBER_V2 device, it
                // raises the frequency to 200.
                if (!Config.Data.FilterParamInitialized)
                {
                    Config.Data.FilterParamInitialized = true;

                    var mainFilter = _filter?.Filters[0];

                    if (mainFilter != null)
                    {
                        if(mainFilter.FilterType == FilterTypes.LowPassBiQuad)
                        {
                            if( deviceInfo.DeviceType == DeviceTypes.DEVICE_TYPE_MC_CHAMBER_V2 && 
                                deviceInfo.Channels[Channel-1].ChannelType == ChannelTypes.Force)
                            {
                                mainFilter.UpdateParam(FilterParams.Types.Frequency, 200);
                            }
                        }
                    }
                }

                var channelInfo = deviceInfo.Channels[_channel - 1];
                // The channel's Range value indexes AvailableRanges; for example, Range 2 selects
                // AvailableRanges[2].
                var currentRange = channelInfo.AvailableRanges[(int)_device.DeviceInfo.Channels[_channel - 1].Range];

                if (currentRange != null)
                {
                    // Parameters are rewritten and filters swapped while the chain is locked.
                    // Notify is raised after Unlock, and only when something changed.
                    _filter.Lock();
                    bool changed = false;
                    {
                        for (int i=0;i< _filter.Filters.Length;i++)
                        {
                            var f = _filter.Filters[i];
                            var pr = f?.Params;
                            if (pr != null)
                            {
                                for (int j = 0; j < pr.Length; j++)
                                {
                                    // LowRange takes the selected range's Min and HighRange its
                                    // Max; parameters that already match are left alone.
                                    if (pr[j].ParameterType == FilterParams.Types.LowRange)
                                    {
                                        if (pr[j].Value != currentRange.Min)
                                        {
                                            pr[j].Value = currentRange.Min;
                                            changed = true;
                                        }
                                    }
                                    else if (pr[j].ParameterType == FilterParams.Types.HighRange)
                                    {
                                        if (pr[j].Value != currentRange.Max)
                                        {
                                            pr[j].Value = currentRange.Max;
                                            changed = true;
                                        }
                                    }
                                }

                                if(changed)
                                {
                                    // Rebuilds the filter from the updated parameters without a
                                    // device, and stores the same array as this filter's saved
                                    // parameters.
                                    _filter.Filters[i] = Factory.Create(f.FilterType, pr, null);
                                    Config.Data.FilterParams[i] = pr;
                                    Config.SetDirty();
                                }
                            }
                        }
                    }

                    _filter.Unlock();
                    if (changed)
                    {
                        _filter.Notify();
                    }
                }
            });
        }

        private Task SampleRateChangedAsync()
        {
            return null;
        }

        /// <summary>
        /// Detaches the handlers attached in the constructor and the one on a tension calculation,
        /// then lets the base class finish disposing.
        /// </summary>
        protected override void DoDispose(bool isDisposing)
        {
            if (isDisposing)
            {
                _asv.PropertyChanged -= ActiveSessionView_PropertyChanged;
                _device.PropertyChanged -= device_PropertyChanged;

                if (this.Calculation is TraceValueCalculationTension)
                {
                    (this.Calculation as TraceValueCalculationTension).PropertyChanged -= TraceType_PropertyChanged;
                }

                Shared.Instance().PropertyChanged -= shared_PropertyChanged;
                Shared.Instance().SessionData.PropertyChanged -= ssd_PropertyChanged;
            }

            base.DoDispose(isDisposing);
        }


        
        private void ActiveSessionView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A DataMode change refreshes the saving switch and marks the settings dirty under the
            // new rule. A SampleRate change calls SampleRateChangedAsync.
            if (e.PropertyName == nameof(_asv.DataMode))
            {
                Config.SerializationIsEnabled = _asv.DataMode < DataMode.Idle;
                Config.SetDirty();
            }
            else if( e.PropertyName == nameof(_asv.SampleRate))
            {
                SampleRateChangedAsync();
            }
        }

        /// <summary>
        /// Sets the SampleRate parameter of each filter that has one to half the session rate; a
        /// rate of 2000 gives 1000, with no minimum of 500 as in the constructor default. It then
        /// rebuilds that filter without a device and stores its parameters, all under the chain
        /// lock, and calls Notify after Unlock if any filter changed.
        /// </summary>
        private void UpdateFilterSampleRate()
        {
            var changed = false;
            _filter.Lock();
            for (int i = 0; i < _filter.Filters.Length; i++)
            {

                var f = _filter.Filters[i];
                if (f != null)
                {
                    var pr = f.Params;

                    if (pr != null)
                    {

                        if (pr.Where(x => x.ParameterType == FilterParams.Types.SampleRate).Any())
                        {
                            pr.Where(x => x.ParameterType == FilterParams.Types.SampleRate).First().Value = _asv.SampleRate / 2;

                            _filter.Filters[i] = Factory.Create(f.FilterType, pr, null);
                            Config.Data.FilterParams[i] = pr;
                            Config.SetDirty();

                            changed = true;
                        }
                    }
                }
            }

            _filter.Unlock();
            if (changed)
            {
                _filter.Notify();
            }
        }
    }
}
