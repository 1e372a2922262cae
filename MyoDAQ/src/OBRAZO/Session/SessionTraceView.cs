/*
 * Tracks the visible x range of one trace view and keeps it moving while live data is shown.
 * Setting LiveData to true starts a 50 ms timer that copies the session view's elapsed
 * milliseconds into Elapsed. The Elapsed setter then raises changes for XStart, XEnd and Elapsed.
 * Window changes on the session view are forwarded as Window and XEnd changes, and UpdateValues
 * keeps a rolling buffer sized to the window in samples.
 */
using System;
using System.Net.Http.Headers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using ScottPlot;

using OBRAZO.CommUpdate.Latest;
using OBRAZO.Config;
using OBRAZO.Utils;

using PELRETO.Flatbuffers;

namespace OBRAZO.Session
{
    public class SessionTraceView : NotifyPropertyChanged
    {
        private TraceData _traceData;
        private Session _session;
        private SessionView _sessionView;
        private bool _liveData = false;
        private ulong _elapsed = 0;

        private double[] _values;

        private DispatcherTimer _timer = new DispatcherTimer();

        /// <summary>
        /// Subscribes to the session view, the session and the trace data. DoDispose must run to
        /// remove these subscriptions and stop the timer; otherwise the event sources keep this
        /// object reachable.
        /// </summary>
        public SessionTraceView(Session s, SessionView sv, TraceData td)
        {
            _session = s;
            _sessionView = sv;

            _timer.Interval = TimeSpan.FromMilliseconds(50);
            _timer.Tick += _timer_Tick;

            sv.PropertyChanged += SessionView_PropertyChanged;
            s.PropertyChanged += Session_PropertyChanged;
            td.PropertyChanged += Td_PropertyChanged;
            _traceData = td;
        }

        private void Td_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Elapsed is the session's elapsed time in milliseconds, as XStart reads it.
        /// </summary>
        private void _timer_Tick(object? sender, EventArgs e)
        {
            if (_liveData)
            {
                Elapsed = _sessionView.ElapsedTimeMilliseconds;
            }
        }

        /// <summary>
        /// Disposing stops the timer and removes all three handlers that the constructor added.
        /// </summary>
        protected override void DoDispose(bool isDisposing)
        {
            if (isDisposing)
            {
                _timer.Stop();

                _sessionView.PropertyChanged -= SessionView_PropertyChanged;
                _session.PropertyChanged -= Session_PropertyChanged;
                _traceData.PropertyChanged -= Td_PropertyChanged;
            }
            base.DoDispose(isDisposing);
        }

        ~SessionTraceView()
        {

        }

        public TraceData TraceData
        {
            get
            {
                return _traceData;
            }
        }

        public uint Window
        {
            get { return _sessionView.Window; }
        }

        public bool LiveData
        {
            get
            {
                return _liveData;
            }
            set
            {
                // Only a real change raises the notification and starts or stops the timer.
                if (_liveData != value)
                {
                    _liveData = value;
                    OnNotifyPropertyChanged();
                    if (_liveData)
                    {
                        _timer.Start();
                    }
                    else
                    {
                        _timer.Stop();
                    }
                }
            }
        }


        public ulong Elapsed
        {
            get { return _elapsed; }
            set
            {
                if (_elapsed != value)
                {
                    // If BeginUpdate returns false, the new value is not stored and no change is
                    // raised.
                    if (BeginUpdate(nameof(Elapsed)))
                    {
                        _elapsed = value;
                        // XStart and XEnd are derived from _elapsed, so they are raised together
                        // with Elapsed.
                        OnNotifyPropertyChanged(nameof(XStart));
                        OnNotifyPropertyChanged(nameof(XEnd));
                        OnNotifyPropertyChanged(nameof(Elapsed));
                        EndUpdate(nameof(Elapsed));
                    }
                }
            }
        }

        public double XStart
        {
            get
            {
                // Converts milliseconds to seconds: an elapsed value of 12500 gives XStart 12.5,
                // and with Window 15, XEnd is 27.5.
                return _elapsed / 1000.0;
            }
        }

        public double XEnd
        {
            get
            {
                return XStart + Window;
            }
        }

        public double[] Values
        {
            get { return _values; }
        }

        private void SessionView_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only Window changes matter here, and XEnd depends on Window.
            if (e.PropertyName == nameof(SessionView.Window))
            {
                OnNotifyPropertyChanged(nameof(Window));
                OnNotifyPropertyChanged(nameof(XEnd));
            }
        }

        private void Session_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Shifts the buffer left by the number of new samples and copies the new samples onto the
        /// end. The buffer holds Window times SampleRate values and is reallocated, and so zeroed,
        /// whenever that product changes. Example: Window 15 and rate 1000 give 15000 slots, and 50
        /// new samples move slots 50 to 14999 down to 0 to 14949 and fill 14950 to 14999. If v is
        /// longer than the buffer, only its first buffer-length values are copied.
        /// </summary>
        private void UpdateValues(double[] v)
        {
            var w = _sessionView.Window;
            var r = _sessionView.SampleRate;
            var c = v.Length;

            // A zero window, a zero rate or empty input leaves the buffer untouched.
            if (w * r > 0 && c > 0)
            {
                if (_values == null || w * r != _values.Length)
                {
                    _values = new double[w * r];
                }
                c = Math.Min(c, _values.Length);

                Array.Copy(_values, c, _values, 0, _values.Length - c);
                Array.Copy(v, 0, _values, _values.Length - c, c);
            }
        }
    }
}
