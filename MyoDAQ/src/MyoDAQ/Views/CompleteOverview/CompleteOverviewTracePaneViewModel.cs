/*
 * Drives the trace pane of the complete overview. It shares its device lists with a
 * CompleteOverviewDevicesViewModel and keeps HasAnyChannels in step with the active session view
 * and the current session data. It redraws all device plots when the session view raises
 * _RenderRequest. The constructor subscribes to the session view's trace types and property
 * changes, to the Shared singleton, and to the session data. It re-subscribes when Shared
 * announces a new SessionData and drops the handler when that data reports Destroyed. DoDispose
 * removes these subscriptions. Render locks every plot, computes axis limits in parallel tasks,
 * waits for them, then unlocks the plots and requests high-quality redraws.
 */
using OBRAZO;
using OBRAZO.Config;
using OBRAZO.Session;
using Newtonsoft.Json.Linq;
using ScottPlot;
using ScottPlot.Control;
using ScottPlot.Plottable;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using OBRAZO.CommUpdate;
using Newtonsoft.Json;

namespace MyoDAQ.Views.CompleteOverview
{
    public class CompleteOverviewTracePaneViewModel : NotifyPropertyChanged
    {
        public List<OBRAZO.CommUpdate.IDevice> AllDevices
        {
            get
            {
                return _codvm.AllDevices;
            }
        }

        public List<CompleteOverviewTracePaneDeviceViewModel> Devices
        {
            get
            {
                return _codvm.Devices;
            }
        }
        public ICommand ArrowLeftPressed { get; set; }
        public ICommand ArrowRightPressed { get; set; }
        public ICommand ArrowUpPressed { get; set; }
        public ICommand ArrowDownPressed { get; set; }
        private CompleteOverviewDevicesViewModel _codvm;
        private bool _hasAnyChannels;
        public bool HasAnyChannels
        {
            get
            {
                return _hasAnyChannels;
            }
            set
            {
                if (_hasAnyChannels != value)
                {
                    if (BeginUpdate())
                    {
                        _hasAnyChannels = value;
                        OnNotifyPropertyChanged();
                        EndUpdate();
                    }
                }
            }
        }
        public ICommand OpenDemoFile { get; set; }
        /// <summary>
        /// The window starts at 15 in SharedPlotXAxis but is set to 60 in the constructor.
        /// </summary>
        public SharedPlotXAxis PlotXAxis { get; set; } = new SharedPlotXAxis();

        private OBRAZO.Config.SessionSharedData _ssd;

        public CompleteOverviewTracePaneViewModel(CompleteOverviewDevicesViewModel codvm)
        {
            _codvm = codvm;

            // _asv is a field initializer, so it already holds the session view that was active at
            // construction. It is not refreshed later.
            _asv.TraceTypes.CollectionChanged += TraceTypes_CollectionChanged;
            _asv.PropertyChanged += asv_PropertyChanged;

            _ssd = Shared.Instance().SessionData;
            _ssd.PropertyChanged += SessionData_PropertyChanged;
            Shared.Instance().PropertyChanged += CompleteOverviewTracePaneViewModel_PropertyChanged;

            PlotXAxis.Start = 0;
            PlotXAxis.Window = 60;

            // Sets the initial state, since no change event may arrive before the pane is first
            // shown.
            UpdateHasAnyChannels();
        }

        private void CompleteOverviewTracePaneViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "SessionData")
            {
                // Only the new session data is picked up here. Detaching from earlier data happens
                // in the Destroyed branch below.
                _ssd = Shared.Instance().SessionData;
                _ssd.PropertyChanged += SessionData_PropertyChanged;
            }
        }

        private void SessionData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Devices")
            {
                UpdateHasAnyChannels();
            }
            if(e.PropertyName == "Destroyed")
            {
                // Detaches from whatever session data _ssd holds at this moment.
                _ssd.PropertyChanged -= SessionData_PropertyChanged;
            }
        }

        public void RefreshTraces()
        {
            // Asks each device's trace data to load more data at the session view's current
            // position.
            Devices.ForEach(d => d.TraceData.MoreData(_asv.CurrentPosition));
        }

        public void Notify(string n)
        {
            OnNotifyPropertyChanged(n);
        }

        private SessionView _asv = Shared.Instance().ActiveSessionView;
        private void asv_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "_RenderRequest":
                    {
                        Render();
                        break;
                    }
                case "DataMode":
                    {
                        UpdateHasAnyChannels();
                        break;
                    }
                case "IsBackstageOpen":
                    {
                        // Traces are reloaded only when the backstage closes, not when it opens.
                        if (!_asv.IsBackstageOpen)
                            RefreshTraces();
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        protected override void DoDispose(bool isDisposing)
        {
            if (isDisposing)
            {
                _asv.TraceTypes.CollectionChanged -= TraceTypes_CollectionChanged;
                _asv.PropertyChanged -= asv_PropertyChanged;
                Shared.Instance().PropertyChanged -= CompleteOverviewTracePaneViewModel_PropertyChanged;
                _ssd.PropertyChanged -= SessionData_PropertyChanged;
            }
            base.DoDispose(isDisposing);
        }

        private void UpdateHasAnyChannels()
        {
            // In viewing data mode the pane always counts as having channels. Otherwise it depends
            // on the device count of Shared's current SessionData, not on _ssd.
            if (_asv.DataModeIsViewing)
            {
                HasAnyChannels = true;
                return;
            }
            if (Shared.Instance().SessionData.DeviceCount > 0)
                HasAnyChannels = true;
            else
                HasAnyChannels = false;
        }

        private void TraceTypes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateHasAnyChannels();
        }

        /// <summary>
        /// Runs on the UI thread: lock rendering of every plot first, then run the axis updates and
        /// wait for them, then unlock and request a redraw.
        /// </summary>
        public void Render()
        {
            // Invoke is synchronous. When called from a worker thread, that thread waits until the
            // locking, limit setting and refresh requests are done.
            Application.Current.Dispatcher.Invoke(() =>
            {
                foreach (CompleteOverviewTracePaneDeviceViewModel tcrvm in Devices)
                {
                    if (tcrvm.Plot != null)
                    {
                        if (tcrvm.Plot.Plot != null)
                        {
                            tcrvm.Plot.Plot.RenderLock();
                            // Axis-change events are switched off while the limits below are set
                            // in code, and switched back on after the wait.
                            tcrvm.Plot.Configuration.AxesChangedEventEnabled = false;
                        }
                    }
                }

                List<Task> tasks = new List<Task>();
                foreach (CompleteOverviewTracePaneDeviceViewModel tcrvm in Devices)
                {
                    if (tcrvm.Plot != null)
                    {
                        if (tcrvm.Plot.Plot != null)
                        {
                            // These locals are declared inside the loop, so each task gets its own
                            // start and end, read on the UI thread before the task starts.
                            double start = tcrvm.TraceData.XStart;
                            double end = tcrvm.TraceData.XEnd;

                            tasks.Add(Task.Run(() =>
                            {
                                // Only the buffer finalizing and auto-range steps run inside the
                                // SoftLock; the Y and X limits are set after it is released.
                                using (new SoftLock(true))
                                {
                                    // A zero or reversed span becomes 0.1 wide. For example, start
                                    // 5 and end 5 become 5 to 5.1.
                                    if (end <= start)
                                        end = start + 0.1;

                                    double window = Math.Abs(end - start);
                                    // Read once, so the same value decides both whether to update
                                    // and whether to set StartOnRight.
                                    bool hntb = tcrvm.TraceData.PlotValues.HasNewTraceBuffer;
                                    if (hntb || tcrvm.AutoRangeChanged)
                                    {
                                        tcrvm.AutoRangeChanged = false;
                                        if (hntb)
                                        {
                                            // Outside viewing mode the finalized buffer starts on
                                            // the right; in viewing mode it does not.
                                            tcrvm.TraceData.PlotValues.StartOnRight = !_asv.DataModeIsViewing;
                                            tcrvm.SignalPlot.Update(tcrvm.TraceData.PlotValues.Finalize(tcrvm.TraceData.TraceValueCalculation));
                                        }

                                        if (tcrvm.AutoRange)
                                        {
                                            // Fits Y to the data, then writes the fitted limits
                                            // back to YStart and YEnd so later manual steps start
                                            // from them.
                                            tcrvm.Plot.Plot.AxisAutoY();
                                            AxisLimits limits = tcrvm.Plot.Plot.GetAxisLimits();
                                            tcrvm.YStart = limits.YMin;
                                            tcrvm.YEnd = limits.YMax;
                                        }
                                    }
                                }

                                // A flat range is widened to 0.1 (2 to 2 becomes 2 to 2.1). Min
                                // and Max then put reversed values in order, so 3 and 1 become 1
                                // to 3.
                                if (tcrvm.YStart == tcrvm.YEnd)
                                    tcrvm.YEnd = tcrvm.YStart + 0.1;
                                tcrvm.Plot.Plot.SetAxisLimitsY(Math.Min(tcrvm.YStart, tcrvm.YEnd), Math.Max(tcrvm.YStart, tcrvm.YEnd));
                                // Shifts the signal so that its first sample sits at the left edge
                                // of the X window.
                                tcrvm.SignalPlot.OffsetX = start;
                                tcrvm.Plot.Plot.SetAxisLimitsX(start, end);
                            }
                            ));
                        }
                    }
                }

                // The plots are unlocked and redrawn only once every task has set its limits. The
                // wait goes through a continuation, so it never throws: the plots are always
                // unlocked, and a failed task is still reported as an unobserved task exception.
                Task.WhenAll(tasks).ContinueWith(t => { }).Wait();
                foreach (CompleteOverviewTracePaneDeviceViewModel tcrvm in Devices)
                {
                    if (tcrvm.Plot != null)
                    {
                        if (tcrvm.Plot.Plot != null)
                        {
                            tcrvm.Plot.Configuration.AxesChangedEventEnabled = true;
                            tcrvm.Plot.Plot.RenderUnlock();
                        }
                        // A refresh is requested for every non-null Plot, even when its inner Plot
                        // is null and nothing was locked.
                        tcrvm.Plot.RefreshRequest(ScottPlot.RenderType.HighQuality);
                    }
                }
            }
            );
        }
    }
}
