/*
 * Exposes one channel's current value and force range as bindable properties. Value is computed
 * each time it is read: in viewing mode it uses the sample under the mouse on the plot, or the
 * last plotted value; otherwise it reads the device's latest data under a session lock and
 * converts it with TraceData.CalculateValue. Trace data changes (throttled) and mouse moves raise
 * Value notifications, and every read pushes the result to the attached mini trace windows. The
 * session data object is tracked across replacement and destruction, and DoDispose detaches the
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBRAZO;
using ScottPlot;
using ScottPlot.Plottable;
using OBRAZO.CommUpdate;
using OBRAZO.Config;
using OBRAZO.CommUpdate.Latest;
using System.Windows.Controls;
using PELRETO.Flatbuffers;
using MyoDAQ.ViewModels;
using System.ComponentModel;
using PELRETO;
using System.Windows.Input;
using OBRAZO.Session;

namespace MyoDAQ.Views
{
    class ForceRangeForChannelViewModel : NotifyPropertyChanged
    {
        private WpfPlot _plot;

        // NaN until the mouse has moved over the plot, so viewing mode shows no value before then.
        private double _lastKnownValue = double.NaN;

        public ForceRangeForChannelViewModel()
        {
            _asv = Shared.Instance().ActiveSessionView;
            _ssd = Shared.Instance().SessionData;

            // Subscribing to the shared instance lets a newly created SessionData replace the one
            // captured above.
            Shared.Instance().PropertyChanged += new PropertyChangedEventHandler(shared_PropertyChanged);
            _ssd.PropertyChanged += new PropertyChangedEventHandler(sessionData_PropertyChanged);
        }

        private void sessionData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Dropping the reference on "Destroyed" makes Value skip the live-data branch instead
            // of locking a dead session.
            if (e.PropertyName == "Destroyed")
            {
                _ssd.PropertyChanged -= new PropertyChangedEventHandler(sessionData_PropertyChanged);
                _ssd = null;
            }
        }

        private void shared_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SessionData")
            {
                // Subscribes to the new instance so its own "Destroyed" notification reaches this
                // object.
                _ssd = Shared.Instance().SessionData;
                _ssd.PropertyChanged += new PropertyChangedEventHandler(sessionData_PropertyChanged);
            }
        }

        /// <summary>
        /// Each read of Value copies the result into these windows; M_PropertyChanged drops a
        /// window once its pane reports PaneWasClosed.
        /// </summary>
        private List<MiniTraceWindowViewModel> _miniWindow = new List<MiniTraceWindowViewModel>();
        public List<MiniTraceWindowViewModel> MiniWindows 
        { 
            get 
            { 
                return _miniWindow;
            } 
        }

        public ulong DeviceId { get; set; }
        public SignalPlotConst<double> SignalPlot { get; set; }
        public WpfPlot Plot {
            get
            {
                return _plot;
            }

            // Moves the MouseMove handler from the old plot to the new one, so only the current
            // plot drives the viewing-mode value.
            set
            {
                if (_plot != null)
                {
                    _plot.MouseMove -= _plot_MouseMove;
                }

                _plot = value;

                if (_plot != null)
                {
                    _plot.MouseMove += _plot_MouseMove;
                }
            }
        }

        double _range;

        /// <summary>
        /// Converts the mouse position to plot coordinates, takes the SignalPlot sample nearest
        /// that X, keeps its Y and raises Value so bindings re-read it.
        /// </summary>
        void _plot_MouseMove(object sender, MouseEventArgs e)
        {
            if (SignalPlot != null && Plot != null)
            {
                (var coordinateX, var coordinateY) = Plot.GetMouseCoordinates();
                (double pointX, double pointY, int pointIndex) = SignalPlot.GetPointNearestX(coordinateX);
                _lastKnownValue = pointY;
                OnNotifyPropertyChanged("Value");
            }
        }

        public int Channel { get; set; }
        public double Range
        {
            get
            {
                return _range;
            }
            set
            {
                // Notifies only on an actual change, so repeated ForceRangesMax updates with the
                // same number raise nothing.
                if (_range != value)
                {
                    _range = value;
                    OnNotifyPropertyChanged("Range");
                }
            }
        }

        TraceData _td;
        public TraceData TraceData
        {
            get
            {
                return _td;
            }
            // Rewires the PropertyChanged handler from the previous trace data to the new one
            // before announcing the change.
            set
            {
                if (_td != null)
                {
                    _td.PropertyChanged -= _td_PropertyChanged;
                }
                _td = value;
                _td.PropertyChanged += _td_PropertyChanged;
                OnNotifyPropertyChanged("TraceData");
            }
        }

        public double Value
        {
            get
            {
                bool hasValue = false;
                double value = double.NaN;

                // In viewing mode hasValue becomes true even when neither source is available, so
                // the result stays NaN and live data is never read.
                if (_asv.DataModeIsViewing)
                {
                    // With a plot attached, the mouse-derived value is used even while it is still
                    // NaN.
                    if (_plot != null)
                    {
                        // Get the "last" value from the plot (which is the NearestX in a viewing mode)
                        value = _lastKnownValue;
                        
                    }
                    else if (TraceData != null && TraceData.PlotValues != null)
                    {
                        value = TraceData.PlotValues.Last;
                    }
                    hasValue = true;
                }

                if (!hasValue)
                {
                    
                    try
                    {
                        if (_ssd != null)
                        {
                            // The lock is held for the whole lookup and conversion of the latest
                            // device data.
                            using (SessionDataLock ssdl = new SessionDataLock(_ssd))
                            {
                                OBRAZO.CommUpdate.IDevice device = TraceData.Device;
                                // The entry is looked up by device id; an entry of another type
                                // gives null and leaves the value NaN, while a missing id throws
                                // KeyNotFoundException, caught below.
                                OBRAZO.CommUpdate.Latest.Latest630840 l = ssdl.D.Latest[TraceData.Device.DeviceId] as OBRAZO.CommUpdate.Latest.Latest630840;
                                if (l != null && l.ChannelValues != null)
                                {
                                    double d = 0;
                                    // Channel is 1-based: channel 1 reads index 0, and channel 0
                                    // throws ArgumentOutOfRangeException, which is caught below.
                                    ChannelValuesT cv = l.ChannelValues?.Value[Channel - 1];
                                    // If the channel has no samples, d stays 0 and
                                    // CalculateValue(0) is still returned.
                                    if (cv != null && cv.Values != null && cv.Values.Count > 0)
                                    {
                                        d = l.ChannelValues.Value[Channel - 1].Values.Last().V1;
                                    }
                                    value = TraceData.CalculateValue(d);
                                }                                       
                                else if (l != null && l.ForceValueChannels != null)
                                {
                                    // Without channel values, the channel type from the device
                                    // info chooses which data set to read.
                                    PELRETO.Flatbuffers.ChannelTypes type = device.DeviceInfo.Channels[Channel - 1].ChannelType;
                                    switch (type)
                                    {
                                        case ChannelTypes.Force:
                                        case ChannelTypes.CV_FORCE_CHANNEL_TEMP:
                                            // Force channels use the last ForceMn sample of the
                                            // most recent ForceValueChannels entry.
                                            value = TraceData.CalculateValue(l.ForceValueChannels.Last().Channels[Channel - 1].ForceMn.Last());
                                            break;

                                        case ChannelTypes.Temperature:
                                            if (l.Temp != null)
                                            {
                                                // Temperature reads the first Temp entry's last
                                                // value whatever the Channel; without Temp data the
                                                // value is 0, and other channel types keep NaN.
                                                value = TraceData.CalculateValue(l.Temp.Last().Temp[0].Values.Last());
                                            }
                                            else
                                                value = 0;
                                            break;

                                    }

                                }
                            }
                        }

                    }
                    catch (System.ArgumentOutOfRangeException) { } //session not started yet
                    catch (System.Collections.Generic.KeyNotFoundException) { } //session not started yet

                }

                // Every read of Value, including each binding refresh, pushes the result to all
                // mini windows.
                foreach (MiniTraceWindowViewModel m in _miniWindow)
                {
                    m.Value = value;
                }
                return value;
            }
        }

        /// <summary>
        /// Unhooks every handler this object added and marks each mini window ParentClosed before
        /// base disposal.
        /// </summary>
        protected override void DoDispose(bool isDisposing)
        {
            if (isDisposing)
            {
                _td.PropertyChanged -= _td_PropertyChanged;
                Shared.Instance().PropertyChanged -= shared_PropertyChanged;
                if (_ssd != null)
                {
                    _ssd.PropertyChanged -= sessionData_PropertyChanged;
                }
                if (_plot != null)
                {
                    _plot.MouseMove -= _plot_MouseMove;
                }
                foreach (MiniTraceWindowViewModel m in _miniWindow)
                {
                    m.ParentClosed = true;
                    m.PropertyChanged -= M_PropertyChanged;
                }

            }
            base.DoDispose(isDisposing);
        }

        /// <summary>
        /// A window reporting PaneWasClosed is unsubscribed and removed, so later reads no longer
        /// update it.
        /// </summary>
        private void M_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "PaneWasClosed")
            {
                MiniTraceWindowViewModel m = sender as MiniTraceWindowViewModel;
                m.PropertyChanged -= M_PropertyChanged;
                _miniWindow.Remove(m);
            }
        }

        /// <summary>
        /// Time of the last Value notification, compared against PELRETOInterface.Now().
        /// </summary>
        ulong _lastVUpdate = 0;
        void _td_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Range mirrors ForceRangesMax, and its setter ignores values that have not changed.
            if (e.PropertyName == "ForceRangesMax")
            {
                Range = TraceData.ForceRangesMax;
            }
            else if (e.PropertyName == "PlotValues")
            {
                // limit throughput of message to 10 per second
                if (PELRETO.PELRETOInterface.Now() - _lastVUpdate > 100)
                {
                    // Notifies only when more than 100 has passed since the last one: with the
                    // last at 1000, a change at 1050 is dropped and one at 1101 is sent.
                    OnNotifyPropertyChanged("Value");
                    // The timestamp is taken after the notification, so time spent in handlers
                    // counts toward the next interval.
                    _lastVUpdate = PELRETO.PELRETOInterface.Now();
                }
            }
        }

        /// <summary>
        /// Captured once in the constructor; viewing mode is decided from this object on every
        /// read.
        /// </summary>
        OBRAZO.Session.SessionView _asv;
        /// <summary>
        /// Replaced when Shared reports a new SessionData and set to null when it reports
        /// "Destroyed".
        /// </summary>
        SessionSharedData _ssd;
    }
}
