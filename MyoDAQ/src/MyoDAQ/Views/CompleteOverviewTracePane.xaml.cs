/*
 * Builds and drives a stacked overview of live or recorded traces, with one ScottPlot row per
 * visible device channel, inside a Telerik docking pane. The constructor connects the pane to the
 * active session view, the shared session data, the window slider and each trace type.
 * AddDeviceToOverview then builds the rows, keeping _items, _items_deviceid and the view model's
 * Devices aligned index for index. Mouse handlers on each plot turn drags into session selections
 * and marker moves, and the wheel either scrolls time or rescales the Y range. Session and trace
 * events remove, rebuild or reinsert rows, and a 250 ms timer renders them all.
 */
using OBRAZO;
using OBRAZO.Config;
using OBRAZO.Session;
using MyoDAQ.ViewModels;
using Telerik.Windows.Controls;
using ScottPlot;
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Diagnostics;
using System.ComponentModel;
using System.Diagnostics.Eventing;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Threading;
using ScottPlot.Plottable;
using ScottPlot.Styles;
using System.Windows.Shapes;
using System.Windows.Documents;
using Color = System.Drawing.Color;
using Orientation = System.Windows.Controls.Orientation;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using VerticalAlignment = System.Windows.VerticalAlignment;

namespace MyoDAQ.Views
{
    public partial class CompleteOverviewTracePane :
                        RadPane

    {
        /// <summary>
        /// Selection span being drawn or dragged between mouse down and mouse up. A PlotSelections
        /// whose selection is null is a span that has not yet been stored in the session.
        /// </summary>
        private CompleteOverview.PlotSelections m_movingSelection = null;
        /// <summary>
        /// Marker line last reported by a Dragged event. While it is set, mouse down and mouse move
        /// skip all selection work, and mouse up writes the marker's new time to the session.
        /// </summary>
        private object _draggingMarker = null;
        /// <summary>
        /// Set on mouse down over plain plot area, where the cursor is Arrow. It tells mouse move
        /// to draw a new span and tells mouse up to create a new session selection instead of
        /// updating an existing one.
        /// </summary>
        private bool m_createNewSelectionOnMove = false;
        /// <summary>
        /// Holds data coordinates from GetMouseCoordinates, so the span maths compares it with axis
        /// values rather than pixels.
        /// </summary>
        private (double X, double Y) m_pos = (-1, -1); // where did the left mouse button here on the plot

        /// <summary>
        /// Session data whose TraceTypes collection and Destroyed notice are subscribed through
        /// LinkSessionData. It is replaced when Shared reports a new SessionData.
        /// </summary>
        private SessionSharedData _ssd;

        /// <summary>
        /// Active session view taken once when the pane is built and never reassigned here. Every
        /// position, window, selection and marker call in the pane goes to this instance.
        /// </summary>
        private OBRAZO.Session.SessionView _asv = Shared.Instance().ActiveSessionView;
        /// <summary>
        /// Slider whose move, refresh and CurrentPosition events drive the data position. It also
        /// receives wheel scrolling as custom-size moves.
        /// </summary>
        private WindowSliderViewModel _windowSlider;

        private CompleteOverview.CompleteOverviewDevicesViewModel _codvm;
        /// <summary>
        /// One entry per device and channel; it feeds the side-panel value binding and holds that
        /// channel's mini windows. The entry is reused when a row is rebuilt for the same channel
        /// and dropped when the channel is removed or hidden.
        /// </summary>
        private List<ForceRangeForChannelViewModel> _forceRangeForchannelViewModelList = new List<ForceRangeForChannelViewModel>();

        /// <summary>
        /// Trace types hidden by app_BeforeThemeChange, kept so app_AfterThemeChange can show
        /// exactly these again. It is null outside a theme change.
        /// </summary>
        List<OBRAZO.Session.TraceType> _themeChangeTraceTypes = null;
        private DispatcherTimer _timer;

        /// <summary>
        /// Mini windows opened from the plot menu, tracked so the finalizer can detach
        /// Model_PropertyChanged. An entry leaves the list when its pane closes.
        /// </summary>
        private List<MiniTraceWindowViewModel> _miniWindows = new List<MiniTraceWindowViewModel>();

        /// <summary>
        /// Row panels shown by overviewItems. Index i here matches index i in _items_deviceid and
        /// in the view model's Devices, so every add, insert and remove must update all three
        /// together.
        /// </summary>
        private Telerik.Windows.Data.RadObservableCollection<object> _items = new Telerik.Windows.Data.RadObservableCollection<object>();
        /// <summary>
        /// Device id and channel of each row; IndexOf on this list finds a row's position in _items
        /// and Devices.
        /// </summary>
        private List<(ulong deviceid, int channel)> _items_deviceid = new();


        //-------------------------------------
        //
        // constructor CompleteOverviewTracePane
        //
        //-------------------------------------
        public CompleteOverviewTracePane(WindowSliderViewModel windowSlider, MyoDAQ.Views.CompleteOverview.CompleteOverviewDevicesViewModel codvm)
        {
            _codvm = codvm;

            //
            // link to theme handlers
            //
            App app = Application.Current as App;
            // These handlers hide the rows and the visible traces before the theme swap and
            // restore them afterwards. They are detached on Unloaded and attached again on Loaded.
            app.BeforeThemeChange += new EventHandler(app_BeforeThemeChange);
            app.AfterThemeChange += new EventHandler(app_AfterThemeChange);

            // The pane view model holds the Devices rows and the commands set below. It must be
            // the DataContext before rows are added, because AddDeviceToOverview reads it from
            // there.
            CompleteOverview.CompleteOverviewTracePaneViewModel vm = new CompleteOverview.CompleteOverviewTracePaneViewModel(codvm);

            //
            // setup to receive changes to standard session data
            //
            _ssd = Shared.Instance().SessionData;
            // Subscribing runs on a pool thread and is not awaited, so the constructor carries on
            // before the session data lock is taken and the handlers are attached.
            LinkSessionDataAsync();


            //
            // link to config
            //
            Shared.Instance().PropertyChanged += Shared_PropertyChanged;

            //
            // link to slider
            //
            _windowSlider = windowSlider;
            _windowSlider.PropertyChanged += _windowSlider_PropertyChanged;

            // Left arrow moves the session view back one window and reloads every row at the new
            // position. Both arrow commands are enabled only while stored data is being viewed.
            vm.ArrowLeftPressed = new DelegateCommand(delegate (object o)
            {
                {
                    _asv.MoveLeft(_asv.Window);
                    vm.Devices.ForEach(d =>
                    {
                        d.TraceData.MoreData(_asv.CurrentPosition);
                    });
                }
            }, a =>
            {
                return (_asv.DataModeIsViewing);
            });

            // Right arrow advances CurrentPosition by one window, for example from 40 to 50 with a
            // window of 10, and then each row fetches data from there.
            vm.ArrowRightPressed = new DelegateCommand(delegate (object o)
            {
                {
                    _asv.CurrentPosition = _asv.CurrentPosition + _asv.Window;
                    vm.Devices.ForEach(d =>
                    {
                        d.TraceData.MoreData(_asv.CurrentPosition);
                    });
                }

            }, a =>
            {
                return (_asv.DataModeIsViewing);
            });

            // The demo file opens only after a Yes answer and only if it exists. The command is
            // enabled only while the file exists and the session is idle.
            vm.OpenDemoFile = new DelegateCommand(delegate (object o)
            {
                if (System.Windows.MessageBox.Show("Are you sure you want to open the demo file? ", "Open Demo File", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    OBRAZO.Config.Shared config = OBRAZO.Config.Shared.Instance();
                    if (config.DemoFileExists)
                    {
                        _ = config.ActiveSessionView.LoadFile(OBRAZO.Config.Shared.Instance().DemoFile, false, true, 200, true);
                    }
                }
            }, a =>
            {
                return OBRAZO.Config.Shared.Instance().DemoFileExists && OBRAZO.Config.Shared.Instance().ActiveSessionView.DataModeIsIdle;
            });

            // Slider moves change CurrentPosition on the session view, and a slider refresh
            // reloads every row at the current position.
            windowSlider.MoveForward += WindowSlider_MoveForward;
            windowSlider.MoveBackward += WindowSlider_MoveBackward;
            windowSlider.Refresh += WindowSlider_Refresh;

            // _asv_PropertyChanged handles window, selection, marker, auto-range and data mode
            // changes on the UI thread.
            _asv.PropertyChanged += _asv_PropertyChanged;

            DataContext = vm;

            // One call per distinct device. With channel -1, AddDeviceToOverview adds a row for
            // each visible channel of that device, in TraceTypes order.
            foreach (ulong deviceid in _asv.TraceTypes.Select(x => x.DeviceId).Distinct())
            {
                AddDeviceToOverview(deviceid);
            }

            // Each existing trace type reports Removed, Type and Visible changes to
            // Item_PropertyChanged. Trace types added later are subscribed in
            // TraceTypes_CollectionChanged.
            foreach (TraceType traceType in _asv.TraceTypes)
            {
                traceType.PropertyChanged += Item_PropertyChanged;
            }
            InitializeComponent();

            // The rows built above appear once the items control is bound to _items.
            overviewItems.ItemsSource = _items;


            // Renders every row four times a second on the dispatcher, through OnTimer.
            _timer = new DispatcherTimer();
            _timer.Tick += OnTimer;
            _timer.Interval = new TimeSpan(0, 0, 0, 0, 250);
            _timer.Start();

            // A closed pane stops rendering and lets go of the theme handlers, so the app no longer
            // holds it; shown again, it takes both up once more.
            Unloaded += (s, e) =>
            {
                _timer.Stop();
                app.BeforeThemeChange -= app_BeforeThemeChange;
                app.AfterThemeChange -= app_AfterThemeChange;
            };
            Loaded += (s, e) =>
            {
                // IsEnabled is false only after Unloaded has stopped the timer, so the first
                // Loaded does not attach the theme handlers a second time.
                if (!_timer.IsEnabled)
                {
                    app.BeforeThemeChange += app_BeforeThemeChange;
                    app.AfterThemeChange += app_AfterThemeChange;
                    _timer.Start();
                }
            };

            // In Stop mode the rows are filled from position 0, so recorded data shows at once.
            if (Shared.Instance().ActiveSessionView.DataMode == PELRETO.Flatbuffers.DataMode.Stop)
            {
                vm.Devices.ForEach(d => d.TraceData.MoreData(0));
            }

            foreach (CompleteOverview.CompleteOverviewTracePaneDeviceViewModel dev in vm.Devices)
            {
                // Asks each plot to redraw; rows without a plot are skipped.
                dev.Plot?.RefreshRequest();
            }
        }

        #region Theme handling
        private void app_AfterThemeChange(object sender, EventArgs e)
        {
            // Runs under the same lock as app_BeforeThemeChange. Each recorded trace is shown
            // again through the application dispatcher, then the list is cleared so a second call
            // restores nothing.
            lock (this)
            {
                if (_themeChangeTraceTypes != null)
                {
                    _themeChangeTraceTypes.ForEach(x =>
                    {
                        Application.Current.Dispatcher.Invoke(() => x.Visible = true);
                    });
                }
                _themeChangeTraceTypes = null;
            }
            overviewItems.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Hides the row panels first, then records which trace types are visible and hides them.
        /// Only those recorded traces are made visible again after the change. When a trace reports
        /// its Visible change, Item_PropertyChanged removes its row here and re-adds it afterwards.
        /// </summary>
        private void app_BeforeThemeChange(object sender, EventArgs e)
        {
            overviewItems.Visibility = Visibility.Hidden;
            lock (this)
            {
                _themeChangeTraceTypes = _asv.TraceTypes.Where(x => x.Visible).ToList();
                _themeChangeTraceTypes.ForEach(x =>
                {
                    Application.Current.Dispatcher.Invoke(() => x.Visible = false);
                });
            }
        }

        /// <summary>
        /// When Shared swaps its SessionData, the pane takes the new object and subscribes to its
        /// events.
        /// </summary>
        private void Shared_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SessionData")
            {
                _ssd = Shared.Instance().SessionData;
                LinkSessionData();
            }
        }
        #endregion

        #region Event set up for the plot

        /// <summary>
        /// Remembers which marker line is being dragged, so that mouse up can find its PlotMarkers
        /// entry.
        /// </summary>
        private void Marker_Dragged(object sender, EventArgs e)
        {
            if (_draggingMarker != sender)
                _draggingMarker = sender;
        }

        /// <summary>
        /// Ends a drag in one of three ways. A dragged marker gets its new time from the mouse X;
        /// an existing selection span is saved back to the session; or a newly drawn span is added
        /// to the row and turned into a session selection. All drag state is cleared at the end,
        /// whichever branch ran.
        /// </summary>
        private void Plot_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ScottPlot.WpfPlot wp = sender as ScottPlot.WpfPlot;
            (double X, double Y) _scaleCoord = wp.GetMouseCoordinates();
            if (_draggingMarker != null)
            {
                // Finds the row that owns this plot, then the PlotMarkers entry whose line is the
                // dragged one.
                CompleteOverview.PlotMarkers m = (DataContext as CompleteOverview.CompleteOverviewTracePaneViewModel).Devices
                    .Where(x => x.Plot == wp).FirstOrDefault()
                    .ListOfMarkers.Where(x => x.line == _draggingMarker).FirstOrDefault();
                _asv.UpdateMarker(m.sessionMarker, _scaleCoord.X);
                _draggingMarker = null;
                m_createNewSelectionOnMove = false;
                m_movingSelection = null;
            }
            else if (m_movingSelection != null)
            {
                // time to figure out which selection listitem we're changing and the dimensions

                double start = m_movingSelection.span.X1;
                double end = m_movingSelection.span.X2;
                // A span can be dragged so that X1 lies right of X2; the swap keeps start below
                // end. For example, X1 8 and X2 3 give start 3 and end 8.
                if (start > end)
                {
                    double t = end;
                    end = start;
                    start = t;
                }

                // A newly drawn span has no selection yet, so only stored selections receive the
                // new bounds here.
                if (m_movingSelection.selection != null)
                {
                    m_movingSelection.selection.Start = start;
                    m_movingSelection.selection.End = end;
                }

                if (m_createNewSelectionOnMove == false)
                {
                    // Existing selection: the bounds written above are saved for its device.
                    _asv.UpdateSelectionsForDevice(m_movingSelection.selection);
                    m_movingSelection = null;
                    m_createNewSelectionOnMove = false;
                }
                else
                {
                    CompleteOverview.CompleteOverviewTracePaneDeviceViewModel _selectedDevice = (DataContext as CompleteOverview.CompleteOverviewTracePaneViewModel).Devices
                        .Where(x => x.Plot == wp).FirstOrDefault();
                    // The span joins the row's list before its selection exists, so the span's
                    // Dragged handler can find it from now on.
                    _selectedDevice.ListOfHorizontalSpans.Add(m_movingSelection);
                    // Creates the session selection for this device and channel and attaches it to
                    // the span, so later drags update it.
                    m_movingSelection.selection = _asv.CreateSelection(_selectedDevice.TraceData.Device.DeviceId, (uint)_selectedDevice.Channel, start, end);
                    m_createNewSelectionOnMove = false;
                    m_movingSelection = null;
                }
            }

            // Reset again after every branch, including when neither a marker nor a span was
            // active.
            m_createNewSelectionOnMove = false;
            m_movingSelection = null;
            _draggingMarker = null;
        }

        /// <summary>
        /// Starts a possible drag, but only when the session has data and no marker is being
        /// dragged. A cursor other than Arrow is treated as being over an existing span. In that
        /// case the first span whose range holds the press X becomes m_movingSelection; otherwise a
        /// new selection may be drawn.
        /// </summary>
        private void Plot_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_movingSelection = null;
            m_createNewSelectionOnMove = false;

            if (_asv.DataModeHasData && _draggingMarker == null)
            {
                ScottPlot.WpfPlot wp = sender as ScottPlot.WpfPlot;
                m_pos = wp.GetMouseCoordinates();

                bool existingSelection = (wp.Cursor != null && wp.Cursor != Cursors.Arrow);
                m_createNewSelectionOnMove = !existingSelection;

                if (existingSelection)
                {
                    var q = (DataContext as CompleteOverview.CompleteOverviewTracePaneViewModel).Devices
                        .Where(x => x.Plot == wp).FirstOrDefault().ListOfHorizontalSpans.Where(x => IsUnderMouse(m_pos.X, x.span.X1, x.span.X2));
                    if (q.Any())
                    {
                        m_movingSelection = q.First();
                    }
                }
            }
        }

        private void Plot_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the plot cancels any drag in progress.
            _draggingMarker = null;
            if (m_movingSelection != null)
            {
                // Only a new span that was never saved is taken off; a saved selection keeps its
                // span.
                if (m_movingSelection.selection == null)
                    (sender as ScottPlot.WpfPlot).Plot.Remove(m_movingSelection.span);
                m_movingSelection = null;
            }
            m_createNewSelectionOnMove = false;
        }

        /// <summary>
        /// While the left button is held after a press on plain plot area, draws a new span once
        /// the pointer has moved far enough. On later moves it stretches that span between the
        /// press point and the pointer.
        /// </summary>
        private void Plot_MouseMove(object sender, MouseEventArgs e)
        {
            if (_draggingMarker == null)
            {
                ScottPlot.WpfPlot wp = sender as ScottPlot.WpfPlot;
                (double X, double Y) _scaleCoordEnd = wp.GetMouseCoordinates();
                if (m_createNewSelectionOnMove && e.LeftButton == MouseButtonState.Pressed)
                {
                    if (m_movingSelection == null)
                    {
                        CompleteOverview.CompleteOverviewTracePaneViewModel vm = DataContext as CompleteOverview.CompleteOverviewTracePaneViewModel;
                        CompleteOverview.CompleteOverviewTracePaneDeviceViewModel _selectedDevice = vm.Devices.Where(x => x.Plot == wp).FirstOrDefault();

                        // Figure out if the mouse has move far enough to create a selection (at least 1/20th of the plot)
                        // if so add the span
                        double length = Math.Abs(_scaleCoordEnd.X - m_pos.X);
                        // For a visible range of 0 to 60 the threshold is 3, so a span appears
                        // once the pointer is 3 or more units from the press X.
                        double difference = (_selectedDevice.XEnd - _selectedDevice.XStart) / 20;
                        if (length >= difference)
                        {
                            // Min and Max order the bounds whichever way the pointer moved.
                            ScottPlot.Plottable.HSpan hs = wp.Plot.AddHorizontalSpan(Math.Min(m_pos.X, _scaleCoordEnd.X), Math.Max(m_pos.X, _scaleCoordEnd.X));
                            hs.DragEnabled = true;
                            hs.DragFixedSize = false;
                            // A later drag of this span looks it up in the row's list. Until mouse
                            // up adds it there, sel is null and nothing is written.
                            hs.Dragged += (ssender, ee) =>
                            {
                                m_createNewSelectionOnMove = false;
                                m_movingSelection = null;
                                var span = ssender as ScottPlot.Plottable.HSpan;
                                CompleteOverview.PlotSelections sel = _selectedDevice.ListOfHorizontalSpans.Where(a => a.span == span).FirstOrDefault();

                                if (sel != null)
                                {
                                    m_movingSelection = sel;
                                    sel.selection.Start = span.X1;
                                    sel.selection.End = span.X2;
                                }
                            };

                            // The span is tracked here but is not yet in ListOfHorizontalSpans and
                            // has no selection; mouse up adds both.
                            m_movingSelection = new CompleteOverview.PlotSelections() { span = hs };
                            m_movingSelection.span.DragEnabled = true;
                            m_movingSelection.span.DragFixedSize = false;
                        }
                    }
                    else
                    {
                        // Later moves reshape the span from the fixed press X to the current X.
                        m_movingSelection.span.X1 = Math.Min(m_pos.X, _scaleCoordEnd.X);
                        m_movingSelection.span.X2 = Math.Max(m_pos.X, _scaleCoordEnd.X);
                    }
                }
            }
        }

        /// <summary>
        /// Alt with the wheel resizes the time window around the pointer. Without Alt, the wheel
        /// either moves the window in time or changes the row's Y range, depending on Shift, Ctrl
        /// and where the pointer is.
        /// </summary>
        private void Plot_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            CompleteOverview.CompleteOverviewTracePaneViewModel vm = DataContext as CompleteOverview.CompleteOverviewTracePaneViewModel;
            bool shiftKey = (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift));
            bool ctrlKey = (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl));
            bool altKey = (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt));
            // Alt takes priority and cancels Shift and Ctrl.
            if (altKey)
            {
                shiftKey = false;
                ctrlKey = false;
            }
            ScottPlot.WpfPlot wp = sender as ScottPlot.WpfPlot;

            (double X, double Y) _scaleCoord = wp.GetMouseCoordinates();
            CompleteOverview.CompleteOverviewTracePaneDeviceViewModel _cdvm = vm.Devices.Where(x => x.Plot == sender).FirstOrDefault();


            if (altKey)
            {
                if (_asv.DataModeIsViewing)
                {
                    double xmin = _cdvm.XStart;
                    double xmax = _cdvm.XEnd;
                    double newx = _scaleCoord.X;
                    bool zoomIn = (e.Delta > 0);
                    if (newx >= xmin && newx <= xmax)
                    {
                        // Each step is 20 percent of the distance from the pointer to that edge,
                        // at least 1. With a range of 0 to 100 and the pointer at 40,
                        // stepMinusSize is 8 and stepPlusSize is 12.
                        double stepMinusSize = Math.Max(1.0, (newx - xmin) / 100.0 * 20);
                        double stepPlusSize = Math.Max(1.0, (xmax - newx) / 100.0 * 20);
                        if (zoomIn)
                        {
                            // make smaller
                            double newSlideBigger = _asv.WindowAsDouble - (stepMinusSize + stepPlusSize);
                            // With those steps, a window of 30 becomes 10; any result under 1 is
                            // raised to 1.
                            if (newSlideBigger < 1.0)
                            {
                                newSlideBigger = 1.0;
                            }
                            _asv.UpdateWindow(newSlideBigger);
                            // The start moves right by stepMinusSize, so the left edge closes in
                            // on the pointer, but it stays at least 1 below ElapsedTimeSeconds.
                            double newPosMinus = Math.Min(_asv.ElapsedTimeSeconds - 1.0, (_asv.CurrentPosition + stepMinusSize));
                            _asv.CurrentPosition = newPosMinus;
                        }
                        else
                        {
                            // make larger
                            _asv.UpdateWindow(Math.Max(1.0, _asv.WindowAsDouble + (uint)(stepMinusSize + stepPlusSize)));
                            // Zooming out grows the window by the truncated sum of both steps and
                            // moves the start left by stepMinusSize, never below 0.
                            double newPosPlus = Math.Max(0.0, (_asv.CurrentPosition - stepMinusSize));
                            _asv.CurrentPosition = newPosPlus;
                        }
                    }
                }
                // The Alt wheel is consumed even when not viewing or when the pointer is outside
                // the X range.
                e.Handled = true;
                return;
            }

            // With the pointer left of the data area, over the Y axis, Ctrl mode is forced, so
            // only the top of the Y range moves.
            if (_scaleCoord.X < _cdvm.XStart)
            {
                // we're on the left side of the plot
                // ignore the shift key and do the column move
                shiftKey = false;
                ctrlKey = true;
            }

            // Below the data area, with the Y axis shown, Shift is set. This scrolls in time only
            // when Ctrl is not also set.
            if (_scaleCoord.Y < _cdvm.YStart && wp.Plot.YAxis.IsVisible)
            {
                shiftKey = true;
            }

            if (shiftKey && !ctrlKey)
            {
                // The time step is a tenth of the visible X range, rounded up, with a minimum of
                // 1; a range of 25 gives 3. The sign of Delta chooses the direction of the slider
                // move.
                double step = Math.Ceiling(Math.Max(1, Math.Abs(((_cdvm.XEnd - _cdvm.XStart) / 10.0))));
                if (e.Delta > 0)
                {
                    _windowSlider.InvokeMove(false, CustomEventArgs.CurrentTimeSliderPositionEventArgs.StepSize.Custom, step);
                }
                else
                {
                    _windowSlider.InvokeMove(true, CustomEventArgs.CurrentTimeSliderPositionEventArgs.StepSize.Custom, step);
                }
                e.Handled = true;
            }
            else
            {
                // Manual Y scaling turns off auto range for this row and for all devices.
                if (_cdvm.AutoRange == true)
                {
                    _cdvm.AutoRange = false;
                    _asv.IsAutoRangeForAllDevicesEnabled = false;
                }
                // The step is a tenth of the Y range; for -10 to 10 it is 2. Without Ctrl both
                // bounds shift, so wheel down turns the range into -12 to 8. With Ctrl only YEnd
                // moves, so the range grows or shrinks.
                double step = Math.Abs(_cdvm.YStart - _cdvm.YEnd) / 10.0;
                if (e.Delta < 0)
                {
                    if (!ctrlKey)
                    {
                        _cdvm.YStart = _cdvm.YStart - step;
                    }
                    // With Ctrl, YEnd is lowered only while it stays above YStart, so the range
                    // cannot invert.
                    if (ctrlKey == false || _cdvm.YEnd - step > _cdvm.YStart)
                    {
                        _cdvm.YEnd = _cdvm.YEnd - step;
                    }
                }
                else
                {
                    if (!ctrlKey)
                    {
                        _cdvm.YStart = _cdvm.YStart + step;
                    }
                    _cdvm.YEnd = _cdvm.YEnd + step;
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Inclusive at both ends; a span whose X1 is above X2 matches no point.
        /// </summary>
        private bool IsUnderMouse(double x, double mx, double mx2)
        {
            return x >= mx && x <= mx2;
        }

        #endregion

        #region Setup
        /// <summary>
        /// Formats X tick values as durations through Stuff.DurationToStringWithoutUnit. Negative
        /// values, and values too large for TimeSpan.FromSeconds, give an empty label.
        /// </summary>
        private string TickFormat(double x)
        {
            try
            {

                if (x < 0)
                    return "";
                else
                    return Stuff.DurationToStringWithoutUnit(TimeSpan.FromSeconds(x));
            }
            catch (OverflowException e)
            {
                Debug.Print("OverflowException caught");
                return "";
            }
        }
        #endregion

        #region Handle session callbacks


        /// <summary>
        /// Subscribes under a SessionDataLock on _ssd, so collection and property events of the
        /// current session data reach this pane.
        /// </summary>
        private void LinkSessionData()
        {
            using (var l = new SessionDataLock(_ssd))
            {
                l.D.TraceTypes.CollectionChanged += TraceTypes_CollectionChanged;
                l.D.PropertyChanged += sessionData_PropertyChanged;
            }
        }
        /// <summary>
        /// Detaches the same two handlers under the same lock.
        /// </summary>
        private void UnlinkSessionData()
        {
            using (var l = new SessionDataLock(_ssd))
            {
                l.D.TraceTypes.CollectionChanged -= TraceTypes_CollectionChanged;
                l.D.PropertyChanged -= sessionData_PropertyChanged;
            }
        }

        /// <summary>
        /// Destroyed session data is unsubscribed, so it no longer calls into the pane.
        /// </summary>
        private void sessionData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Destroyed")
            {
                UnlinkSessionData();
            }
        }

        /// <summary>
        /// Runs LinkSessionData on a pool thread. TraceTypes_CollectionChanged posts its work to
        /// the dispatcher, so it does not depend on which thread raises the event.
        /// </summary>
        private async void LinkSessionDataAsync()
        {
            await Task.Run(() =>
            {
                LinkSessionData();
            });
        }

        /// <summary>
        /// Keeps rows in step with each trace type. Removed deletes the row and its force-range
        /// entry; Type rebuilds the row in the same slot; Visible removes a hidden row or inserts a
        /// shown one at its place among visible traces. The same index is removed from _items,
        /// _items_deviceid and Devices, so they stay aligned.
        /// </summary>
        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Removed")
            {
                CompleteOverview.CompleteOverviewTracePaneViewModel vm = DataContext as CompleteOverview.CompleteOverviewTracePaneViewModel;
                TraceType traceType = sender as TraceType;
                ulong deviceid = traceType.DeviceId;
                int channel = traceType.Channel;
                int idx = _items_deviceid.IndexOf((deviceid, channel));
                if (idx != -1)
                {
                    _items.RemoveAt(idx);
                    _items_deviceid.RemoveAt(idx);
                    // The row's view model is disposed before it leaves Devices.
                    vm.Devices[idx]?.Dispose();
                    vm.Devices.RemoveAt(idx);
                }
                // ToArray copies the matches first, because removing from the list while
                // enumerating its Where query would throw.
                foreach (ForceRangeForChannelViewModel m in _forceRangeForchannelViewModelList.Where(x => x.DeviceId == deviceid && x.Channel == channel).ToArray())
                {
                    _forceRangeForchannelViewModelList.Remove(m);
                }
            }

            if (e.PropertyName == "Type")
            {
                CompleteOverview.CompleteOverviewTracePaneViewModel vm = DataContext as CompleteOverview.CompleteOverviewTracePaneViewModel;
                TraceType traceType = sender as TraceType;
                ulong deviceid = traceType.DeviceId;
                int channel = traceType.Channel;
                int idx = _items_deviceid.IndexOf((deviceid, channel));
                if (idx != -1)
                {
                    _items.RemoveAt(idx);
                    _items_deviceid.RemoveAt(idx);
                    vm.Devices[idx]?.Dispose();
                    vm.Devices.RemoveAt(idx);
                    foreach (ForceRangeForChannelViewModel m in _forceRangeForchannelViewModelList.Where(x => x.DeviceId == deviceid && x.Channel == channel).ToArray())
                    {
                        _forceRangeForchannelViewModelList.Remove(m);
                    }
                    // Rebuilt at the old index so the row keeps its place; a running session then
                    // has its time reset.
                    AddDeviceToOverview(deviceid, channel, idx);
                    if (_asv.DataModeIsRunning)
                    {
                        _asv.ResetTime(_asv.DataMode);
                    }
                }
            }

            if (e.PropertyName == "Visible")
            {
                CompleteOverview.CompleteOverviewTracePaneViewModel vm = DataContext as CompleteOverview.CompleteOverviewTracePaneViewModel;
                TraceType tt = sender as TraceType;
                ulong deviceid = tt.DeviceId;
                int channel = tt.Channel;
                if (!tt.Visible)
                {
                    // Force-range entries are removed first, so a later rebuild of this channel
                    // gets a fresh one.
                    foreach (ForceRangeForChannelViewModel m in _forceRangeForchannelViewModelList.Where(x => x.DeviceId == deviceid && x.Channel == channel).ToArray())
                    {
                        _forceRangeForchannelViewModelList.Remove(m);
                    }
                    int idx = _items_deviceid.IndexOf((deviceid, channel));
                    if (idx != -1)
                    {
                        _items.RemoveAt(idx);
                        _items_deviceid.RemoveAt(idx);
                        vm.Devices[idx]?.Dispose();
                        vm.Devices.RemoveAt(idx);
                        vm.Render();
                    }
                }
                else
                {
                    // The insert position is the trace's index among visible trace types, counting
                    // itself. With A visible, B hidden and C being shown, the list is A, C and idx
                    // is 1.
                    int idx = _asv.TraceTypes
                        .Where(x => x.Visible || x == tt)
                        .Select(x => (x.DeviceId, x.Channel))
                        .ToList()
                        .FindIndex(x => x.Item1 == deviceid && x.Item2 == channel);
                    AddDeviceToOverview(deviceid, channel, idx);
                }

                // After any visibility change every row gets the same X axis and grid style with
                // tick labels off. Then only the last row shows tick labels, so the time scale
                // appears once, at the bottom.
                foreach (CompleteOverview.CompleteOverviewTracePaneDeviceViewModel d in vm.Devices)
                {
                    d.Plot.Plot.XAxis.IsVisible = true;
                    d.Plot.Plot.XAxis2.IsVisible = true;
                    d.Plot.Plot.XAxis.MajorGrid(enable: true);
                    d.Plot.Plot.XAxis.MinorGrid(enable: false);
                    d.Plot.Plot.XAxis.Ticks(false);
                    d.Plot.Plot.YAxis.MajorGrid(lineWidth: 2, lineStyle: LineStyle.Solid);
                }
                if (vm.Devices.Count > 0)
                {
                    vm.Devices.Last().Plot.Plot.XAxis.IsVisible = true;
                    vm.Devices.Last().Plot.Plot.XAxis.Ticks(true);
                }
                // A slider refresh reloads data at the current position before rendering.
                _windowSlider.InvokeRefresh();
                vm.Render();
                if (_asv.DataModeIsRunning)
                {
                    _asv.ResetTime(_asv.DataMode);
                }
            }
        }

        /// <summary>
        /// Handles TraceTypes removals and additions on the UI thread through BeginInvoke, inside a
        /// SoftLock. Removals drop each matching row. Additions append rows for the new channels,
        /// subscribe to their property changes and restyle the X axes so only the last row shows
        /// ticks; then the slider is refreshed and the rows are rendered.
        /// </summary>
        private void TraceTypes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    using (new SoftLock(false))
                    {
                        CompleteOverview.CompleteOverviewTracePaneViewModel vm = DataContext as CompleteOverview.CompleteOverviewTracePaneViewModel;
                        foreach (object item in e.OldItems)
                        {
                            TraceType traceType = item as TraceType;
                            int idx = _items_deviceid.IndexOf((traceType.DeviceId, traceType.Channel));
                            if (idx != -1)
                            {
                                _items.RemoveAt(idx);
                                _items_deviceid.RemoveAt(idx);
                                vm.Devices[idx]?.Dispose();
                                vm.Devices.RemoveAt(idx);
                            }
                        }
                        _windowSlider.InvokeRefresh();
                        vm.Render();
                    }
                }));
                // Remove is handled on its own. Every other action reaches the Add check, and
                // actions other than Remove and Add are ignored.
                return;
            }

            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    using (new SoftLock(false))
                    {
                        CompleteOverview.CompleteOverviewTracePaneViewModel vm = DataContext as CompleteOverview.CompleteOverviewTracePaneViewModel;
                        foreach (object item in e.NewItems)
                        {
                            TraceType traceType = item as TraceType;
                            // The channel argument limits AddDeviceToOverview to this trace, which
                            // is still added only if it is visible.
                            AddDeviceToOverview(traceType.DeviceId, traceType.Channel);
                            traceType.PropertyChanged += Item_PropertyChanged;
                        }
                        foreach (CompleteOverview.CompleteOverviewTracePaneDeviceViewModel d in vm.Devices)
                        {
                            d.Plot.Plot.XAxis.IsVisible = true;
                            d.Plot.Plot.XAxis2.IsVisible = true;
                            d.Plot.Plot.XAxis.MajorGrid(enable: true);
                            d.Plot.Plot.XAxis.MinorGrid(enable: false);
                            d.Plot.Plot.XAxis.Ticks(false);
                            d.Plot.Plot.YAxis.MajorGrid(lineWidth: 2, lineStyle: LineStyle.Solid);
                        }
                        if (vm.Devices.Count > 0)
                        {
                            vm.Devices.Last().Plot.Plot.XAxis.IsVisible = true;
                            vm.Devices.Last().Plot.Plot.XAxis.Ticks(true);
                        }
                        _windowSlider.InvokeRefresh();
                        vm.Render();
                    }
                }));
            }
        }
        #endregion

        /// <summary>
        /// The finalizer detaches the pane from the slider, the session view, the trace collection,
        /// each trace type and each mini window model.
        /// </summary>
        ~CompleteOverviewTracePane()
        {
            _windowSlider.PropertyChanged -= _windowSlider_PropertyChanged;

            _asv.PropertyChanged -= _asv_PropertyChanged;


            _asv.TraceTypes.CollectionChanged -= TraceTypes_CollectionChanged;

            foreach (TraceType traceType in _asv.TraceTypes)
            {
                traceType.PropertyChanged -= Item_PropertyChanged;
            }
            foreach (MiniTraceWindowViewModel m in _miniWindows)
            {
                m.PropertyChanged -= Model_PropertyChanged;
            }
        }

        /// <summary>
        /// Window that owns the pane. It is the owner of the delete confirmation and opens mini
        /// windows, so it must be set before those menu items are used.
        /// </summary>
        public MainWindow MainWindowParent { get; set; }

        /// <summary>
        /// Called on a Window change. Each signal plot takes the current plot sample rate, and each
        /// row reloads at the current position.
        /// </summary>
        private void RefreshTraces()
        {
            CompleteOverview.CompleteOverviewTracePaneViewModel vm = DataContext as CompleteOverview.CompleteOverviewTracePaneViewModel;
            vm.Devices.ForEach(d =>
            {
                d.SignalPlot.SampleRate = d.TraceData.PlotSampleRate;
                d.TraceData.MoreData(_asv.CurrentPosition);
            });
        }


        /// <summary>
        /// Builds and opens a context menu for the clicked row. When the session has data, the menu
        /// offers selection actions if the click lands inside a selection of this device and
        /// channel; otherwise it offers marker and add-all entries. Every known row also gets a
        /// mini window entry and the filter toggle from HandleTraceRightClick.
        /// </summary>
        private void Plot_RightClicked(object sender, RoutedEventArgs e)
        {
            ScottPlot.WpfPlot wp = sender as ScottPlot.WpfPlot;
            var mousePos = wp.GetMouseCoordinates();
            CompleteOverview.CompleteOverviewTracePaneViewModel vm = DataContext as CompleteOverview.CompleteOverviewTracePaneViewModel;
            CompleteOverview.CompleteOverviewTracePaneDeviceViewModel current = vm.Devices
                                                                                .Where(x => x.Plot == wp).FirstOrDefault();
            ContextMenu cm = new ContextMenu();
            if (_asv.DataModeHasData)
            {
                // Adds every selection of this device and channel to the data sheet, under a wait
                // cursor.
                Telerik.Windows.Controls.DelegateCommand dcAddSel = new DelegateCommand(delegate (object o)
                {
                    using (var l = new WaitCursor(true))
                    {
                        OBRAZO.Session.SessionSelections[] allSelections = _asv.GetSelectionsForDevice(current.TraceData.Device.DeviceId, (uint)current.Channel);
                        foreach (var sel in allSelections)
                        {
                            _asv.AddSelectionToDataSheet(sel);

                        }
                    }
                });
                // Opens the AddMarker dialog at the mouse X read when the command runs, offering
                // the distinct devices of all rows.
                Telerik.Windows.Controls.DelegateCommand dcAddMarker = new DelegateCommand(delegate (object o)
                {
                    CompleteOverview.CompleteOverviewTracePaneViewModel _vm2 = DataContext as CompleteOverview.CompleteOverviewTracePaneViewModel;
                    if (_vm2 != null)
                    {
                        (double X, double Y) _scaleCoord = wp.GetMouseCoordinates();
                        CompleteOverview.CompleteOverviewTracePaneDeviceViewModel _cdvm = _vm2.Devices.Where(x => x.Plot == wp).FirstOrDefault();
                        var dlg = new AddMarker(_vm2.Devices.Select(x => x.TraceData.Device).Distinct().ToArray(), _cdvm.TraceData.Device, (uint)_cdvm.Channel, _scaleCoord.X);
                        dlg.ShowDialog();
                    }
                });
                // When selections is null the menu gets no session entries and no separator.
                var selections = _asv.GetSelectionsForDevice(current.TraceData.Device.DeviceId, (uint)current.Channel);
                if (selections != null)
                {
                    // s holds every selection that contains the click X, ends included. Remove,
                    // export and copy act on all of them, while Add to Data sheet adds only the
                    // first.
                    var s = selections.Where(x => x.Start <= mousePos.X && x.End >= mousePos.X).ToList();
                    if (s.Count > 0)
                    {
                        cm.Items.Add(new MenuItem() { Header = "Add to Data sheet", Command = new DelegateCommand(delegate (object o)
                            {
                                var lt = selections.Where(x => x.Start <= mousePos.X && x.End >= mousePos.X).ToList();
                                if (lt.Any())
                                {
                                    _asv.AddSelectionToDataSheet(lt.First());
                                }
                            }) });
                        cm.Items.Add(new Separator());
                        cm.Items.Add(new MenuItem()
                        {
                            Header = "Remove selection", Command = new DelegateCommand(delegate (object o)
                            {
                                // Deletion happens only when the Telerik confirm dialog closes
                                // with Yes; No is the default button.
                                RadWindow.Confirm(new DialogParameters()
                                {
                                    Content = "Are you sure you want to delete selection ?",
                                    DialogStartupLocation = WindowStartupLocation.CenterOwner,
                                    DefaultFocusedButton = ResponseButton.Cancel,
                                    OkButtonContent = "Yes",
                                    CancelButtonContent = "No",
                                    Owner = MainWindowParent,
                                    Closed = new EventHandler<WindowClosedEventArgs>((object a, WindowClosedEventArgs b) =>
                                    {
                                        if (b.DialogResult == true)
                                        {
                                            _asv.DeleteSections(s.ToArray());
                                        }
                                    })
                                });
                            })
                        });
                        cm.Items.Add(new MenuItem()
                        {
                            Header = "Add all selections to data sheet",
                            Command = dcAddSel
                        });
                        cm.Items.Add(new Separator());
                        cm.Items.Add(new MenuItem()
                        {
                            Header = "Add Marker",
                            Command = dcAddMarker,
                        });
                        cm.Items.Add(new MenuItem()
                        {
                            Header = "Export selection", Command = new DelegateCommand(delegate (object o)
                            {
                                var sfd = new Microsoft.Win32.SaveFileDialog();
                                sfd.Filter = "CSV (*.csv)|*.csv";
                                sfd.DefaultExt = "csv";
                                sfd.AddExtension = true;
                                sfd.OverwritePrompt = true;
                                sfd.Title = "Export selection to";

                                if (sfd.ShowDialog().GetValueOrDefault() == true)
                                {
                                    // The export runs on a pool thread under a wait cursor and a
                                    // session data lock, writing s to the chosen file as CSV.
                                    Task.Run(() =>
                                      {

                                          using (var l = new WaitCursor(true))
                                          {
                                              using (var l2 = new OBRAZO.Config.SessionDataLock())
                                              {
                                                  var export = new OBRAZO.Export.ExportSelection();
                                                  export.ExportToFile(sfd.FileName, s);
                                              }
                                          }
                                      });
                                }
                            })
                        });
                        cm.Items.Add(new MenuItem()
                        {
                            Header = "Copy selection to clipboard (CSV)", Command = new DelegateCommand(delegate (object o)
                            {
                                Task.Run(() =>
                                {

                                    using (var l = new WaitCursor(true))
                                    {
                                        var export = new OBRAZO.Export.ExportSelection();
                                        export.ExportToClipboard(s);
                                    }
                                });
                            })
                        });
                    }
                    else
                    {
                        cm.Items.Add(new MenuItem()
                        {
                            Header = "Add Marker",
                            Command = dcAddMarker,
                        });
                        cm.Items.Add(new Separator());
                        cm.Items.Add(new MenuItem()
                        {
                            Header = "Add all selections to data sheet",
                            Command = dcAddSel
                        });
                    }
                    cm.Items.Add(new Separator());
                }
            }
            // current is null when the clicked plot belongs to no row; the menu then has no mini
            // window or filter items.
            if (current != null)
            {
                TraceType tt = current.TraceType;
                cm.Items.Add(new MenuItem()
                {
                    Header = "Show mini window", Command = new DelegateCommand(delegate (object o)
                    {
                        // DeviceChannel uses Channel - 1, so channel numbers are one-based against
                        // the device's Channels array.
                        MiniTraceWindowViewModel model = new MiniTraceWindowViewModel() { Header = current.Name + " - " + current.TraceType.ChannelName, Title = current.TraceType.ChannelTypeName,
                            Unit = current.Unit ?? "", DeviceChannel = current.TraceData.Device.DeviceInfo.Channels[current.TraceData.Channel - 1] };
                        model.PropertyChanged += Model_PropertyChanged;
                        MainWindowParent.CreateMiniWindow(model, current.TraceData.Device, current.TraceData.Channel);
                        // The mini window is tied to this channel's force-range entry when one
                        // exists, and it stays in _miniWindows until its pane closes.
                        ForceRangeForChannelViewModel m = _forceRangeForchannelViewModelList.Where(x => x.DeviceId == current.TraceData.Device.DeviceId && x.Channel == current.Channel).FirstOrDefault();
                        if (m != null)
                            m.MiniWindows.Add(model);
                        _miniWindows.Add(model);
                    })
                });
                HandleTraceRightClick(tt, cm);
            }
            cm.IsOpen = true;
        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "PaneWasClosed")
            {
                // A closed mini window leaves _miniWindows.
                _miniWindows.Remove(sender as MiniTraceWindowViewModel);
            }
        }


        #region Events

        private void OnTimer(object s, EventArgs e)
        {
            // Renders every row inside a SoftLock. DispatcherTimer ticks on the dispatcher thread,
            // so Invoke runs the work at once there.
            Dispatcher.Invoke(() =>
            {
                using (var l = new SoftLock(true))
                {
                    CompleteOverview.CompleteOverviewTracePaneViewModel vm = DataContext as CompleteOverview.CompleteOverviewTracePaneViewModel;
                    vm.Render();
                }
            });
        }

        private void Plot_AxesChanged(object sender, RoutedEventArgs e)
        {
            ScottPlot.WpfPlot wp = sender as ScottPlot.WpfPlot;
            CompleteOverview.CompleteOverviewTracePaneViewModel vm = DataContext as CompleteOverview.CompleteOverviewTracePaneViewModel;
            wp.Plot.GetAxisLimits();

            foreach (CompleteOverview.CompleteOverviewTracePaneDeviceViewModel d in vm.Devices)
            {
                if (d.Plot != wp)
                {
                    d.Plot.Configuration.AxesChangedEventEnabled = false;
                    d.Plot.Configuration.AxesChangedEventEnabled = true;
                }
            }
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
        }
        #endregion


        /// <summary>
        /// Creates rows for one device: every visible trace type of deviceid when channel is -1,
        /// otherwise only that channel. Each row gets a TraceData, a view model whose Y range comes
        /// from the channel's selected range, a plot with locked axes and custom mouse handling,
        /// and a side panel. Rows are appended, or inserted at idx, into Devices, _items and
        /// _items_deviceid together. Dividers, markers and selections are then redone for all rows.
        /// A device id of 0 adds nothing.
        /// </summary>
        private void AddDeviceToOverview(ulong deviceid, int channel = -1, int idx = -1)
        {
            CompleteOverview.CompleteOverviewTracePaneViewModel vm = DataContext as CompleteOverview.CompleteOverviewTracePaneViewModel;
            if (deviceid > 0)
            {
                try
                {
                    using (var l = new SessionDataLock())
                    {
                        int total = _items.Count;
                        // An unknown deviceid makes this lookup throw KeyNotFoundException, which
                        // is caught below before any row is added.
                        OBRAZO.CommUpdate.IDevice ud = l.D.Devices[deviceid];

                        // color starts at the row count and rises by one per row added. It picks
                        // the trace color and, when appending, the index of the new row; with 2
                        // rows already present, the first new row is Devices[2] in color 2.
                        int color = vm.Devices.Count;
                        // The divider brush is a translucent accent color. It is frozen because
                        // every divider border of these rows shares it.
                        SolidColorBrush brush = new SolidColorBrush(Telerik.Windows.Controls.Windows11Palette.Palette.AccentColor)
                        {
                            Opacity = .3
                        };
                        brush.Freeze();
                        foreach (OBRAZO.Session.TraceType tt in _asv.TraceTypes.Where(x => x.Visible && x.DeviceId == deviceid).ToArray())
                        {
                            if (channel == -1 || channel == tt.Channel)
                            {
                                OBRAZO.CommUpdate.Latest.TraceData td = new OBRAZO.CommUpdate.Latest.TraceData(tt);
                                PELRETO.Flatbuffers.DeviceChannelT deviceChannel = tt.Device.DeviceInfo.Channels[tt.Channel - 1];
                                // The Y range starts from the channel's selected entry: Range 1
                                // takes the Min and Max of AvailableRanges[1].
                                CompleteOverview.CompleteOverviewTracePaneDeviceViewModel vm2 = new CompleteOverview.CompleteOverviewTracePaneDeviceViewModel(td)
                                {
                                    YStart = deviceChannel.AvailableRanges[deviceChannel.Range].Min,
                                    YEnd = deviceChannel.AvailableRanges[deviceChannel.Range].Max,
                                    PlotXAxis = vm.PlotXAxis
                                };

                                // On any property change of this row, checked rows that have a
                                // plot are restyled so that only the last one shows X tick labels.
                                // An InvalidOperationException raised during this is swallowed.
                                vm2.PropertyChanged += (s, e) =>
                                {
                                    try
                                    {
                                        CompleteOverview.CompleteOverviewTracePaneDeviceViewModel[] all = vm.Devices
                                            .Where(a => a.IsChecked && a.Plot != null)
                                            .ToArray();
                                        if (all.Any())
                                        {
                                            foreach (CompleteOverview.CompleteOverviewTracePaneDeviceViewModel d in all)
                                            {
                                                d.Plot.Plot.XAxis.IsVisible = true;
                                                d.Plot.Plot.XAxis2.IsVisible = true;
                                                d.Plot.Plot.XAxis.MajorGrid(enable: true);
                                                d.Plot.Plot.XAxis.MinorGrid(enable: false);
                                                d.Plot.Plot.XAxis.Ticks(false);
                                                d.Plot.Plot.YAxis.MajorGrid(lineWidth: 2, lineStyle: LineStyle.Solid);
                                            }
                                            all.Last().Plot.Plot.XAxis.IsVisible = true;
                                            all.Last().Plot.Plot.XAxis.Ticks(true);

                                        }
                                    }
                                    catch (InvalidOperationException)
                                    {
                                    }
                                };
                                if (idx == -1)
                                    vm.Devices.Add(vm2);
                                else
                                    vm.Devices.Insert(idx, vm2);
                                OBRAZO.Config.TraceColors tcs = new OBRAZO.Config.TraceColors((Application.Current as App).Theme);


                                // With idx -1 the new row is at index color, which equals its
                                // append position; otherwise it is at idx.
                                CompleteOverview.CompleteOverviewTracePaneDeviceViewModel rowViewModel = vm.Devices[(idx == -1) ? color : idx];
                                rowViewModel.Plot = new ScottPlot.WpfPlot()
                                {
                                    MinWidth = 200,
                                    MinHeight = 0,
                                    AllowDrop = false,
                                };

                                Color tColor = Color.FromArgb(Telerik.Windows.Controls.Windows11Palette.Palette.ValidationColor.A,
                                                              Telerik.Windows.Controls.Windows11Palette.Palette.ValidationColor.R,
                                                              Telerik.Windows.Controls.Windows11Palette.Palette.ValidationColor.G,
                                                              Telerik.Windows.Controls.Windows11Palette.Palette.ValidationColor.B);
                                // This prompt shows on each plot only while the session is Idle;
                                // _asv_PropertyChanged updates it when DataMode changes.
                                rowViewModel.PressStartBeforeDataCollectionAnnotation = rowViewModel.Plot.Plot.AddAnnotation("Click \"Start\" to Begin Data Recording", Alignment.MiddleCenter);
                                rowViewModel.PressStartBeforeDataCollectionAnnotation.Font.Size = 24;
                                rowViewModel.PressStartBeforeDataCollectionAnnotation.Font.Name = "Verdana";
                                rowViewModel.PressStartBeforeDataCollectionAnnotation.Font.Color = tColor;
                                rowViewModel.PressStartBeforeDataCollectionAnnotation.Font.Bold = true;
                                rowViewModel.PressStartBeforeDataCollectionAnnotation.Shadow = false;
                                rowViewModel.PressStartBeforeDataCollectionAnnotation.BackgroundColor = System.Drawing.Color.Transparent;
                                rowViewModel.PressStartBeforeDataCollectionAnnotation.BorderWidth = 1;
                                rowViewModel.PressStartBeforeDataCollectionAnnotation.BorderColor = tColor;
                                rowViewModel.PressStartBeforeDataCollectionAnnotation.IsVisible = (_asv.DataMode == PELRETO.Flatbuffers.DataMode.Idle);

                                rowViewModel.Plot.Plot.YAxis.Label(rowViewModel.TraceType.ForceUnitString);
                                rowViewModel.Plot.Plot.XAxis.Line(false);
                                rowViewModel.Plot.Plot.XAxis2.Line(false);
                                rowViewModel.Plot.Plot.YAxis.Line(false);
                                rowViewModel.Plot.Plot.YAxis2.Line(false);

                                Windows11PaletteTheme currenttheme = new Windows11PaletteTheme();
                                rowViewModel.Plot.Plot.Style(currenttheme);
                                rowViewModel.Plot.Plot.Layout(left: 50, right: 0, padding: 0);
                                rowViewModel.SignalPlotColor = tcs.Color(color);
                                // The signal plot draws the TraceData buffer at the plot sample
                                // rate; RefreshTraces updates that rate when the window changes.
                                rowViewModel.SignalPlot = rowViewModel.Plot.Plot.AddSignalConst(rowViewModel.TraceData.PlotValues.TraceBuffer, rowViewModel.TraceData.PlotSampleRate, color: rowViewModel.SignalPlotColor);
                                rowViewModel.Plot.Plot.XAxis.TickLabelFormat(TickFormat);
                                // The built-in zoom, pan, middle-click and right-drag behaviour is
                                // turned off, and the wheel, drag and right-click handlers below
                                // take its place.
                                rowViewModel.Plot.Configuration.ScrollWheelZoom = false;
                                rowViewModel.Plot.Configuration.LockHorizontalAxis = true;
                                rowViewModel.Plot.Configuration.LockVerticalAxis = true;
                                rowViewModel.Plot.Configuration.MiddleClickAutoAxis = false;
                                rowViewModel.Plot.Configuration.DoubleClickBenchmark = false;
                                rowViewModel.Plot.Configuration.RightClickDragZoom = false;
                                rowViewModel.Plot.Configuration.Pan = false;
                                rowViewModel.Plot.Configuration.Zoom = false;
                                rowViewModel.Plot.Configuration.Quality = ScottPlot.Control.QualityMode.LowWhileDragging;
                                // The plot's default right-click menu is replaced by
                                // Plot_RightClicked.
                                rowViewModel.Plot.RightClicked -= rowViewModel.Plot.DefaultRightClickEvent;
                                rowViewModel.Plot.RightClicked += Plot_RightClicked;
                                rowViewModel.Plot.MouseWheel += Plot_MouseWheel;
                                // A fixed 75-pixel Y axis gives every row the same left offset for
                                // its data area.
                                rowViewModel.Plot.Plot.YAxis.SetSizeLimit(min: 75, max: 75);


                                rowViewModel.Plot.MouseLeftButtonDown += Plot_MouseLeftButtonDown;
                                rowViewModel.Plot.MouseLeftButtonUp += Plot_MouseLeftButtonUp;
                                rowViewModel.Plot.MouseMove += Plot_MouseMove;
                                rowViewModel.Plot.MouseLeave += Plot_MouseLeave;
                                // Double-click opens the AddMarker dialog at the clicked X, only
                                // while collecting or viewing and only at X of 0 or more.
                                rowViewModel.Plot.MouseDoubleClick += (object sender, MouseButtonEventArgs e) =>
                                {
                                    ScottPlot.WpfPlot wp = sender as ScottPlot.WpfPlot;
                                    (double X, double Y) _scaleCoord = wp.GetMouseCoordinates();
                                    if (_asv.DataModeIsCollecting || _asv.DataModeIsViewing)
                                    {
                                        if (_scaleCoord.X >= 0)
                                        {
                                            CompleteOverview.CompleteOverviewTracePaneDeviceViewModel _cdvm = vm.Devices.Where(x => x.Plot == wp).FirstOrDefault();
                                            var dlg = new AddMarker(vm.Devices.Select(x => x.TraceData.Device).Distinct().ToArray(), _cdvm.TraceData.Device, (uint)_cdvm.Channel, _scaleCoord.X);
                                            dlg.ShowDialog();

                                        }

                                    }
                                };

                                rowViewModel.Plot.AxesChanged += Plot_AxesChanged;

                                // Row layout: ElementDockPanel holds the divider at the bottom and
                                // dpp above it, and dpp puts the side panel b on the right with
                                // the plot filling the rest.
                                DockPanel ElementDockPanel = new DockPanel()
                                {
                                    LastChildFill = true,
                                };
                                rowViewModel.ElementDockPanel = ElementDockPanel;

                                Border line = new Border()
                                {
                                    MinWidth = 200,
                                    MinHeight = 2,
                                    MaxHeight = 2,
                                    BorderBrush = brush,
                                    BorderThickness = new Thickness(1),
                                    Background = brush,
                                };

                                DockPanel dpp = new DockPanel()
                                {
                                    LastChildFill = true

                                };

                                Border b = new Border()
                                {
                                    MinWidth = 100,
                                    MaxWidth = 100
                                };
                                // A right-click on the side panel looks the trace type up again by
                                // device and channel, so a replaced TraceType is found, and shows
                                // only the filter menu.
                                b.MouseRightButtonUp += (object sender, MouseButtonEventArgs e) =>
                                {
                                    TraceType _mostRecentTraceType = _asv.TraceTypes.Where(x => x.DeviceId == ud.DeviceId && x.Channel == tt.Channel).FirstOrDefault();
                                    HandleTraceRightClick(_mostRecentTraceType);
                                };

                                DockPanel yp = new DockPanel()
                                {
                                    LastChildFill = true,
                                };
                                StackPanel sp2 = new StackPanel() { Orientation = Orientation.Horizontal };
                                // Three image states for the auto-range button; each click calls
                                // Step on it.
                                Viewbox[] vbs = new Viewbox[] { (Application.Current.Resources["obrazoAutoRangeImage"] as System.Windows.Controls.Viewbox)
                                , (Application.Current.Resources["obrazoAutoRangeImageEnabled"] as System.Windows.Controls.Viewbox)
                                , (Application.Current.Resources["obrazoAutoRangeImageDisabled"] as System.Windows.Controls.Viewbox) };
                                CompleteOverview.TraceButtonWithImage btn = new CompleteOverview.TraceButtonWithImage(vbs, rowViewModel);
                                btn.Margin = new Thickness(10, 0, 0, 5);
                                btn.Command = new DelegateCommand(o => btn.Step());
                                sp2.Children.Add(btn);
                                DockPanel.SetDock(sp2, Dock.Bottom);

                                StackPanel sp = new StackPanel() { Orientation = Orientation.Vertical };
                                DockPanel.SetDock(sp, Dock.Top);
                                sp.Children.Add(new TextBlock() { Text = rowViewModel.TraceData.Device.DeviceInfo.DeviceName ?? "", HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(10, 2, 2, 2) });


                                StackPanel sp1 = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(2) };
                                sp1.Children.Add(new TextBlock() { Text = rowViewModel.TraceType.Name ?? "", HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(10, 2, 10, 0) });


                                Binding binder;
                                // Torque values show one decimal and other types two, so 12.3456
                                // shows as 12.3 or 12.35.
                                if (rowViewModel.TraceType.Type == PELRETO.Flatbuffers.ChannelTypes.Torque)
                                {
                                    binder = new Binding() { Mode = BindingMode.OneWay, Path = new PropertyPath("Value"), StringFormat = "{0:F1}" };
                                }
                                else
                                {
                                    binder = new Binding() { Mode = BindingMode.OneWay, Path = new PropertyPath("Value"), StringFormat = "{0:F2}" };
                                }

                                // An existing force-range entry for this channel is reused and
                                // pointed at the new TraceData and plots, so it keeps its mini
                                // windows; otherwise a new entry is created. The value text binds
                                // to its Value.
                                ForceRangeForChannelViewModel m = _forceRangeForchannelViewModelList.Where(x => x.DeviceId == rowViewModel.TraceData.Device.DeviceId && x.Channel == rowViewModel.Channel).FirstOrDefault();
                                if (m != null)
                                {
                                    m.TraceData = rowViewModel.TraceData;
                                    m.Plot = rowViewModel.Plot;
                                    m.SignalPlot = rowViewModel.SignalPlot;
                                }
                                else
                                {
                                    var fcm = new ForceRangeForChannelViewModel() { DeviceId = rowViewModel.TraceData.Device.DeviceId, Channel = rowViewModel.Channel, TraceData = rowViewModel.TraceData, Plot = rowViewModel.Plot, SignalPlot = rowViewModel.SignalPlot };
                                    _forceRangeForchannelViewModelList.Add(fcm);
                                    m = fcm;
                                }
                                binder.Source = m;
                                sp.Children.Add(sp1);
                                DockPanel dpn = new DockPanel() { LastChildFill = true, Margin = new Thickness(10) };
                                {

                                    // The unit text docks at the bottom and the bound live value
                                    // at the top.
                                    var t1 = new TextBlock() { Text = rowViewModel.TraceType.ForceUnitString, VerticalAlignment = VerticalAlignment.Center };
                                    DockPanel.SetDock(t1, Dock.Bottom);
                                    var t2 = new TextBlock();
                                    DockPanel.SetDock(t2, Dock.Top);
                                    t2.SetBinding(TextBlock.TextProperty, binder);
                                    dpn.Children.Add(t1);
                                    dpn.Children.Add(t2);
                                }
                                sp.Children.Add(dpn);

                                yp.Children.Add(sp2);
                                yp.Children.Add(sp);
                                b.Child = yp;
                                DockPanel.SetDock(b, Dock.Right);


                                DockPanel.SetDock(rowViewModel.Plot, Dock.Left);
                                dpp.Children.Add(b);
                                dpp.Children.Add(rowViewModel.Plot);
                                DockPanel.SetDock(dpp, Dock.Top);

                                DockPanel.SetDock(line, Dock.Bottom);

                              
                                // The divider is added first, so it is Children[0], which the loop
                                // below hides on the last row.
                                ElementDockPanel.Children.Add(line);
                                ElementDockPanel.Children.Add(dpp);

                                // Appending or inserting at idx in both lists keeps their indexes
                                // equal to those of Devices.
                                if (idx == -1)
                                {
                                    _items.Add(ElementDockPanel);
                                    _items_deviceid.Add((tt.DeviceId, tt.Channel));
                                }
                                else
                                {
                                    _items.Insert(idx, ElementDockPanel);
                                    _items_deviceid.Insert(idx, (tt.DeviceId, tt.Channel));
                                }

                                rowViewModel.UpdateScrollOffsetSpan();
                                if (_asv.DataModeIsViewing)
                                    rowViewModel.UpdateScrollOffsetAtEndSpan();

                                color++;
                            }
                        }

                        // Every row but the last shows its divider: with three rows, rows 0 and 1
                        // show it and row 2 has it collapsed.
                        total = _items.Count;
                        for (int i = 0; i < _items.Count; i++)
                        {
                            (_items[i] as DockPanel).Children[0].Visibility = i == total - 1 ? Visibility.Collapsed : Visibility.Visible;
                        }

                        // Markers and selections are redrawn on all rows, including the new ones.
                        HandleMarkers();
                        HandleSelections();

                        vm.Notify("Devices");
                    }
                }
                catch (KeyNotFoundException e)
                {
                    // Unknown device: the call ends without adding a row.
                    Debug.Print("Unloading device system");
                }
            }
        }

        /// <summary>
        /// Adds the low pass filter toggle for force traces to cm, after a separator when cm
        /// already has items, or opens its own menu when no cm is given. The label depends on
        /// whether the first filter is a LowPassBiQuad. A null trace type does nothing.
        /// </summary>
        private void HandleTraceRightClick(TraceType tt, ContextMenu cm = null)
        {
            if (tt == null)
                return;
            bool createCM = (cm == null);
            bool filterIsLPF = (tt.Filter.Filters[0].FilterType == OBRAZO.Filters.FilterTypes.LowPassBiQuad);

            if (cm == null)
                cm = new ContextMenu();
            if (createCM == false && cm.Items.Count > 0)
                cm.Items.Add(new System.Windows.Controls.Separator() { });

            if (tt.IsForceType)
            {
                if (tt.IsForceType)
                {
                    cm.Items.Add(new MenuItem()
                    {
                        Header = (!filterIsLPF) ? "Add Low Pass Filter" : "Remove Low Pass Filter",
                        Command = new DelegateCommand(delegate (object o)
                        {
                            tt.ToggleMainFilter();
                        })
                    });
                }
            }

            if (createCM == true)
            {
                cm.IsOpen = true;
            }
        }
        #region Session data
        /// <summary>
        /// Reloads every row at the session view's current position.
        /// </summary>
        private void WindowSlider_Refresh(object sender, EventArgs e)
        {
            CompleteOverview.CompleteOverviewTracePaneViewModel vm = DataContext as CompleteOverview.CompleteOverviewTracePaneViewModel;
            vm.Devices.ForEach(d =>
            {
                d.TraceData.MoreData(_asv.CurrentPosition);
            });
        }

        /// <summary>
        /// Moves session view changes onto the UI thread. Window refreshes the traces;
        /// _SelectionsChanged and _Markers redraw spans and lines; enabling auto range for all
        /// devices sets it on each row. DataMode updates the demo command and either tears down all
        /// rows for None or toggles the Start prompt. A TaskCanceledException from Invoke, raised
        /// when the dispatcher is shutting down, is ignored.
        /// </summary>
        private void _asv_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                Dispatcher.Invoke(() =>
                {
                    CompleteOverview.CompleteOverviewTracePaneViewModel vm = DataContext as CompleteOverview.CompleteOverviewTracePaneViewModel;
                    if (e.PropertyName == "Window")
                    {
                        RefreshTraces();
                    }
                    else if (e.PropertyName == "_SelectionsChanged")
                    {
                        HandleSelections();
                    }
                    else if (e.PropertyName == "_Markers")
                    {
                        HandleMarkers();
                    }
                    else if (e.PropertyName == "IsAutoRangeForAllDevicesEnabled")
                    {
                        // Only turning auto range on is passed to the rows; turning it off leaves
                        // each row's AutoRange as it is.
                        if (_asv.IsAutoRangeForAllDevicesEnabled)
                        {
                            vm.Devices.ForEach(d => { d.AutoRange = true; });
                        }
                    }
                    else if (e.PropertyName == "DataMode")
                    {
                        (vm.OpenDemoFile as DelegateCommand).InvalidateCanExecute();
                        // DataMode None removes each signal plot, disposes the rows and clears all
                        // three row lists together.
                        if (_asv.DataMode == PELRETO.Flatbuffers.DataMode.None)
                        {
                            vm.Devices.ForEach(d =>
                            {
                                if (d.SignalPlot != null)
                                    d.Plot.Plot.Remove(d.SignalPlot);
                                d.SignalPlot = null;
                                d.Dispose();
                            });
                            _items.Clear(); 
                            _items_deviceid.Clear();  
                            vm.Devices.Clear();
                        }
                        else
                        {
                            vm.Devices.ForEach(d =>
                            {
                                d.PressStartBeforeDataCollectionAnnotation.IsVisible = (_asv.DataMode == PELRETO.Flatbuffers.DataMode.Idle);
                            });
                        }
                    }
                });
            }
            catch (TaskCanceledException te)
            {
            }
        }

        /// <summary>
        /// Rebuilds every row's selection spans from the session. Old spans are removed from the
        /// plot and the list, then one draggable span is added per stored selection and paired with
        /// it. Dragging writes the span bounds straight into the selection, and mouse up then saves
        /// it.
        /// </summary>
        private void HandleSelections()
        {
            CompleteOverview.CompleteOverviewTracePaneViewModel vm = DataContext as CompleteOverview.CompleteOverviewTracePaneViewModel;
            OBRAZO.Config.TraceColors tcs = new OBRAZO.Config.TraceColors((Application.Current as App).Theme);
            int cnt = vm.Devices.Count;
            for (int i = 0; i < cnt; i++)
            {
                CompleteOverview.CompleteOverviewTracePaneDeviceViewModel d = vm.Devices[i];
                Color c = tcs.ComplementaryColor(i);

                d.ListOfHorizontalSpans.ForEach(x =>
                {
                    d.Plot.Plot.Remove(x.span);
                });
                d.ListOfHorizontalSpans.Clear();
                foreach (var r in _asv.GetSelectionsForDevice(d.TraceData.Device.DeviceId, (uint)d.Channel))
                {
                    ScottPlot.Plottable.HSpan hs = d.Plot.Plot.AddHorizontalSpan(r.Start, r.End);
                    hs.DragEnabled = true;
                    hs.DragFixedSize = false;
                    hs.Dragged += (sender, e) =>
                    {
                        m_createNewSelectionOnMove = false;
                        m_movingSelection = null;
                        var span = sender as ScottPlot.Plottable.HSpan;
                        CompleteOverview.PlotSelections sel = d.ListOfHorizontalSpans.Where(a => a.span == span).FirstOrDefault();

                        if (sel != null)
                        {
                            m_movingSelection = sel;
                            sel.selection.Start = span.X1;
                            sel.selection.End = span.X2;
                        }
                    };
                    d.ListOfHorizontalSpans.Add(new CompleteOverview.PlotSelections() { span = hs, selection = r });
                }
            }
        }

        /// <summary>
        /// Rebuilds marker lines for every row from the markers of its device, taking those for its
        /// channel and those with channel 0. A marker is draggable and dashed only when it can move
        /// and is not for AllDevices; all others are solid. Colors come from the theme's
        /// complementary color for the row index.
        /// </summary>
        private void HandleMarkers()
        {
            CompleteOverview.CompleteOverviewTracePaneViewModel vm = DataContext as CompleteOverview.CompleteOverviewTracePaneViewModel;
            OBRAZO.Config.TraceColors tcs = new OBRAZO.Config.TraceColors((Application.Current as App).Theme);
            int cnt = vm.Devices.Count;
            for (int i = 0; i < cnt; i++)
            {
                CompleteOverview.CompleteOverviewTracePaneDeviceViewModel d = vm.Devices[i];
                Color c = tcs.ComplementaryColor(i);
                d.ListOfMarkers.ForEach(x =>
                {
                    d.Plot.Plot.Remove(x.line);
                });
                d.ListOfMarkers.Clear();
                foreach (OBRAZO.Session.Marker m in _asv.GetMarkersForDevice(d.TraceData.Device.DeviceId, true).Where(x => x.Channel == d.Channel || x.Channel == 0))
                {
                    CompleteOverview.PlotMarkers pm = new CompleteOverview.PlotMarkers()
                    {
                        sessionMarker = m
                    };
                    bool canMove = (m.DeviceId != OBRAZO.Session.Constants.AllDevices) && (m.CanMove);
                    ScottPlot.Plottable.VLineWithText line = new ScottPlot.Plottable.VLineWithText()
                    {
                        X = m.Time,
                        Color = c,
                        LineWidth = 0.5,
                        LineStyle = canMove ? LineStyle.Dash : LineStyle.Solid,
                        Label = m.Text,
                        DragEnabled = canMove
                    };
                    line.PositionLabelFont.Size = 12;
                    line.PositionLabelFont.Color = c;
                    line.PositionLabelFont.Rotation = 90;
                    // The drag only records the line; Plot_MouseLeftButtonUp stores the new time.
                    line.Dragged += Marker_Dragged;
                    pm.line = line;
                    d.Plot.Plot.Add(line);
                    pm.line.LineWidth = 0.5;
                    d.ListOfMarkers.Add(pm);
                }
            }
        }
        #endregion


        #region Slider Events
        /// <summary>
        /// Moves the session view back by a whole window by default, by 1 for a Small step, or by a
        /// Custom step of zero or more. A negative custom step falls back to the window.
        /// </summary>
        private void WindowSlider_MoveBackward(object sender, EventArgs e)
        {
            CompleteOverview.CompleteOverviewTracePaneViewModel vm = DataContext as CompleteOverview.CompleteOverviewTracePaneViewModel;
            CustomEventArgs.CurrentTimeSliderPositionEventArgs cse = e as CustomEventArgs.CurrentTimeSliderPositionEventArgs;
            uint step = _asv.Window;
            if (cse != null)
            {
                switch (cse.Recommended)
                {
                    case CustomEventArgs.CurrentTimeSliderPositionEventArgs.StepSize.Small:
                        step = 1;
                        break;
                    case CustomEventArgs.CurrentTimeSliderPositionEventArgs.StepSize.Custom:
                        if (cse.Step >= 0)
                            step = (uint)cse.Step;
                        break;
                }
            }
            // First make certain the plot is moving along side the scroll bar
            _asv.CurrentPosition = _asv.CurrentPosition - step;
        }

        /// <summary>
        /// The same step rules apply going forward: with a window of 10, Small moves 1, Custom 4
        /// moves 4, and anything else moves 10.
        /// </summary>
        private void WindowSlider_MoveForward(object sender, EventArgs e)
        {
            CustomEventArgs.CurrentTimeSliderPositionEventArgs cse = e as CustomEventArgs.CurrentTimeSliderPositionEventArgs;
            uint step = _asv.Window;
            if (cse != null)
            {
                switch (cse.Recommended)
                {
                    case CustomEventArgs.CurrentTimeSliderPositionEventArgs.StepSize.Small:
                        step = 1;
                        break;
                    case CustomEventArgs.CurrentTimeSliderPositionEventArgs.StepSize.Custom:
                        if (cse.Step >= 0)
                            step = (uint)cse.Step;
                        break;
                }
            }
            // First make certain the plot is moving along side the scroll bar
            _asv.CurrentPosition = _asv.CurrentPosition + step;

        }

        /// <summary>
        /// A new slider position makes each row fetch data from that position.
        /// </summary>
        private void _windowSlider_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentPosition")
            {
                CompleteOverview.CompleteOverviewTracePaneViewModel vm = DataContext as CompleteOverview.CompleteOverviewTracePaneViewModel;
                vm.Devices.ForEach(d => { d.TraceData.MoreData(_windowSlider.CurrentPosition); });
            }
        }
        #endregion
    }
}
