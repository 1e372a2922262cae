/*
 * Keeps one plotted trace, a device channel described by a TraceType, in step with the active
 * session view. TraceData tracks the visible x-window (XStart to XEnd, shifted by a scroll offset
 * that depends on the data mode) and fills a TraceDataValues buffer from one of two sources. Live
 * values arrive when the device's Latest object changes and are pushed through SetPlotValues.
 * Stored values are requested from the session view, which calls back into HandleGetSessionValues.
 * Each sample is unit-converted, filtered, put through the trace's calculation and validated into
 * a pending list. Finalize then packs that list into a fixed 15000-point array that is shown, and
 * property-change notices tell listeners to redraw.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime;
using System.Text;
using System.Threading.Tasks;
using OBRAZO.Config;
using OBRAZO.Filters;
using OBRAZO.Utils;
using OBRAZO.Session;
using PELRETO.Flatbuffers;

namespace OBRAZO.CommUpdate.Latest
{
    /// <summary>
    /// Before a file read, every handler sets Calculation, UnitConversion, Filter and Position on
    /// _values, because the read calls back into _values.HandleGetSessionValues, which uses those
    /// properties.
    /// </summary>
    public class TraceData : NotifyPropertyChanged
    {
        /// <summary>
        /// Holds the last Window and SampleRate seen from the session view, so the matching change
        /// events act only when the value really changed.
        /// </summary>
        uint _propertyLastWindow;
        uint _propertyLastSampleRate;

        /// <summary>
        /// Set only by SetScrollDirection. _scrollOffset is added to _lastStart in XStart, so it
        /// shifts the shown window without changing the stored start.
        /// </summary>
        TraceScrollDirection _scrollDirection;
        double _scrollOffset;

        public ITraceValueCalculation TraceValueCalculation
        {
            get { return _traceType.Calculation; }
        }

        public TraceType Type
        {
            get { return _traceType; }
        }

        public TraceDataValues PlotValues { get { return _values; } }

        /// <summary>
        /// Fetched on the first CalculateValue call and then reused for every later call.
        /// </summary>
        private OBRAZO.Utils.ConvertUnit UnitConversion;

        /// <summary>
        /// Applies to one value the same order the buffer uses for each sample: unit conversion,
        /// then the trace type's Process, then the calculation.
        /// </summary>
        public double CalculateValue(double v)
        {
            if ( UnitConversion == null )
                UnitConversion = _asv.GetConvertFileUnitsForDevice( _traceType.DeviceId, _traceType.Channel );
            return TraceValueCalculation.Calculate( Type.Process( UnitConversion.Convert( v ) ) );
        }

        public string ForceUnitString { get { return _traceType.ForceUnitString; } }
        /// <summary>
        /// ValuesAdjust must run before the notice, so that listeners reading PlotValues find the
        /// new samples already added.
        /// </summary>
        public void SetPlotValues(double[] v)
        {
            ValuesAdjust(v);
            UpdatePlotValues();
        }
        public void UpdatePlotValues()
        {
            OnNotifyPropertyChanged("PlotValues");
        }

        /// <summary>
        /// Gives plotted points per second of the shown window. np is capped by the buffer length,
        /// and XEnd - XStart always equals Window. Example: Window 10 at 2000 Hz gives Min(15000,
        /// 20000) = 15000 points, and 15000 / 10 = 1500. With Window 0 this is 0.0 / 0.0, which is
        /// NaN and does not throw.
        /// </summary>
        public double PlotSampleRate
        {
            get
            {
                double np = Math.Min( _values.Length, Window * SampleRate_SessionView);
                double diff = XEnd - XStart;
                return np / diff;
            }
        }

        /// <summary>
        /// In SPEED mode nothing is added. Both other branches leave the buffer sized for the
        /// session window, with the same filter and unit conversion, before the samples are
        /// appended.
        /// </summary>
        public void ValuesAdjust(double[] samples)
        {
            var calc = _traceType.Calculation;

            if ( _asv.DataMode != DataMode.SPEED)
            {
                if ( _asv.DataMode == DataMode.Pause || _asv.DataMode == DataMode.Record)
                {
                    _values.Filter = Type.FiltersForProcessing;
                    _values.UnitConversion = _asv.GetConvertFileUnitsForDevice( _traceType.DeviceId, _traceType.Channel );
                    // CreateNewBuffer keeps pending samples when window times rate is unchanged,
                    // so these samples join any that are not yet finalized.
                    _values.CreateNewBuffer( _asv.Window, _asv.SampleRate, start: XStart);
                    _values.Add(samples, calc, _asv.CurrentPosition);
                }
                else
                {
                    _values.CreateNewBuffer(_asv.Window, _asv.SampleRate, start: XStart);
                    _values.Filter = Type.FiltersForProcessing;
                    _values.UnitConversion = _asv.GetConvertFileUnitsForDevice( _traceType.DeviceId, _traceType.Channel );
                    _values.Add(samples, calc, _asv.CurrentPosition);
                }
            }
        }

        public IDevice Device
        {
            get { return _traceType.Device; }
        }

        public int SampleRate
        {
            get { return _sampleRate; }
            set
            {
                if (_sampleRate != value)
                {
                    _sampleRate = value;
                    OnNotifyPropertyChanged("SampleRate");
                    OnNotifyPropertyChanged("PlotSampleRate");
                }
            }
        }

        public int Channel
        {
            get { return _traceType.Channel; }
        }

        /// <summary>
        /// Channel is 1-based, so channel 1 reads Channels[0]. The channel's Range picks the entry
        /// in AvailableRanges, and that entry's limit is passed through the trace's calculation.
        /// </summary>
        public double ForceRangesMin
        {
            get
            {
                int c = Channel - 1;
                ushort r = this.Device.DeviceInfo.Channels[c].Range;
                return _traceType.Calculation.Calculate(this.Device.DeviceInfo.Channels[c].AvailableRanges[r].Min);
            }
        }

        public double ForceRangesMax
        {
            get
            {
                int c = Channel - 1;
                ushort r = this.Device.DeviceInfo.Channels[c].Range;
                return _traceType.Calculation.Calculate(this.Device.DeviceInfo.Channels[c].AvailableRanges[r].Max);
            }
        }

        public uint Window { get { return _asv.Window; } }
        public uint SampleRate_SessionView { get { return _asv.SampleRate; } }

        /// <summary>
        /// Sets XStart, then in Stop mode loads one window of stored samples starting at
        /// start seconds on a worker thread. The end index is capped at NumberOfSamples. The
        /// PlotValues notice is raised on the UI dispatcher only when it is called from another
        /// thread.
        /// </summary>
        public unsafe void MoreData(double start)
        {
            XStart = start;

            if ( _asv.DataMode == DataMode.Stop)
            {
                Task.Run(() =>
                {
                    try
                    {
                        // Turns seconds into sample indices. Example: start 2.5 at 1000 Hz with
                        // Window 10 gives s = 2500, and endidx = Min(NumberOfSamples, 2500 +
                        // 10000).
                        ulong s = (ulong)(start * _asv.SampleRate);
                        ulong endidx = Math.Min(_asv.NumberOfSamples, s + _asv.Window * _asv.SampleRate);
                        _values.CreateNewBuffer(_asv.Window, _asv.SampleRate, start: XStart);
                        // CreateNewBuffer alone keeps old pending samples when the size is
                        // unchanged. Clearing here makes sure only this read fills the buffer, and
                        // that the next Finalize repaints the whole screen.
                        _values.ClearBuffer();
                        _values.Calculation = _traceType.Calculation;
                        _values.Position = _asv.CurrentPosition;
                        _values.UnitConversion = _asv.GetConvertFileUnitsForDevice( _traceType.DeviceId, _traceType.Channel );
                        _values.Filter = Type.FiltersForProcessing;
                        // The read delivers samples through HandleGetSessionValues, which reads
                        // Calculation and Position. That is why those two are assigned just above.
                        _asv.GetSessionValues(this.Device, Channel, s, endidx , _values.HandleGetSessionValues);

                        // When no WPF Application exists, the samples still load but no PlotValues
                        // notice is raised.
                        if ( System.Windows.Application.Current != null )
                        {
                            if ( System.Windows.Application.Current.Dispatcher != null )
                            {
                                if ( !System.Windows.Application.Current.Dispatcher.CheckAccess() )
                                {
                                    System.Windows.Application.Current.Dispatcher.Invoke( () =>
                                    {
                                        UpdatePlotValues();
                                    } );
                                }
                            }
                        }
                    }
                    catch (DivideByZeroException) { }
                    catch (TaskCanceledException) { }
                });
            }
        }

        public double LastStart { get { return _lastStart; } }
        /// <summary>
        /// Created with the field initializers, so it exists before the constructor body calls
        /// InitDevice.
        /// </summary>
        private TraceDataValues _values = new TraceDataValues( );
        /// <summary>
        /// The getter adds the scroll offset, but the setter stores the raw value, so reading back
        /// right after a set does not return the value that was set. Example: set 20 with Window 10
        /// in Record mode gives offset -10, so XStart reads 10 and XEnd reads 20. Nothing changes
        /// unless BeginUpdate("XStart") returns true, and EndUpdate follows the three notices.
        /// </summary>
        public double XStart
        {
            get { return _lastStart + _scrollOffset; }
            set
            {
                if ( _lastStart != value && BeginUpdate( "XStart" ) )
                {
                    _lastStart = value;
                    OnNotifyPropertyChanged("XStart");
                    OnNotifyPropertyChanged("XEnd");
                    OnNotifyPropertyChanged("LastStart");
                    EndUpdate("XStart");
                }
            }
        }

        /// <summary>
        /// Always one window after XStart, whatever the mode.
        /// </summary>
        public double XEnd { get { return XStart + _asv.Window; } }

        private double _lastStart;

        public double ScrollOffset { get { return _scrollOffset; } }
        private TraceType _traceType;
        private int _sampleRate;
        private int _channel;

        /// <summary>
        /// _asv is the session view that was active when the trace was built; later changes of
        /// active view are not followed. _ssd is the shared session data whose events are currently
        /// subscribed.
        /// </summary>
        OBRAZO.Session.SessionView _asv;
        OBRAZO.Config.SessionSharedData _ssd;

        /// <summary>
        /// _traceType and _asv must be assigned before InitDevice, which reads both.
        /// </summary>
        public TraceData(TraceType tt)
            : base()
        {
            _traceType = tt;
            _traceType.PropertyChanged += Type_PropertyChanged;
            _asv = OBRAZO.Config.Shared.Instance().ActiveSessionView;
            _asv.PropertyChanged += new PropertyChangedEventHandler( _asv_PropertyChanged );
            OBRAZO.Config.Shared.Instance().PropertyChanged += new PropertyChangedEventHandler( shared_PropertyChanged );
            InitDevice();
        }

        /// <summary>
        /// Only a change of "Type" triggers a redraw, which runs through Stuff.InvokeOnMainThread.
        /// </summary>
        private void Type_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Type":
                    Stuff.InvokeOnMainThread( () => { UpdatePlotValues(); } );
                    break;
            }
        }

        /// <summary>
        /// When the shared session data object is replaced, the handlers move to the new one.
        /// </summary>
        private void shared_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if ( e.PropertyName == "SessionData" )
                SubscribeToSharedData();
        }

        /// <summary>
        /// Detaches from the old object first, so handlers are not left on it. A device missing
        /// from Devices or Latest throws KeyNotFoundException, which is swallowed. Any handler
        /// attached before the failing lookup stays attached.
        /// </summary>
        private void SubscribeToSharedData()
        {
            if ( _ssd != null )
                 UnsubscribeFromSharedData();
            _ssd = OBRAZO.Config.Shared.Instance().SessionData;
            try
            {
                _ssd.PropertyChanged += new PropertyChangedEventHandler( ssd_PropertyChanged );
                _ssd.Devices[this.Device.DeviceId].PropertyChanged += new PropertyChangedEventHandler( TraceData_PropertyChanged );
                _ssd.Latest[this.Device.DeviceId].PropertyChanged += new PropertyChangedEventHandler( TraceData_LatestChanged );
            }catch(KeyNotFoundException) { }
        }

        /// <summary>
        /// A new delegate instance still removes the earlier one, since delegates compare equal by
        /// target and method. Each lookup has its own try, so a missing Devices entry does not stop
        /// the Latest handler from being removed.
        /// </summary>
        private void UnsubscribeFromSharedData()
        {
            using ( new SessionDataLock( _ssd ) )
            {
                _ssd.PropertyChanged -= new PropertyChangedEventHandler( ssd_PropertyChanged );
                try 
                {
                    _ssd.Devices[this.Device.DeviceId].PropertyChanged -= new PropertyChangedEventHandler( TraceData_PropertyChanged );
                }
                catch(KeyNotFoundException) { }
                try
                {
                    _ssd.Latest[this.Device.DeviceId].PropertyChanged -= new PropertyChangedEventHandler( TraceData_LatestChanged );
                }
                catch(KeyNotFoundException) { }
            }
        }

        /// <summary>
        /// Detaches every handler added in the constructor and in SubscribeToSharedData, so none of
        /// those publishers keeps calling this instance.
        /// </summary>
        protected override void DoDispose(bool isDisposing)
        {
            if ( isDisposing )
            {
                _traceType.PropertyChanged -= Type_PropertyChanged;
                _asv.PropertyChanged -= new PropertyChangedEventHandler( _asv_PropertyChanged );
                OBRAZO.Config.Shared.Instance().PropertyChanged -= new PropertyChangedEventHandler( shared_PropertyChanged );
                UnsubscribeFromSharedData();
            }
            base.DoDispose( isDisposing );
        }

        /// <summary>
        /// Responds to session view changes by resetting scroll state, refreshing buffer settings,
        /// and, while collecting, reloading the visible window from the files.
        /// </summary>
        unsafe void _asv_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ResetTime":
                    {
                        // When idle, only the pending samples are dropped and the scroll offset is
                        // reset. Nothing is read.
                        if ( _asv.DataModeIsIdle )
                        {
                            _values.ClearBuffer();
                            SetScrollDirection();
                        }
                        else
                        {
                            if ( _asv.DataModeIsCollecting )
                            {
                                // Files are written out before the visible window is read back
                                // from them.
                                OBRAZO.Config.Shared.Instance().WriteAllFiles();
                                _values.ClearBuffer();
                                SetScrollDirection();
                                _values.CreateNewBuffer(_asv.Window, _asv.SampleRate, start: XStart);
                                // Negative starts are clamped. Example: XStart -10 with Window 10
                                // at 1000 Hz reads indices 0 to 10000.
                                double s = Math.Max( 0, XStart );
                                double endpos = s + _asv.Window;
                                ulong startidx = (ulong)(s * _asv.SampleRate);
                                ulong endidx = (ulong)(endpos * _asv.SampleRate);
                                _values.Calculation = _traceType.Calculation;
                                _values.UnitConversion = _asv.GetConvertFileUnitsForDevice( _traceType.DeviceId, _traceType.Channel );
                                _values.Position = XStart;
                                _values.Filter = Type.Filter;
                                _asv.GetSessionValuesFromFile( this.Device, Channel, startidx, endidx, _values.HandleGetSessionValues );
                            }
                        }
                    }
                    break;
                case "Window":
                {
                    // Nothing happens when the window size is unchanged, including the notices
                    // below.
                    if ( _propertyLastWindow != _asv.Window )
                    {
                        _propertyLastWindow = _asv.Window;
                        // Outside collection the buffer is only cleared and reconfigured. No
                        // samples are read here.
                        if ( !_asv.DataModeIsCollecting )
                        {
                            _values.ClearBuffer();
                            _values.Calculation = _traceType.Calculation;
                            _values.Filter = Type.Filter;
                            _values.UnitConversion = _asv.GetConvertFileUnitsForDevice( _traceType.DeviceId, _traceType.Channel );
                            SetScrollDirection();
                        }
                        else
                        {
                            OBRAZO.Config.Shared.Instance().WriteAllFiles();
                            SetScrollDirection();
                            _values.ClearBuffer();
                            _values.CreateNewBuffer(_asv.Window, _asv.SampleRate, start: XStart);
                            double s = Math.Max( 0, XStart );
                            double endpos = s + _asv.Window;
                            ulong startidx = (ulong)(s * _asv.SampleRate);
                            ulong endidx = (ulong)(endpos * _asv.SampleRate);
                            _values.Calculation = _traceType.Calculation;
                            _values.UnitConversion = _asv.GetConvertFileUnitsForDevice( _traceType.DeviceId, _traceType.Channel );
                            _values.Filter = Type.Filter;
                            _values.Position = XStart;
                            _asv.GetSessionValuesFromFile( this.Device, Channel, startidx, endidx, _values.HandleGetSessionValues );
                        }
                        OnNotifyPropertyChanged("PlotValues");
                        OnNotifyPropertyChanged("Window");
                        OnNotifyPropertyChanged("PlotSampleRate");
                        OnNotifyPropertyChanged("XStart");
                        OnNotifyPropertyChanged("XEnd");
                        OnNotifyPropertyChanged("LastStart");
                    }
                    break;
                }
                case "SampleRate":
                    {
                        // Changing the rate drops pending samples and resets scrolling, but reads
                        // nothing. The notices cover every value derived from the rate.
                        if ( _propertyLastSampleRate != _asv.SampleRate )
                        {
                            _propertyLastSampleRate = _asv.SampleRate;
                            _values.ClearBuffer();
                            SetScrollDirection();
                            OnNotifyPropertyChanged("SampleRate_SessionView");
                            OnNotifyPropertyChanged("PlotSampleRate");
                            OnNotifyPropertyChanged("XStart");
                            OnNotifyPropertyChanged("XEnd");
                        }

                    }
                    break;
                    case "CurrentPosition":
                    {
                        // XStart getter adds the offset, so in Record, Idle and Pause the shown
                        // window ends at the current position.
                        XStart = _asv.CurrentPosition;
                    }
                    break;
                case "DataMode":
                    {
                        // The scroll offset is updated first, because SetPosition reads XStart,
                        // which includes it.
                        SetScrollDirection();
                        // Record only reloads when it is not reached directly from Idle.
                        if ( _asv.DataMode == DataMode.Pause || ( _asv.DataMode == DataMode.Record && _asv.OldDataMode != DataMode.Idle ) )
                        {
                            SetPosition();
                            OnNotifyPropertyChanged("PlotValues");
                        }
                        OnNotifyPropertyChanged("XStart");
                        OnNotifyPropertyChanged("XEnd");

                    }
                    break;
            }
        }

        /// <summary>
        /// In Record mode, writes the files and reloads the visible window from them. In Pause
        /// mode, only resizes and reconfigures the buffer without reading. Other modes do nothing.
        /// </summary>
        private unsafe void SetPosition()
        {
            if ( _asv.DataMode == DataMode.Record )
            {
                try
                {
                    OBRAZO.Config.Shared.Instance().WriteAllFiles();
                    _values.ClearBuffer();
                    _values.CreateNewBuffer(_asv.Window, _asv.SampleRate, start: XStart);
                    // XStart takes in the scroll offset, so the stored window is the one shown, up
                    // to the position; a negative start is clamped to 0.
                    ulong startidx = (ulong)(Math.Max( 0, XStart ) * _asv.SampleRate);
                    // The end index is not capped by the stored sample count. Example: _lastStart
                    // 30, Window 10 at 1000 Hz and offset -10 give indices 20000 to 30000.
                    ulong endidx = startidx + (_asv.Window * _asv.SampleRate);
                    _values.Calculation = _traceType.Calculation;
                    _values.UnitConversion = _asv.GetConvertFileUnitsForDevice( _traceType.DeviceId, _traceType.Channel );
                    // Position is the unshifted start, here the end of the shown window, not
                    // XStart.
                    _values.Position = LastStart;
                    _values.Filter = Type.Filter;
                    _asv.GetSessionValuesFromFile( this.Device, Channel, startidx, endidx, _values.HandleGetSessionValues );
                }
                catch ( DivideByZeroException ) { }
            }
            else
            {
                if ( _asv.DataMode == DataMode.Pause )
                {
                    _values.CreateNewBuffer(_asv.Window, _asv.SampleRate, start: XStart);
                    _values.UnitConversion = _asv.GetConvertFileUnitsForDevice( _traceType.DeviceId, _traceType.Channel );
                    _values.Calculation = _traceType.Calculation;
                    _values.Position = _asv.CurrentPosition;
                    _values.Filter = Type.Filter;
                }
            }

        }
        /// <summary>
        /// Idle, Record and Pause scroll left by one window. Stop has no offset. Other modes keep the
        /// previous settings.
        /// </summary>
        private void SetScrollDirection()
        {
            switch ( _asv.DataMode )
            {
                case DataMode.Record:
                case DataMode.Idle:
                case DataMode.Pause:
                    _scrollDirection = TraceScrollDirection.Left;
                    // Negated as a signed value, so Window 10 gives offset -10 and the view ends
                    // at the stored start.
                    _scrollOffset = -(long)Window;
                    // The notice uses the name "_scrollOffset_", not "ScrollOffset", so listeners
                    // must match that string.
                    OnNotifyPropertyChanged("_scrollOffset_");
                    break;
                case DataMode.Stop:
                    _scrollDirection = TraceScrollDirection.None;
                    _scrollOffset = 0;
                    OnNotifyPropertyChanged("_scrollOffset_");
                    break;
            }
        }

        /// <summary>
        /// Order matters. The scroll offset must exist before MoreData sets XStart and, in Stop
        /// mode, starts the file read. SetPosition then handles the Record and Pause modes.
        /// </summary>
        private void InitDevice()
        {
            SetScrollDirection();
            SubscribeToSharedData();
            MoreData( _asv.CurrentPosition );
            SetPosition();
        }

        private void ssd_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Once the shared data reports it is destroyed, all handlers on it are removed.
                case "Destroyed":
                {
                    UnsubscribeFromSharedData();
                    break;
                }
            }
        }

        /// <summary>
        /// Live updates. Each case reads the device's Latest entry under the session data lock. The
        /// "as" cast and "?." give null when that entry is not a Latest630840, and null skips the
        /// update.
        /// </summary>
        void TraceData_LatestChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "DeviceInfo":
                    OnNotifyPropertyChanged("ForceUnitString");
                    break;
                // Range changes raise no notice here.
                case "ForceRanges": break;
                case "Temp":
                {
                    using ( OBRAZO.Config.SessionDataLock l = new OBRAZO.Config.SessionDataLock(_ssd))
                    {
                        // Only temperature traces use Temp. The values of the first probe of every
                        // entry are joined in array order.
                        if ( _traceType.Type == PELRETO.Flatbuffers.ChannelTypes.Temperature )
                        {
                            var a = (l.D.Latest[this.Device.DeviceId] as OBRAZO.CommUpdate.Latest.Latest630840)?.Temp;
                            if ( a != null && a.Length > 0 )
                            {
                                List<double> v = new List<double>( );
                                Array.ForEach(a, ( p ) => { v.AddRange(p.Probe[0].Values); });
                                // SetPlotValues runs while the session data lock is held, so the
                                // PlotValues notice fires inside the lock.
                                SetPlotValues( v.ToArray( ) );
                            }
                        }
                    }
                }
                break;
                    case "ForceValueChannels":
                {
                    if ( _traceType.IsForceType )
                    {
                        using ( OBRAZO.Config.SessionDataLock l = new OBRAZO.Config.SessionDataLock(_ssd))
                        {
                            var a = (l.D.Latest[this.Device.DeviceId] as OBRAZO.CommUpdate.Latest.Latest630840)?.ForceValueChannels;
                            if ( a != null )
                            {
                                List<double> values = new List<double>( );
                                // Collects this channel's ForceMn values, index Channel - 1, from
                                // each entry in order.
                                Array.ForEach(a, ( p ) => { p.Channels[Channel - 1].ForceMn.ToList().ForEach( ( f ) => { values.Add( f ); } ); });
                                SetPlotValues( values.ToArray( ) );
                            }
                        }
                    }
                }break;
                    case "ChannelValues":
                    {
                        using ( OBRAZO.Config.SessionDataLock l = new OBRAZO.Config.SessionDataLock(_ssd))
                        {
                            var a = (l.D.Latest[this.Device.DeviceId] as OBRAZO.CommUpdate.Latest.Latest630840)?.ChannelValues;
                            if ( a != null )
                            {
                                List<double> values = new List<double>( );
                                // Uses only the V1 field of each value of this channel. Unlike
                                // Temp, there is no trace-type check.
                                values.AddRange( a.Value[Channel - 1].Values.Select( x => x.V1) );
                                SetPlotValues( values.ToArray( ) );
                            }
                        }
                    }
                        break;
            }
        }

        private void TraceData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // "LastCommTime" is matched, but nothing is done for it.
                case "LastCommTime":
                    break;
            }
        }
    }

    /// <summary>
    /// Collects processed samples for one window in a pending list and packs them into a fixed-size
    /// array for display. Most members lock on this instance, and Monitor locks are re-entrant, so
    /// Finalize can read StartOnRight while holding the lock.
    /// </summary>
    public class TraceDataValues : NotifyPropertyChanged
    {
        // buffersize // s
        // samplerate // fs
        // nSamples = s*fs
        // current idx

        public static int BufferSize { get { return 15000; } }
        /// <summary>
        /// _needed is window times sample rate, the sample count of one window. _completeBuffer and
        /// _idx are reset whenever that count changes.
        /// </summary>
        private uint _needed;
        private double[] _completeBuffer;

        private uint _window;
        private uint _samplerate;
        private double _start;
        private double _position;

        private ulong _idx;
        /// <summary>
        /// Holds the last accepted sample, used by Validate for rejected ones. It starts at 0, and
        /// ClearBuffer does not reset it.
        /// </summary>
        double _validateLastGoodValue = 0d;

        /// <summary>
        /// Processed samples waiting for Finalize.
        /// </summary>
        List<double> _tempDataBuffer = new List<double>();
        /// <summary>
        /// True after ClearBuffer. The next Finalize then overwrites the whole display array before
        /// placing new points.
        /// </summary>
        bool _startWithCleanScreenBuffer = true;
        /// <summary>
        /// Chooses whether Finalize shifts old points left and adds new ones at the right end, or
        /// writes new points from index 0.
        /// </summary>
        bool _startOnRight = true;

        /// <summary>
        /// Set when samples arrive, cleared by Finalize or ClearNewTraceBuffer.
        /// </summary>
        bool _hasNewTraceBuffer = false;
        double[] _traceBuffer;
        public double[] TraceBuffer
        {
            get { return _traceBuffer; }
            // The notice fires only when the array is replaced. Finalize writes elements in place
            // and raises no notice.
            private set
            {
                _traceBuffer = value;
                OnNotifyPropertyChanged( "TraceBuffer" );
            }
        }

        public int Length { get { return _traceBuffer.Length; } }
        public double Last { get { return _traceBuffer.LastOrDefault( ); } }
        public double First { get { return _traceBuffer.FirstOrDefault( ); } }
        /// <summary>
        /// Returns the same array as TraceBuffer, not a copy.
        /// </summary>
        public double[] NewBuffer { get { return _traceBuffer; } }
        public double this[ Int64 index ] { get { return _traceBuffer[index]; } }

        public TraceDataValues()
            : base()
        {
            TraceBuffer = new double[BufferSize];
        }


        /// <summary>
        /// Leaves the displayed array as it is. The clean-screen flag makes the next Finalize
        /// repaint it.
        /// </summary>
        public void ClearBuffer()
        {
            lock ( this )
            {
                _startWithCleanScreenBuffer = true;
                _tempDataBuffer.Clear( );
            }
        }

        /// <summary>
        /// Start updating on the right side
        /// </summary>
        public bool StartOnRight
        {
            get { lock ( this ) { return _startOnRight; } }
            set { lock ( this ) { _startOnRight = value; } }
        }

        /// <summary>
        /// Packs the pending samples into the display array. When one window holds more samples
        /// than the array, samples are mapped down by calcInRatio, and each slot keeps the value
        /// with the largest magnitude. Pending samples are cleared only when at least one point
        /// reaches a slot above 0. With a single pending sample, dataidx stays 0, so the sample
        /// waits for the next call.
        /// </summary>
        public double[] Finalize(ITraceValueCalculation calc)
        {
            lock ( this )
            {
                if ( _tempDataBuffer.Count > 0 )
                {
                    // Both branches compute the same ratio. Example: Window 10 at 2000 Hz gives
                    // _needed 20000, and 15000 / 20000 = 0.75. Samples 0 to 5 then land in slots
                    // 0, 0, 1, 2, 3, 3.
                    double calcInRatio = 1;

                    if ( StartOnRight )
                    {
                        if ( _needed > _traceBuffer.Length )
                            calcInRatio = (double)_traceBuffer.Length / (double)_needed;
                    }
                    else
                    {
                        if ( _needed > _traceBuffer.Length )
                            calcInRatio = (double)_traceBuffer.Length / (double)_needed;
                    }

                    int dataidx = 0;
                    // With window or rate 0 this is 0, so the loop stops at once and only the
                    // clean-screen zero fill can happen.
                    int numBufferElementsToProcess = Math.Min(_traceBuffer.Length, (int)_needed);
                    double[] tempCalcedBuffer = new double[numBufferElementsToProcess];
                    // double.MinValue marks a slot that no sample has reached yet.
                    for ( int i = 0; i < numBufferElementsToProcess; i++ ) tempCalcedBuffer[i] = double.MinValue;

                    for ( int i = 0; i < _tempDataBuffer.Count; i++ )
                    {
                        // The ratio is never above 1, so dataidx only grows as i grows. After the
                        // loop it holds the index of the last point that was written (the window
                        // size after a break), and the steps below turn it into a count.
                        dataidx = (int)(i * calcInRatio);

                        if ( dataidx >= numBufferElementsToProcess )
                            break;
                        if ( tempCalcedBuffer[dataidx] == double.MinValue )
                        {
                            tempCalcedBuffer[dataidx] = _tempDataBuffer[i];
                        }
                        else
                        {
                            if ( Math.Abs( _tempDataBuffer[i] ) > Math.Abs( tempCalcedBuffer[dataidx] ) )
                                tempCalcedBuffer[dataidx] = _tempDataBuffer[i];
                        }
                    }

                    if ( true == _startWithCleanScreenBuffer )
                    {
                        if (_startOnRight)
                        {
                            // On a clean screen, shifting from the right pre-fills with the first
                            // new point, and writing from the left pre-fills with the last written
                            // point. If no point got past slot 0, the fill is 0.
                            double y = dataidx > 0 ? tempCalcedBuffer[0] : 0;
                            for ( int i = 0; i < _traceBuffer.Length; i++ )
                                _traceBuffer[i] = y;
                        }
                        else
                        {
                            double y = dataidx > 0 ? tempCalcedBuffer[dataidx - 1] : 0;
                            for ( int i = 0; i < _traceBuffer.Length; i++ )
                                _traceBuffer[i] = y;
                        }
                    }

                    if ( dataidx > 0 )
                    {
                        if (_startOnRight)
                        {
                            // dataidx becomes a count of points. Old points from index count up
                            // are moved to the front, and the new points fill the last count
                            // slots. Example: 500 new points with 15000 slots move old indices 500
                            // to 14999 into 0 to 14499, and the new points go to 14500 to 14999.
                            dataidx = Math.Min( dataidx + 1, numBufferElementsToProcess );
                            _traceBuffer.Skip(dataidx).Take(numBufferElementsToProcess - dataidx).ToArray().CopyTo(_traceBuffer, 0);
                            tempCalcedBuffer.Take(dataidx).ToArray().CopyTo(_traceBuffer, numBufferElementsToProcess - dataidx);
                            dataidx = numBufferElementsToProcess;
                        }
                        else
                        {
                            dataidx = Math.Min( dataidx + 1, numBufferElementsToProcess );
                            tempCalcedBuffer.Take(dataidx).ToArray().CopyTo(_traceBuffer, 0);
                        }
                        
                        if ( dataidx < _traceBuffer.Length )
                        {
                            // Last() is the final slot of tempCalcedBuffer, which can still hold
                            // the double.MinValue marker if fewer points arrived than slots.
                            double y = tempCalcedBuffer.Last( );
                            for ( int i = dataidx; i < _traceBuffer.Length; i++ )
                                _traceBuffer[i] = y;
                        }

                        _startWithCleanScreenBuffer = false;
                        _tempDataBuffer.Clear( );

                        // Any slot that Stuff.IsValidNumber rejects for bounds -100000 and 10000
                        // takes the nearest earlier accepted value, or 0 when none comes before
                        // it.
                        double lastGoodValue = 0;
                        for ( int i = 0; i < _traceBuffer.Length; i++ )
                            if ( !Stuff.IsValidNumber( _traceBuffer[i], -100000, 10_000 ) )
                                _traceBuffer[i] = lastGoodValue;
                            else
                                lastGoodValue = _traceBuffer[i];
                    }
                }
                else
                {
                    if ( true == _startWithCleanScreenBuffer )
                    {
                        // With no pending data, only a clean screen changes, to all zeros.
                        for ( int i = 0; i < _traceBuffer.Length; i++ )
                            _traceBuffer[i] = 0;
                    }
                }

                _hasNewTraceBuffer = false;
                // Returns the live array. Later Finalize calls will overwrite it.
                return _traceBuffer;
            }
        }

        public OBRAZO.Utils.ConvertUnit UnitConversion { get; set; } = new OBRAZO.Utils.ConvertUnit( );
        /// <summary>
        /// A null argument keeps the earlier value. The pending list, index and complete buffer are
        /// reset only when window times rate changes. Otherwise pending samples survive, which is
        /// why callers also call ClearBuffer before a fresh read.
        /// </summary>
        public void CreateNewBuffer(uint? window = null, uint? samplerate = null, bool? copyCurrentBuffer = null, double? start = null)
        {
            lock ( this )
            {
                if ( window != null )
                    _window = window.Value;
                if ( samplerate != null )
                    _samplerate = samplerate.Value;
                if ( start != null )
                    _start = start.Value;

                uint n = _window * _samplerate;
                if ( n != _needed )
                {
                    _needed = n;
                    _completeBuffer = new double[n];
                    _tempDataBuffer.Clear( );
                    _idx = 0;
                }
            }
        }

        /// <summary>
        /// Advances _idx by pos, capped at _needed. Example: _needed 1000, _idx 900 and pos 300
        /// give 1000.
        /// </summary>
        private void SetIdx(ulong pos)
        {
            lock ( this )
            {
                ulong inc = pos;
                inc = Math.Min(inc, _needed);
                _idx = Math.Min(_needed, _idx + inc);
            }
        }

        /// <summary>
        /// Pins the managed array so that pushed samples go through the same pointer path as the
        /// session read callback. An empty array passes count 0, so the pointer is never read.
        /// </summary>
        public unsafe void Add(double[] v, ITraceValueCalculation calc, double position)
        {
            fixed ( double* ptr = v )
            {
                InternalHandleGetSessionValues( 0, ptr, (ulong)v.Length, calc, position );
            }
        }

        public ITraceValueCalculation Calculation { get; set; }
        /// <summary>
        /// Has no default. It must be set before samples arrive, because every sample is passed
        /// through Filter.Process.
        /// </summary>
        public OBRAZO.Filters.IFiltersInUse Filter { get; set; }

        public double Start
        {
            get { return _start; }
            set { _start = value; }
        }

        public double Position
        {
            get
            {
                return _position;
            }
            set { _position = value; }
        }

        /// <summary>
        /// Callback given to the session view's reads. It uses the current Calculation and the
        /// stored position. Samples are appended in arrival order, whatever index is given.
        /// </summary>
        public unsafe void HandleGetSessionValues(ulong index, double* sample, ulong count)
        {
            InternalHandleGetSessionValues( index, sample, count, Calculation, _position );
        }

        private unsafe void InternalHandleGetSessionValues(ulong index, double* sample, ulong count, ITraceValueCalculation calc, double position)
        {
            lock ( this )
            {
                _hasNewTraceBuffer = true;
                try
                {
                    // When growing, capacity gets an extra BufferSize of room, so later batches do
                    // not resize the list each time.
                    int finalsize = (int)count + _tempDataBuffer.Count;

                    if ( _tempDataBuffer.Capacity < finalsize )
                        _tempDataBuffer.Capacity = finalsize + BufferSize;

                    for ( ulong i = 0; i < count; i++ )
                        _tempDataBuffer.Add( Validate(calc.Calculate(Filter.Process(UnitConversion.Convert(sample[i] ))) ));
                }
                catch ( AccessViolationException )
                {
                }
            }
        }

        /// <summary>
        /// Replaces a value that Stuff.IsValidNumber rejects for bounds -100_000 and 10_000 with
        /// the last accepted value. Example: 5 followed by 20000 yields 5 and 5.
        /// </summary>
        private double Validate(double v)
        {
            if ( !Stuff.IsValidNumber( v, -100_000, 10_000 ) )
            {
                v = _validateLastGoodValue;
            }
            else
            {
                _validateLastGoodValue = v;
            }
            return v;
        }

        /// <summary>
        /// Neither this getter nor ClearNewTraceBuffer takes the lock, unlike the methods that set
        /// the flag.
        /// </summary>
        public bool HasNewTraceBuffer { get { return _hasNewTraceBuffer; } }

        public void ClearNewTraceBuffer()
        {
            _hasNewTraceBuffer = false;
        }
    }

    /// <summary>
    /// Base for per-trace value transforms. Calculate handles one value and CalculateRange handles
    /// an array.
    /// </summary>
    public abstract class ITraceValueCalculation : NotifyPropertyChanged
    {
        public abstract double Calculate(double v);
        public abstract double[] CalculateRange(double[] v);
    }
    public class TraceValueCalculationNone : ITraceValueCalculation
    {
        public override double Calculate(double v)
        {
            return v;
        }

        public override double[] CalculateRange(double[] v)
        {
            // Returns the input array itself, not a copy.
            return v;
        }
    }

    /// <summary>
    /// Divides values by Length, which starts at 1. Example: Length 2.5 turns 50 into 20. Length 0
    /// gives infinity or NaN through double division, not an exception.
    /// </summary>
    public class TraceValueCalculationTension : ITraceValueCalculation
    {
        public double Length
        {
            get { return _length; }
            set
            {
                // The notice fires only when the value actually changes.
                if ( _length != value )
                {
                    _length = value;
                    OnNotifyPropertyChanged( "Length" );
                }
            }
        }
        double _length = 1;

        public override double Calculate(double v)
        { return v / Length; }

        public override double[] CalculateRange(double[] v)
        {
            int l = v.Length;
            // Unlike the None variant, this returns a new array and leaves the input unchanged.
            double[] result = new double[l];
            for ( int i = 0; i < l; i++ )
                result[i] = v[i] / Length;
            return result;
        }
    }

    /// <summary>
    /// Base carrying only the device id of a data object.
    /// </summary>
    public abstract class IData : NotifyPropertyChanged
    {
        public ulong DeviceId { get; set; }
    }
}
