/*
 * Computes the slider bounds, position and window length from the shared session view and turns
 * the session's property changes into notifications under this model's own names. Setters push
 * values back to the session and use BeginUpdate/EndUpdate to avoid echoing them. The zoom
 * commands halve or double the window through UpdateWindow and then raise Refresh. Movement is not
 * done here: InvokeMove only raises MoveForward or MoveBackward for subscribers to act on.
 * Disposing removes the subscription to the session view.
 */
using MyoDAQ.CustomEventArgs;
using MyoDAQ.ViewModels.MainWindowBackstage;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace MyoDAQ.ViewModels
{
    /// <summary>
    /// Drives the time slider used to scroll and zoom through recorded data. All values come from
    /// the shared session view, and its property changes are re-raised under this model's names.
    /// </summary>
    public class WindowSliderViewModel : OBRAZO.NotifyPropertyChanged
    {
        /// <summary>
        /// Set once in the constructor from the shared instance. Every getter reads through it, and
        /// its PropertyChanged drives all the re-notifications below.
        /// </summary>
        private OBRAZO.Session.SessionView _asv;
        /// <summary>
        /// Copied from the session in the constructor and again on each DataMode change.
        /// </summary>
        private PELRETO.Flatbuffers.DataMode _dataMode = PELRETO.Flatbuffers.DataMode.Idle;
        /// <summary>
        /// Starts at 15 s and is not read from the session in the constructor. It only follows the
        /// session after a Window change arrives or after the setter accepts a value.
        /// </summary>
        private TimeSpan _windowTimeSpan = TimeSpan.FromSeconds(15);
        /// <summary>
        /// Each zoom command runs only when its own gate's Invoke returns true. Having two
        /// instances keeps the two zoom directions gated separately.
        /// </summary>
        private OBRAZO.Utils.InvokeAfterTime _invokeZoomNegative = new OBRAZO.Utils.InvokeAfterTime();
        private OBRAZO.Utils.InvokeAfterTime _invokeZoomPositive = new OBRAZO.Utils.InvokeAfterTime();
        private bool _autoRangeForAllDevices = true;
        /// <summary>
        /// Holds the position set through CurrentPositionTimeSpan, and the CurrentPosition handler
        /// fills it from the session's milliseconds.
        /// </summary>
        private TimeSpan _currentPositionTimeSpan;

        /// <summary>
        /// True only in Viewing mode. It is re-raised on every DataMode change.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return _asv.DataModeIsViewing;
            }
        }

        public double SliderMinimum
        {
            get 
            { 
                return 0; 
            }
        }

        public double SliderMaximum
        {
            get
            {
                // Outside Viewing mode the slider collapses to zero.
                if (!_asv.DataModeIsViewing)
                {
                    return 0;
                }
               
                // The slider moves the window start, so its range stops one window short of the
                // end. For example, 100 s elapsed with a 15 s window gives a maximum of 85. It is
                // clamped at 0 when the recording is shorter than the window.
                return Math.Max( 0, _asv.ElapsedTimeSeconds - _asv.Window ); 
            }
        }

        /// <summary>
        /// Outside Viewing mode the getter returns 0 and the setter drops the value, so the slider
        /// cannot move the session while recording or idle.
        /// </summary>
        public double SliderCurrentPosition
        {
            get 
            {
                if (!_asv.DataModeIsViewing )
                {
                    return 0;
                }
                return CurrentPosition;
            }
            set 
            { 
                if (_asv.DataModeIsViewing)
                {
                    // Setting _asv.CurrentPosition raises CurrentPosition, and the handler
                    // re-notifies this property. BeginUpdate stops that loop.
                    if (BeginUpdate("SliderCurrentPosition"))
                    {
                        _asv.CurrentPosition = value;
                        OnNotifyPropertyChanged("SliderCurrentPosition");
                        EndUpdate("SliderCurrentPosition");
                    }
                }
            }
        }

        /// <summary>
        /// The small step, large step and tick spacing all equal one window length. For example,
        /// with a 15 s window each step moves 15 s.
        /// </summary>
        public double SliderSmallChange
        {
            get 
            { 
                return _asv.Window;
            }
        }

        /// <summary>
        /// This is looser than IsEnabled. It is true in every mode except Idle, while IsEnabled
        /// needs Viewing.
        /// </summary>
        public bool SliderEnabled 
        {
            get
            {
                return _asv.DataMode != PELRETO.Flatbuffers.DataMode.Idle;
            }
        }

        public double SliderLargeChange
        {
            get
            {
                return _asv.Window;
            }
        }

        public double SliderTickFrequency
        {
            get
            {
                return _asv.Window;
            }
        }

        /// <summary>
        /// The selection range is fixed at zero, so no part of the slider is highlighted.
        /// </summary>
        public double SliderSelectionStart
        {
            get
            {
                return 0;
            }
        }

        public double SliderSelectionEnd
        {
            get
            {
                return 0;
            }
        }

        public ulong Minimum
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// This is the full elapsed time. SliderMaximum subtracts one window from it.
        /// </summary>
        public double Maximum
        {
            get
            {
                return _asv.ElapsedTimeSeconds;
            }
        }

        public double CurrentPosition
        {
            get
            {
                return _asv.CurrentPosition;
            }
        }

        public double CurrentEnd
        {
            get
            {
                // This can be negative when elapsed time is less than the window.
                return _asv.ElapsedTimeSeconds - _asv.Window;
            }
        }

        public TimeSpan WindowTimeSpan
        {
            get
            {
                return _windowTimeSpan;
            }
            set
            {
                // Windows shorter than 1 s are ignored: TotalSeconds truncates to uint, so 0.9 s
                // becomes 0 and is rejected.
                if (value != _windowTimeSpan && BeginUpdate("WindowTimeSpan"))
                {
                    using (new OBRAZO.Config.WaitCursor())
                    {
                        // Dispatcher.Invoke is synchronous on the UI thread, so the wait cursor is
                        // released only after the window update and the refresh have finished.
                        Application.Current.Dispatcher.Invoke(() => 
                        {
                            var seconds = (uint)value.TotalSeconds;
                            if (seconds >= 1)
                            {
                                _windowTimeSpan = value;
                                // The session receives the truncated whole seconds while
                                // _windowTimeSpan keeps the exact value. For example, 2.7 s is
                                // stored as 2.7 s but sent as 2.
                                _asv.UpdateWindow(seconds);
                                InvokeRefresh();
                            }
                        });
                    }
                    // Runs even when the value was rejected, so the guard for this name is always
                    // released.
                    EndUpdate("WindowTimeSpan");
                }
            }
        }

        /// <summary>
        /// Raised only by InvokeMove. Subscribers perform the actual step using the event args.
        /// </summary>
        public event EventHandler<EventArgs> MoveForward;

        public event EventHandler<EventArgs> MoveBackward;

        /// <summary>
        /// Raised after any window change, whether from the setter, a zoom command or the session's
        /// Window notification, so listeners can redraw.
        /// </summary>
        public event EventHandler<EventArgs> Refresh;

        /// <summary>
        /// Both commands are created in the constructor.
        /// </summary>
        public ICommand ZoomNegative2xCommand { get; set; }
        public ICommand ZoomPlus2xCommand { get; set; }

        /// <summary>
        /// Formatted from the session's milliseconds, not from the CurrentPositionTimeSpan field.
        /// </summary>
        public string CurrentPositionString
        {
            get
            {
                return OBRAZO.Stuff.DurationToString(_asv.CurrentPositionMilliseconds);
            }
        }

        public TimeSpan CurrentPositionTimeSpan
        {
            get
            {
                return _currentPositionTimeSpan;
            }
            set
            {
                if (value != _currentPositionTimeSpan && BeginUpdate("CurrentPositionTimeSpan"))
                {
                    _currentPositionTimeSpan = value;
                    OnNotifyPropertyChanged("CurrentPositionTimeSpan");
                    // Seconds are pushed to the session, which raises CurrentPosition. The handler
                    // then sets this property again with the same value, so the equality check
                    // ends the loop.
                    _asv.CurrentPosition = _currentPositionTimeSpan.TotalSeconds;
                    EndUpdate("CurrentPositionTimeSpan");
                }
            }
        }

        /// <summary>
        /// Packs the step hint and size into the event args. With the defaults, the subscriber is
        /// told to step one window and the size is 0.
        /// </summary>
        public void InvokeMove(bool forward, CurrentTimeSliderPositionEventArgs.StepSize recommended = CurrentTimeSliderPositionEventArgs.StepSize.Window, double stepSizeInSeconds = 0)
        {
            var e = new CurrentTimeSliderPositionEventArgs() { Recommended=recommended, Step=stepSizeInSeconds };
            if (forward)
            {
                MoveForward?.Invoke(this, e);
            } else
            {
                MoveBackward?.Invoke(this, e);
            }
        }

        public void InvokeRefresh()
        {
            Refresh?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// _asv must be assigned before subscribing to it and before the commands are built, since
        /// their lambdas read it.
        /// </summary>
        public WindowSliderViewModel() : base ()
        {
            _asv = OBRAZO.Config.Shared.Instance().ActiveSessionView;
            _dataMode = _asv.DataMode;
            _asv.PropertyChanged += _asv_PropertyChanged;

            ZoomNegative2xCommand = new DelegateCommand((o) =>
            {
                using (new OBRAZO.Config.WaitCursor())
                {
                    // When the gate returns false, the click does nothing, although the wait
                    // cursor is still shown briefly.
                    if (_invokeZoomNegative.Invoke())
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // Halves the window, never going below 1 s. For example, 3 s becomes
                            // 1.5 s, and 1.5 s becomes 1 s.
                            _asv.UpdateWindow(Math.Max(1, (_asv.WindowAsDouble / 2.0)));
                            Refresh?.Invoke(this, EventArgs.Empty);
                        });
                    }
                }
            });

            // The zoom-out counterpart follows the same gate-then-dispatch pattern.
            ZoomPlus2xCommand = new DelegateCommand((o) =>
            {
                using (new OBRAZO.Config.WaitCursor())
                {
                    if (_invokeZoomPositive.Invoke())
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // Doubles the window up to 36000 s. Because of the Min, the following
                            // check always passes.
                            var window = Math.Min(36000, _asv.WindowAsDouble * 2);
                            if (window <= 36000)
                            {
                                _asv.UpdateWindow(window);
                                Refresh?.Invoke(this, EventArgs.Empty);
                            }
                        });
                    }
                }
            });

        }

        /// <summary>
        /// Removing the handler lets this model be released, because the shared session view would
        /// otherwise keep a reference to it.
        /// </summary>
        protected override void DoDispose(bool isDisposing)
        {
            if (isDisposing)
            {
                _asv.PropertyChanged -= _asv_PropertyChanged;
            }
            base.DoDispose(isDisposing);
        }

        /// <summary>
        /// Branches on the session's property names as strings, so those names must match exactly.
        /// </summary>
        private void _asv_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Position changes outside Viewing mode are ignored entirely, so no position
            // notifications are raised then.
            if (e.PropertyName == "CurrentPosition")
            {
                if (_asv.DataModeIsViewing)
                {
                    // This assignment goes through the setter and writes the position back to the
                    // session in seconds. The equality check in the setter prevents a loop.
                    CurrentPositionTimeSpan = TimeSpan.FromMilliseconds(_asv.CurrentPositionMilliseconds);

                    // These are raised after the field update above so that bound views read the
                    // new position.
                    OnNotifyPropertyChanged("CurrentPosition");
                    OnNotifyPropertyChanged("CurrentEnd");
                    OnNotifyPropertyChanged("SliderCurrentPosition");
                    OnNotifyPropertyChanged("CurrentPositionString");
                    OnNotifyPropertyChanged("CurrentPositionTimeSpan");
                    OnNotifyPropertyChanged("SliderMaximum");
                }
            }
            else if (e.PropertyName == "NumberOfSamples")
            {
               OnNotifyPropertyChanged("Maximum");
               OnNotifyPropertyChanged("CurrentEnd");
               OnNotifyPropertyChanged("SliderMaximum");
                OnNotifyPropertyChanged("SliderMaximum");
            }
            else if (e.PropertyName == "Window")
            {
                // A new window length changes the members that subtract the window from the
                // elapsed time.
                OnNotifyPropertyChanged("Maximum");
                OnNotifyPropertyChanged("CurrentEnd");
                OnNotifyPropertyChanged("Window");
                // The field is updated directly so the WindowTimeSpan setter's UpdateWindow is not
                // triggered again.
                _windowTimeSpan = TimeSpan.FromSeconds(_asv.Window);
                OnNotifyPropertyChanged("WindowTimeSpan");
                OnNotifyPropertyChanged("SliderMaximum");
                Refresh?.Invoke(this, EventArgs.Empty);
            }
            else if (e.PropertyName == "SampleRate")
            {
                // Re-raises the bounds and the step sizes so the slider re-reads them after a rate
                // change.
                OnNotifyPropertyChanged("Maximum");
                OnNotifyPropertyChanged("CurrentEnd");
                OnNotifyPropertyChanged("SliderSmallChange");
                OnNotifyPropertyChanged("SliderLargeChange");
                OnNotifyPropertyChanged("SliderTickFrequency");
                OnNotifyPropertyChanged("SliderMaximum");
            }
            else if (e.PropertyName == "DataMode")
            {
                // Every member whose value depends on the mode is re-raised below, including the
                // position getters that return 0 outside Viewing.
                _dataMode = _asv.DataMode;
                OnNotifyPropertyChanged("IsEnabled");
                OnNotifyPropertyChanged("CurrentPosition");
                OnNotifyPropertyChanged("CurrentEnd");
                OnNotifyPropertyChanged("SliderCurrentPosition");
                OnNotifyPropertyChanged("CurrentPositionTimeSpan");
                OnNotifyPropertyChanged("SliderEnabled");
                OnNotifyPropertyChanged("SliderMaximum");
            }

        }
    }
}
