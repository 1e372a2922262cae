/*
 * Runs the application's main window by building the view model's commands over the shared active
 * session view. That view's data mode (Idle, Record, Pause, None, Stop) decides which commands are
 * enabled, and the commands drive the moves between modes, opening, saving and the single data
 * sheet window. Session and shared property changes are passed to the UI thread and make the
 * listed commands re-query their enabled state through InvalidateCommands. The constructor sets
 * the DataContext and calls InitModels before InitializeComponent creates the named controls used
 * for pane and picker setup. A window hook answers WM_GETMINMAXINFO so a maximized window fills
 * the monitor's work area, and on load a background task checks the license and may ask for a new
 * one or start an update check.
 */
using OBRAZO.CommUpdate;
using OBRAZO.Config;
using OBRAZO.Session;
using Microsoft.Win32;
using MyoDAQ.BackstageViews.RecentFiles;
using MyoDAQ.CustomEventArgs;
using MyoDAQ.ViewModels;
using MyoDAQ.Views;
using MyoDAQ.Views.CompleteOverview;
using MyoDAQ.Views.DataSheet;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;
using Telerik.Windows;
using Telerik.Windows.Controls;
using PELRETO.Flatbuffers;

namespace MyoDAQ
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Matches the Win32 RECT layout field for field, so GetMonitorInfo can fill it directly;
        /// the values are screen coordinates in pixels.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
            public RECT(int left, int top, int right, int bottom)
            {
                Left = left;
                Top = top;
                Right = right;
                Bottom = bottom;
            }
        }

        /// <summary>
        /// Matches the Win32 POINT layout, with two ints in order, as embedded in MINMAXINFO.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;
            public POINT(int x, int y)
            {
                X = x;
                Y = y;
            }
        }

        /// <summary>
        /// Follows the field order of the structure Windows passes with WM_GETMINMAXINFO; HookProc
        /// changes only ptMaxPosition and ptMaxSize and writes the rest back unchanged.
        /// </summary>
        public struct MINMAXINFO
        {
            public POINT ptReserved;

            public POINT ptMaxSize;

            public POINT ptMaxPosition;

            public POINT ptMinTrackSize;

            public POINT ptMaxTrackSize;
        }

        /// <summary>
        /// rcMonitor is the monitor's full bounds and rcWork the part not covered by the taskbar or
        /// docked bars; cbSize has to be filled before the structure is passed to GetMonitorInfo.
        /// </summary>
        public struct MONITORINFO
        {
            public int cbSize;

            public RECT rcMonitor;

            public RECT rcWork;

            public uint dwFlags;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromWindow(IntPtr handle, uint flags);

        [DllImport("user32.dll")]
        private static extern bool GetMonitorInfo(IntPtr hMonitor, ref MONITORINFO lpmi);
        
        /// <summary>
        /// Each command has its own gate, and the value its Invoke returns decides whether that
        /// command's action runs, so the gates for left, right and the markers pane do not affect
        /// each other.
        /// </summary>
        private OBRAZO.Utils.InvokeAfterTime _invokeArrowLeft = new();
        private OBRAZO.Utils.InvokeAfterTime _invokeArrowRight = new();
        private OBRAZO.Utils.InvokeAfterTime _invokeOpenMarkersPane = new();

        /// <summary>
        /// The one data sheet window the main window keeps track of, or null when none is open; the
        /// Closed handler and the New command both set it back to null.
        /// </summary>
        private DataSheetWindow _dataSheetWindow = null;
        /// <summary>
        /// The data sheet's last state other than Minimized, so bringing the sheet back restores it
        /// to Normal or Maximized instead of leaving it minimized.
        /// </summary>
        private WindowState _dataSheetWindowState = WindowState.Normal;

        private const int WM_GETMINMAXINFO = 0x0024;
        /// <summary>
        /// Makes MonitorFromWindow return the closest monitor even when the window lies outside
        /// every display, so the hook still gets a monitor.
        /// </summary>
        private const uint MONITOR_DEFAULTTONEAREST = 0x00000002;

        /// <summary>
        /// The session view is taken once in the constructor; every CanExecute below reads its mode
        /// from it, and its PropertyChanged handler is removed in OnClosed.
        /// </summary>
        SessionView _sessionv;
        CompleteOverviewDevicesViewModel _completeOverViewDevices;

        /// <summary>
        /// The trace window picker is clamped to 1 second through 23:59:59 by
        /// RibbonTraceWindowTimeSpanPicker_ValueEditing.
        /// </summary>
        private TimeSpan _minimumWindowTimeSpan = new TimeSpan(0, 0, 1);
        private TimeSpan _maximumWindowTimeSpan = new TimeSpan(23, 59, 59);

        /// <summary>
        /// The time position picker is clamped to the same 1 second through 23:59:59 range by
        /// RibbonTimeTimeSpanPicker_ValueEditing.
        /// </summary>
        private TimeSpan _minimumTimePositionTimeSpan = new TimeSpan(0, 0, 1);
        private TimeSpan _maximumTimePositionTimeSpan = new TimeSpan(23, 59, 59);

        /// <summary>
        /// The command lambdas built here only capture fields and named controls; they run later,
        /// after InitializeComponent, so referring to controls such as mainPaneGroup inside them is
        /// fine.
        /// </summary>
        public MainWindow()
        {
            var s = Shared.Instance();
            // This subscription lets a theme change re-query the enabled state of the two theme
            // commands.
            s.PropertyChanged += Shared_PropertyChanged;

            _sessionv = Shared.Instance().ActiveSessionView;
            _sessionv.PropertyChanged += _sessionv_PropertyChanged;

            var m = new MainWindowViewModel
            {
                Devices = new List<MainWindow_DevicesViewModel>(),

                StartCommand = new DelegateCommand(o =>
                {
                    // SetDataMode is given the current mode as the state being left and Record as
                    // the target; per the CanExecute below that is either Idle or Pause.
                    _sessionv.SetDataMode(_sessionv.DataMode, PELRETO.Flatbuffers.DataMode.Record);
                }, o =>
                {
                    // Starting fresh from Idle needs at least one device, while resuming
                    // from Pause does not check devices again.
                    return (Shared.Instance().SessionData.Devices.Count > 0 && _sessionv.DataMode == PELRETO.Flatbuffers.DataMode.Idle) || _sessionv.DataMode == PELRETO.Flatbuffers.DataMode.Pause;
                }),

                PauseCommand = new DelegateCommand(o =>
                {
                    // Only reachable from Record, so the session goes from Record to Pause.
                    _sessionv.SetDataMode(_sessionv.DataMode, PELRETO.Flatbuffers.DataMode.Pause);
                }, o =>
                {
                    return _sessionv.DataMode == PELRETO.Flatbuffers.DataMode.Record;
                }),

                StopCommand = new DelegateCommand(o =>
                {
                    // The question is asked on the calling thread before the task starts; any
                    // answer other than Yes makes the task do nothing.
                    var result = MessageBox.Show("Are you sure you want to stop data collection?", "Stop Data Collection", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    // The work runs off the UI thread, so the half-second wait and both mode
                    // changes do not freeze the window, while the WaitCursor shows that work is
                    // going on.
                    Task.Run(() =>
                    {
                        if (result == MessageBoxResult.Yes)
                        {
                            using (var wt = new WaitCursor(true))
                            {
                                // The marker is added on the UI thread, before the mode leaves
                                // Record or Pause, so it becomes part of the recorded
                                // session.
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    _sessionv.AddMarkerForAll("Stop Data Collection", MarkerActions.Generic);
                                });

                                // The session first goes from Record or Pause to None, and only
                                // the second call takes it from None to Stop.
                                _sessionv.SetDataMode(_sessionv.DataMode, DataMode.None);

                                // Holds the session in None for at least half a second before
                                // it is marked finished.
                                Thread.Sleep(500);

                                _sessionv.SetDataMode(DataMode.None, DataMode.Stop);
                            }
                        }
                    });
                }, o =>
                {
                    return _sessionv.DataMode == PELRETO.Flatbuffers.DataMode.Record || _sessionv.DataMode == PELRETO.Flatbuffers.DataMode.Pause;
                }),

                AddMarkerCommand = new DelegateCommand(o =>
                {
                    // All device values are collected, and the dialog gets that array, its first
                    // element, 1 and the current elapsed seconds; CanExecute checks only that the
                    // session is recording.
                    var d = Shared.Instance().SessionData.Devices.Select(d => d.Value).ToArray();
                    var addMarker = new AddMarker(d, d[0], 1, _sessionv.ElapsedTimeSeconds);
                    addMarker.ShowDialog();
                }, o =>
                {
                    return Shared.Instance().ActiveSessionView.DataMode == PELRETO.Flatbuffers.DataMode.Record;
                }),

                ShowDataSheetCommand = new DelegateCommand(o =>
                {
                    // At most one data sheet window is kept: a new one is created only when none
                    // is open, otherwise the existing one is brought back.
                    if (_dataSheetWindow == null)
                    {
                        var dataSheetWindow = new DataSheetWindow();
                        dataSheetWindow.Closed += DataSheetWindow_Closed;

                        // Minimized is not stored, so a sheet that was maximized and then
                        // minimized is restored as Maximized by the else branch below.
                        dataSheetWindow.WindowStateChanged += (s, e) =>
                        {
                            if (dataSheetWindow.WindowState != WindowState.Minimized)
                            {
                                _dataSheetWindowState = dataSheetWindow.WindowState;
                            }
                        };

                        // The field is set before Show, so a second click that arrives while the
                        // window opens takes the restore path instead of creating another sheet.
                        _dataSheetWindow = dataSheetWindow;

                        dataSheetWindow.Show();

                        _dataSheetWindowState = dataSheetWindow.WindowState;

                        // Re-queries commands now that a data sheet window exists.
                        InvalidateCommands();
                    }
                    else
                    {
                        _dataSheetWindow.WindowState = _dataSheetWindowState;
                        _dataSheetWindow.BringToFront();
                    }
                }, o =>
                {
                    // The data sheet can be opened only while the session mode has data.
                    return _sessionv.DataModeHasData;
                }),

                AddAllSelectionsToDataSheet = new DelegateCommand(o =>
                {
                    var answer = MessageBox.Show("Are you sure you want to add all selections to the data sheet?", "Add All Selections To Data Sheet", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (answer == MessageBoxResult.Yes)
                    {
                        // The session data lock is held while device IDs are read and every
                        // selection is added, so the device list cannot change partway through.
                        using (var data_lock = new OBRAZO.Config.SessionDataLock())
                        {
                            // The device IDs are copied into a list first; for each one, every
                            // selection from GetSelectionsForDevice with false is added to the
                            // data sheet.
                            data_lock.D.Devices.Select(x => x.Value.DeviceId).ToList().ForEach(x =>
                            {
                                foreach (var y in _sessionv.GetSelectionsForDevice(x, false))
                                {
                                    _sessionv.AddSelectionToDataSheet(y);
                                }
                            });
                        }

                        // A sheet is opened only when none exists; an already open sheet is left
                        // as it is and is not restored or brought to the front, unlike with
                        // ShowDataSheetCommand.
                        if (_dataSheetWindow == null)
                        {
                            var dataSheetWindow = new DataSheetWindow();
                            _dataSheetWindow = dataSheetWindow;

                            dataSheetWindow.Closed += DataSheetWindow_Closed;

                            // The state is remembered as for a sheet opened by ShowDataSheetCommand.
                            dataSheetWindow.WindowStateChanged += (s, e) =>
                            {
                                if (dataSheetWindow.WindowState != WindowState.Minimized)
                                {
                                    _dataSheetWindowState = dataSheetWindow.WindowState;
                                }
                            };

                            dataSheetWindow.Show();

                            _dataSheetWindowState = dataSheetWindow.WindowState;

                            InvalidateCommands();
                        }
                    }
                }, o =>
                {
                    return _sessionv.DataModeHasData;
                }),

                NewTraceCommand = new DelegateCommand(o =>
                {
                    // Takes the first device in the session data; CanExecute makes sure there is
                    // at least one.
                    var d = Shared.Instance().SessionData.Devices.First().Value;

                    var wnd = new TracePane(d, 1);
                    // The new trace pane is docked in the center of the main pane group.
                    mainPaneGroup.AddItem(wnd, DockPosition.Center);
                }, o =>
                {
                    return Shared.Instance().SessionData.Devices.Count > 0;
                })
            };

            m.CloseAppCommand = new DelegateCommand(o =>
            {
                // Close still goes through OnClosing, which may ask to save or cancel; the command
                // itself is disabled while data is being collected.
                Close();
            }, o => !_sessionv.DataModeIsCollecting);

            m.AboutCommand = new DelegateCommand(o =>
            {
                new AboutWindow().ShowDialog();
            });

            m.UpdateCheckCommand = new DelegateCommand(o =>
            {
                // The manual update check is offered only while the license is valid.
                Shared.Instance().CallAutomaticSoftwareUpdateCheck(Shared.Instance().Config.License, null, "M", "YOUR-UPDATE-APP-ID");
            }, o => Shared.Instance().IsLicenseValid());

            m.SystemInfoCommand = new DelegateCommand(o =>
            {
                new SystemInfoWindow().ShowDialog();
            });

            m.ThemeLightCommand = new DelegateCommand(o =>
            {
                // The config is changed first, and the app then applies the theme it reads back
                // from the config. Each theme command is enabled only while the other theme is
                // current, and a CurrentTheme notification from Shared re-queries both.
                s.SetConfigTheme(UserConfig.Themes.Light);
                (Application.Current as App).SetTheme(s.Config.CurrentTheme);
            }, o => Shared.Instance().Config.CurrentTheme == UserConfig.Themes.Dark);

            m.ThemeDarkCommand = new DelegateCommand(o =>
            {
                s.SetConfigTheme(UserConfig.Themes.Dark);
                (Application.Current as App).SetTheme(s.Config.CurrentTheme);
            }, o => Shared.Instance().Config.CurrentTheme == UserConfig.Themes.Light);

            m.OpenCommand = new DelegateCommand(o =>
            {
                var openDialog = new OpenFileDialog();
                // The filter has the form "name (*.ext)|*.ext", built from the shared default
                // archive name and extension.
                openDialog.Filter = Shared.Instance().DefaultArchiveFileName + " (*." + Shared.Instance().DefaultArchiveExtension + ")|*." + Shared.Instance().DefaultArchiveExtension;
                openDialog.DefaultExt = Shared.Instance().DefaultArchiveExtension;
                openDialog.AddExtension = true;
                openDialog.Title = "Open Session";

                // ShowDialog returns true only when the user confirms a file, so cancelling opens
                // nothing.
                if (openDialog.ShowDialog() == true)
                {
                    // Opening is allowed only in Idle, meaning no live or finished
                    // session is on screen.
                    Shared.Instance().ActiveSessionView.LoadFile(openDialog.FileName, true, true, 200, false, true);
                }
            }, o =>
            {
                return _sessionv.DataMode == DataMode.Idle;
            });

            m.SaveAsCommand = new DelegateCommand(o =>
            {
                var saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = Shared.Instance().DefaultArchiveFileName + " (*." + Shared.Instance().DefaultArchiveExtension + ")|*." + Shared.Instance().DefaultArchiveExtension;
                saveFileDialog.DefaultExt = Shared.Instance().DefaultArchiveExtension;
                saveFileDialog.AddExtension = true;
                saveFileDialog.OverwritePrompt = true;
                saveFileDialog.Title = "Save As";

                if (saveFileDialog.ShowDialog() == true)
                {
                    // The name is stored before the save is tried, and it is cleared again if the
                    // save fails.
                    _sessionv.FileName = saveFileDialog.FileName;

                    using (var wt = new WaitCursor(true))
                    {
                        // The recent files list gets an entry only after a successful save.
                        if (Shared.Instance().SaveToFile(saveFileDialog.FileName))
                        {
                            RecentFilesModel.AddEntry(saveFileDialog.FileName, DateTime.Now);
                        }
                        else
                        {
                            // A failed save leaves the session unnamed, so New and closing ask
                            // for a file again.
                            _sessionv.FileName = "";
                            MessageBox.Show("The session could not be saved to " + saveFileDialog.FileName + ".", "Save As", MessageBoxButton.OK, MessageBoxImage.Error);
                        }

                        // Re-queries commands so Save, which needs a non-empty file name, becomes
                        // enabled after a successful Save As.
                        InvalidateCommands();
                    }
                }
            }, o => _sessionv.DataMode == PELRETO.Flatbuffers.DataMode.Stop);

            m.SaveCommand = new DelegateCommand(o =>
            {
                // An unnamed session has no file to write to, so Save passes the work to Save As.
                if (_sessionv.FileName.Length == 0)
                {
                    m.SaveAsCommand.Execute(null);
                }
                else
                {
                    using (var wt = new WaitCursor(true))
                    {
                        var sh = Shared.Instance();
                        // The file version is raised by one before each save to an existing name.
                        sh.ActiveSessionView.FileVersion++;
                        if (sh.SaveToFile(sh.ActiveSessionView.FileName))
                        {
                            RecentFilesModel.AddEntry(sh.ActiveSessionView.FileName, DateTime.Now);
                        }
                        else
                        {
                            MessageBox.Show("The session could not be saved to " + sh.ActiveSessionView.FileName + ".", "Save", MessageBoxButton.OK, MessageBoxImage.Error);
                            // As after a failed Save As, the session is left unnamed, so New and
                            // closing ask for a file again.
                            sh.ActiveSessionView.FileName = "";
                        }
                    }
                }
            }, o =>
            {
                // Save is enabled only for a stopped session that already has a file name;
                // otherwise Save As is the way in.
                return _sessionv.DataMode == PELRETO.Flatbuffers.DataMode.Stop && _sessionv.FileName.Length > 0;
            });

            m.SaveAsKeyboardCommand = new DelegateCommand(o =>
            {
                // Runs Save rather than Save As, so a named session is saved in place and an
                // unnamed one falls through to the Save As dialog; unlike Save, it is enabled in
                // Stop even without a name.
                m.SaveCommand.Execute(null);
            }, o =>
            {
                return _sessionv.DataMode == PELRETO.Flatbuffers.DataMode.Stop;
            });

            m.CloseCommand = new DelegateCommand(o =>
            {
                // This is the "New" action, offered only for a stopped session.
                var answer = MessageBox.Show("Do you want to save data before starting new session?", "New", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                // Cancel leaves the finished session as it is. Yes saves first and No discards,
                // and both go on to reset; a Save As cancelled after Yes also leaves it as it is.
                if (answer == MessageBoxResult.Yes || answer == MessageBoxResult.No)
                {
                    if (answer == MessageBoxResult.Yes)
                    {
                        m.SaveCommand.Execute(null);

                        // An empty name after the save means Save As was cancelled or the save
                        // failed, so the reset is abandoned and the data is kept.
                        if (_sessionv.FileName.Length == 0)
                        {
                            return;
                        }
                    }

                    // The data sheet is closed before the session returns to Idle.
                    if (_dataSheetWindow != null)
                    {
                        _dataSheetWindow.Close();
                        // Cleared here as well as in the Closed handler, so later code sees that
                        // no sheet is open.
                        _dataSheetWindow = null;
                    }

                    // The two mode changes run off the UI thread while a WaitCursor is shown.
                    Task.Run(() =>
                    {
                        using (var wt = new WaitCursor(true))
                        {
                            // The session always passes through None on its way from
                            // Stop back to Idle.
                            _sessionv.SetDataMode(_sessionv.DataMode, PELRETO.Flatbuffers.DataMode.None);
                            _sessionv.SetDataMode(PELRETO.Flatbuffers.DataMode.None, PELRETO.Flatbuffers.DataMode.Idle);
                        }
                    });
                }

            }, o =>
            {
                return _sessionv.DataMode == PELRETO.Flatbuffers.DataMode.Stop;
            });

            m.MarkersCommand = new DelegateCommand(o =>
            {
                // The pane is created only when the gate's Invoke returns true.
                if (_invokeOpenMarkersPane.Invoke())
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // The markers pane shares the window slider view model, and it floats in
                        // the mini windows pane group instead of docking in the document host.
                        var wnd = new MarkersPane(m.WindowSliderViewModel)
                        {
                            CanUserClose = true,
                            CanUserPin = true,
                            CanFloat = true,
                            CanDockInDocumentHost = false,
                            IsActive = true,
                            IsSelected = false
                        };

                        miniWindowsPaneGroup.AddItem(wnd, DockPosition.Float);
                    });
                }
            }, o =>
            {
                // Markers can be shown in every mode except Idle.
                return !_sessionv.DataModeIsIdle;
            });

            m.ArrowLeftCommand = new DelegateCommand(o =>
            {
                // The WaitCursor covers the gate check and the move; Dispatcher.Invoke puts the
                // move on the UI thread whichever thread runs the command.
                using (var wt = new WaitCursor(true))
                {
                    if (_invokeArrowLeft.Invoke())
                    {
                        // InvokeMove gets false here for a step back by one window width; the
                        // right arrow passes true.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            (DataContext as MainWindowViewModel).WindowSliderViewModel.InvokeMove(false, CurrentTimeSliderPositionEventArgs.StepSize.Window, 0);
                        });
                    }
                }
            }, o =>
            {
                // The arrow, beginning and end commands are enabled only while the session is in a
                // viewing mode.
                return _sessionv.DataModeIsViewing;
            });

            m.ArrowRightCommand = new DelegateCommand(o =>
            {
                using (var wt = new WaitCursor(true))
                {
                    if (_invokeArrowRight.Invoke())
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            (DataContext as MainWindowViewModel).WindowSliderViewModel.InvokeMove(true, CurrentTimeSliderPositionEventArgs.StepSize.Window, 0);
                        });
                    }
                }
            }, o =>
            {
                return _sessionv.DataModeIsViewing;
            });

            m.BeginningOfTime = new DelegateCommand(o =>
            {
                // Moves the view to the start of the session.
                Shared.Instance().ActiveSessionView.CurrentPosition = 0;
            }, o =>
            {
                return _sessionv.DataModeIsViewing;
            });

            m.EndOfTime = new DelegateCommand(o =>
            {
                var ss = Shared.Instance().ActiveSessionView;
                // Puts the last full window on screen: with 120 s elapsed and a 30 s window the
                // position becomes 90; with 20 s elapsed it is clamped to 0 instead of -10.
                ss.CurrentPosition = Math.Max(0, ss.ElapsedTimeSeconds - ss.Window);
            }, o =>
            {
                return _sessionv.DataModeIsViewing;
            });

            m.EnableAutoRangeForAll = new DelegateCommand(o =>
            {
                // Enabled only while auto range for all devices is off; the session's property
                // notification then re-queries this command.
                _sessionv.IsAutoRangeForAllDevicesEnabled = true;
            }, o =>
            {
                return !_sessionv.IsAutoRangeForAllDevicesEnabled;
            });

            // Changes made to the selected sample rate are written to the config by
            // SampleRates_SampleRateChanged.
            m.SampleRates = new SampleRateViewModel();
            // A changed sample rate is written to the config through
            // SampleRates_SampleRateChanged.
            m.SampleRates.SampleRateChanged += SampleRates_SampleRateChanged;

            m.OpenBackstage = new DelegateCommand(o =>
            {
                rrv.IsBackstageOpen = true;
            });
            
            _completeOverViewDevices = new CompleteOverviewDevicesViewModel();
            m.CompleteOverviewTraceCommand = new DelegateCommand(o =>
            {
            });

            // InvalidateCommands and the handlers read the view model from DataContext, so they do
            // nothing until this assignment.
            DataContext = m;

            // InitModels runs before the WindowSliderViewModel and RibbonSetupMainViewModel
            // members are used below.
            m.InitModels();

            m.UpdateSessionElapsedTime();

            // The slider starts from the session's Window seconds, so 30 becomes a span of
            // 0:00:30.
            m.WindowSliderViewModel.WindowTimeSpan = TimeSpan.FromSeconds(Shared.Instance().ActiveSessionView.Window);
            m.WindowSliderViewModel.PropertyChanged += WindowSliderViewModel_PropertyChanged;

            // Both ribbon popups can be opened only when the setup view model reports at least one
            // device.
            m.RibbonSetupMainViewModel.ShowDevicesPopup = new DelegateCommand(o =>
            {
                ribbonSetupDevices.IsOpen = true;
            }, o =>
            {
                return m.RibbonSetupMainViewModel.DevicesCount > 0;
            });

            m.RibbonSetupMainViewModel.ShowChannelSetupPopup = new DelegateCommand(o =>
            {
                ribbonSetupChannelSetup.IsOpen = true;
            }, o =>
            {
                return m.RibbonSetupMainViewModel.DevicesCount > 0;
            });

            // This runs before InitializeComponent, when minimizeButton is still null, which is
            // why RefreshNCArea uses the null-conditional call.
            RefreshNCArea();

            // Creates the named controls, so the pane group and pickers used below exist only from
            // here on.
            InitializeComponent();

            // A permanent center pane: collapsed, with no header, and it cannot be closed, pinned
            // or floated; it receives this window as its parent.
            mainPaneGroup.AddItem(new CompleteOverviewTracePane(m.WindowSliderViewModel, _completeOverViewDevices)
            {
                Visibility = Visibility.Collapsed,
                Header = "",
                CanUserClose = false,
                CanUserPin = false,
                CanFloat = false,
                CanDockInDocumentHost = true,
                IsSelected = true,
                IsActive = true,
                MainWindowParent = this
            }, DockPosition.Center);

            // With the "h:mm:ss" format, a window of 90 seconds is shown as 0:01:30.
            ribbonTraceWindowTimeSpanPicker.StringFormat = "h:mm:ss";
            ribbonTraceWindowTimeSpanPicker.ValueEditing += RibbonTraceWindowTimeSpanPicker_ValueEditing;
            // The picker starts from the session's current window length in seconds.
            ribbonTraceWindowTimeSpanPicker.Value = TimeSpan.FromSeconds(Shared.Instance().ActiveSessionView.Window);

            ribbonTimeTimeSpanPicker.StringFormat = "h:mm:ss";
            // The time position picker only clamps the edited value; nothing here stores it.
            ribbonTimeTimeSpanPicker.ValueEditing += RibbonTimeTimeSpanPicker_ValueEditing;
        }

        /// <summary>
        /// Clears the reference so the next ShowDataSheetCommand creates a new window, and
        /// re-queries commands.
        /// </summary>
        private void DataSheetWindow_Closed(object sender, WindowClosedEventArgs e)
        {
            _dataSheetWindow = null;
            InvalidateCommands();
        }

        /// <summary>
        /// Only a CurrentTheme change matters here: it re-queries commands so the light and dark
        /// commands switch which one is enabled.
        /// </summary>
        private void Shared_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentTheme")
            {
                InvalidateCommands();
            }
        }

        /// <summary>
        /// Replaces the application-level brushes that the caption buttons and title text use with
        /// brushes built from the current Windows11Palette colors. Each brush is frozen, which
        /// makes it read-only and usable from any thread. Elements that refer to these keys as
        /// dynamic resources pick up the new brushes.
        /// </summary>
        public void RefreshNCArea()
        {
            var overlayBackgroundBrush = new SolidColorBrush(Windows11Palette.Palette.SubtleColor);
            overlayBackgroundBrush.Freeze();

            var overlayForegroundBrush = new SolidColorBrush(Windows11Palette.Palette.PrimaryForegroundColor);
            overlayForegroundBrush.Freeze();

            var overlayPressedBrush = new SolidColorBrush(Windows11Palette.Palette.AccentSelectedColor);
            overlayPressedBrush.Freeze();

            var brushRed = new SolidColorBrush(Colors.Red);
            brushRed.Freeze();

            Application.Current.Resources["MouseOverOverlayBackgroundBrush"] = overlayBackgroundBrush;
            Application.Current.Resources["MouseOverOverlayPressedBrush"] = overlayPressedBrush;
            Application.Current.Resources["MouseOverOverlayRedBrush"] = brushRed;

            Application.Current.Resources["WindowTextBrush"] = overlayForegroundBrush;

            // minimizeButton is null when this is called from the constructor before
            // InitializeComponent.
            minimizeButton?.InvalidateVisual();

            Application.Current.MainWindow?.InvalidateVisual();
        }

        /// <summary>
        /// Shows exactly one of the maximize and restore buttons, matching the current window
        /// state.
        /// </summary>
        private void ChangeWindowStateButtons()
        {
            if (this.WindowState == WindowState.Maximized)
            {
                maximizeButton.Visibility = Visibility.Collapsed;
                restoreButton.Visibility = Visibility.Visible;
            }
            else
            {
                maximizeButton.Visibility = Visibility.Visible;
                restoreButton.Visibility = Visibility.Collapsed;
            }
        }

        private void WindowSliderViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Clamps an edited time position into 0:00:01 through 23:59:59, so 0:00:00 becomes 0:00:01
        /// and 25:00:00 becomes 23:59:59; a null value is left alone.
        /// </summary>
        private void RibbonTimeTimeSpanPicker_ValueEditing(object sender, Telerik.Windows.Controls.TimeSpanPicker.ValueEditingEventArgs e)
        {
            if (e.NewValue != null)
            {
                if (e.NewValue < _minimumTimePositionTimeSpan)
                {
                    e.NewValue = _minimumTimePositionTimeSpan;
                }
                else if (e.NewValue > _maximumTimePositionTimeSpan)
                {
                    e.NewValue = _maximumTimePositionTimeSpan;
                }
            }
        }

        /// <summary>
        /// Clamps the edited trace window length with the same limits, for example 0:00:00 becomes
        /// 0:00:01, then stores any non-null result through SetConfigWindow.
        /// </summary>
        private void RibbonTraceWindowTimeSpanPicker_ValueEditing(object sender, Telerik.Windows.Controls.TimeSpanPicker.ValueEditingEventArgs e)
        {
            if (e.NewValue != null)
            {
                if (e.NewValue < _minimumWindowTimeSpan)
                {
                    e.NewValue = _minimumWindowTimeSpan;
                }
                else if (e.NewValue > _maximumWindowTimeSpan)
                {
                    e.NewValue = _maximumWindowTimeSpan;
                }
            }

            if (e.NewValue.HasValue)
            {
                Shared.Instance().SetConfigWindow(e.NewValue.Value);
            }
        }

        /// <summary>
        /// Copies the newly selected sample rate from the view model into the config.
        /// </summary>
        private void SampleRates_SampleRateChanged(object sender, EventArgs e)
        {
            var vm = DataContext as MainWindowViewModel;
            Shared.Instance().SetConfigSampleRate(vm.SampleRates.SelectedSampleRate);
        }

        /// <summary>
        /// The shared objects outlive the window, so their handlers are removed when it closes.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            // Removing these handlers lets the window be collected even though Shared and the
            // session view stay alive.
            base.OnClosed(e);
            Shared.Instance().PropertyChanged -= Shared_PropertyChanged;

            _sessionv.PropertyChanged -= _sessionv_PropertyChanged;
        }

        /// <summary>
        /// Repeats the removals done in OnClosed; removing a handler that is no longer attached has
        /// no effect.
        /// </summary>
        ~MainWindow()
        {
            Shared.Instance().PropertyChanged -= Shared_PropertyChanged;

            _sessionv.PropertyChanged -= _sessionv_PropertyChanged;
        }

        /// <summary>
        /// Creates a floating mini trace window for one device channel in the mini windows pane
        /// group and returns it to the caller.
        /// </summary>
        public MiniTraceWindow CreateMiniWindow(MiniTraceWindowViewModel m, IDevice device, int channel)
        {
            var mmw = new MiniTraceWindow(m, device, channel)
            {
                CanFloat = true
            };

            miniWindowsPaneGroup.AddItem(mmw, DockPosition.Float);
            // Called after AddItem, once the window belongs to the pane group.
            mmw.MakeFloatingDockable();

            return mmw;
        }

        /// <summary>
        /// Makes each listed command re-query its CanExecute, so buttons follow the current data
        /// mode, file name, data sheet and theme state. If DataContext is not a MainWindowViewModel
        /// the null-conditional calls do nothing.
        /// </summary>
        private void InvalidateCommands()
        {
            var m = DataContext as MainWindowViewModel;

            (m?.CloseCommand as DelegateCommand)?.InvalidateCanExecute();
            (m?.StartCommand as DelegateCommand)?.InvalidateCanExecute();
            (m?.PauseCommand as DelegateCommand)?.InvalidateCanExecute();
            (m?.StopCommand as DelegateCommand)?.InvalidateCanExecute();
            (m?.NewTraceCommand as DelegateCommand)?.InvalidateCanExecute();
            (m?.AddMarkerCommand as DelegateCommand)?.InvalidateCanExecute();
            (m?.BeginningOfTime as DelegateCommand)?.InvalidateCanExecute();
            (m?.EndOfTime as DelegateCommand)?.InvalidateCanExecute();
            (m?.OpenBackstage as DelegateCommand)?.InvalidateCanExecute();
            (m?.EnableAutoRangeForAll as DelegateCommand)?.InvalidateCanExecute();
            (m?.SaveAsCommand as DelegateCommand)?.InvalidateCanExecute();
            (m?.SaveCommand as DelegateCommand)?.InvalidateCanExecute();
            (m?.SaveAsKeyboardCommand as DelegateCommand)?.InvalidateCanExecute();
            (m?.OpenCommand as DelegateCommand)?.InvalidateCanExecute();
            (m?.MarkersCommand as DelegateCommand)?.InvalidateCanExecute();
            (m?.ArrowLeftCommand as DelegateCommand)?.InvalidateCanExecute();
            (m?.ArrowRightCommand as DelegateCommand)?.InvalidateCanExecute();
            (m?.ThemeLightCommand as DelegateCommand)?.InvalidateCanExecute();
            (m?.ThemeDarkCommand as DelegateCommand)?.InvalidateCanExecute();
            (m?.CloseAppCommand as DelegateCommand)?.InvalidateCanExecute();
            (m?.UpdateCheckCommand as DelegateCommand)?.InvalidateCanExecute();
            (m?.ShowDataSheetCommand as DelegateCommand)?.InvalidateCanExecute();
            (m?.AddAllSelectionsToDataSheet as DelegateCommand)?.InvalidateCanExecute();
        }

        /// <summary>
        /// The session view may raise PropertyChanged from worker threads, for example during the
        /// Stop and New tasks, so the handling is moved onto this window's dispatcher.
        /// </summary>
        private void _sessionv_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Only these four property names lead to any UI work; all other changes are
                // ignored.
                if (e.PropertyName == "NumberOfSamples" ||
                    e.PropertyName == "IsAutoRangeForAllDevicesEnabled" ||
                    e.PropertyName == "Window" ||
                    e.PropertyName == "DataMode")
                {
                    // Invoke is synchronous, so the calling thread waits until the commands have
                    // been re-queried.
                    this.Dispatcher.Invoke(() =>
                    {
                        var m = DataContext as MainWindowViewModel;

                        switch (e.PropertyName)
                        {
                            case "NumberOfSamples":
                                // A change in the number of samples also updates the elapsed time
                                // shown by the view model.
                                m.UpdateSessionElapsedTime();
                                InvalidateCommands();
                                break;
                            case "IsAutoRangeForAllDevicesEnabled":
                                (m?.EnableAutoRangeForAll as DelegateCommand)?.InvalidateCanExecute();
                                InvalidateCommands();
                                break;

                            case "DataMode":
                            case "Window":
                                InvalidateCommands();
                                break;
                        }
                    });
                }
            }
            catch (TaskCanceledException)
            {
            }
        }

        /// <summary>
        /// Mirrors the backstage's visibility into the view model and into the backstage's own
        /// view model whenever it appears or disappears.
        /// </summary>
        private void RadRibbonBackstage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var vm = DataContext as MainWindowViewModel;
            vm.BackstageIsEnabled = (bool)e.NewValue;
            ((sender as FrameworkElement).DataContext as ViewModels.MainWindowBackstage.MainWindowBackstageViewModel).IsEnabled = vm.BackstageIsEnabled;
        }

        /// <summary>
        /// Handlers for the custom caption buttons, which replace the standard title bar buttons.
        /// </summary>
        private void OnMinimizeButtonClick(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Switches between Maximized and Normal, then swaps the maximize and restore buttons to
        /// match.
        /// </summary>
        private void OnMaximizeRestoreButtonClick(object sender, RoutedEventArgs e)
        {
            if (this.WindowState == WindowState.Maximized)
            {
                this.WindowState = WindowState.Normal;
            }
            else
            {
                this.WindowState = WindowState.Maximized;
            }

            this.ChangeWindowStateButtons();
        }

        /// <summary>
        /// Goes through OnClosing, which may ask to save or cancel the close.
        /// </summary>
        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Does the same maximize and restore toggle as OnMaximizeRestoreButtonClick.
        /// </summary>
        private void RefreshMaximizeRestoreButton()
        {
            if (this.WindowState == WindowState.Maximized)
            {
                this.WindowState = WindowState.Normal;
            }
            else
            {
                this.WindowState = WindowState.Maximized;
            }

            this.ChangeWindowStateButtons();
        }

        /// <summary>
        /// The window handle exists from SourceInitialized on, so this is the earliest point at
        /// which the message hook can be added.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource hwndSource = PresentationSource.FromVisual(this) as HwndSource;

            hwndSource.AddHook(new HwndSourceHook(MainWindow.HookProc));
        }

        /// <summary>
        /// Handles WM_GETMINMAXINFO so that a maximized window fills the work area of its monitor
        /// instead of covering the taskbar. Every other message passes through untouched.
        /// </summary>
        public static IntPtr HookProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_GETMINMAXINFO)
            {
                // Copies the MINMAXINFO that Windows passes through lParam into a managed struct
                // so it can be edited.
                MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));

                IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);
                if (monitor != IntPtr.Zero)
                {
                    MONITORINFO monitorInfo = new MONITORINFO();
                    // GetMonitorInfo needs cbSize set to the structure's size before the call.
                    monitorInfo.cbSize = Marshal.SizeOf(typeof(MONITORINFO));
                    GetMonitorInfo(monitor, ref monitorInfo);
                    RECT rcWorkArea = monitorInfo.rcWork;
                    RECT rcMonitorArea = monitorInfo.rcMonitor;
                    // The position is relative to the monitor's top left corner. For rcMonitor
                    // (1920,0,3840,1080) and rcWork (1920,0,3840,1040), the position is (0,0) and
                    // the size is (1920,1040).
                    mmi.ptMaxPosition.X = Math.Abs(rcWorkArea.Left - rcMonitorArea.Left);
                    mmi.ptMaxPosition.Y = Math.Abs(rcWorkArea.Top - rcMonitorArea.Top);
                    mmi.ptMaxSize.X = Math.Abs(rcWorkArea.Right - rcWorkArea.Left);
                    mmi.ptMaxSize.Y = Math.Abs(rcWorkArea.Bottom - rcWorkArea.Top);
                }

                // Writes the edited struct back into the memory Windows reads; when no monitor was
                // found, the values are written back unchanged.
                Marshal.StructureToPtr(mmi, lParam, true);
            }

            // handled is left false, so normal processing of the message still runs after the
            // hook.
            return IntPtr.Zero;
        }

        /// <summary>
        /// Updates the caption buttons, then runs the license checks off the UI thread so the
        /// window stays responsive.
        /// </summary>
        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            this.ChangeWindowStateButtons();

            Task.Run(() =>
            {
                bool licenseIsOk = Shared.Instance().IsLicenseValid();
                if (licenseIsOk)
                {
                    // A valid license turns viewing mode off.
                    Shared.Instance().SetConfigViewingMode(false);
                }

                // Only when there is no valid license and viewing mode is off does the app try to
                // reactivate a stored license or ask for a new one.
                if (!licenseIsOk && !Shared.Instance().IsViewingMode)
                {
                    Task.Run(() =>
                    {
                        // The inner task waits half a second before it starts the reactivation.
                        Thread.Sleep(500);

                        var r = false;

                        var oldLicense = Shared.Instance().Config.OldLicense;
                        if (oldLicense.Length > 0)
                        {
                            OBRAZO.LicenseActivation.LicenseActivationStatus status;

                            using (var wt = new WaitCursor(true))
                            {
                                // Result blocks this worker thread, not the UI, until activation
                                // returns a status.
                                status = Shared.Instance().SetConfigLicenseAsync(oldLicense).Result;
                            }

                            // Only a not-found or in-use license leads to the ChangeLicense
                            // dialog; a silent server shows a message only, and any other status
                            // does nothing further.
                            switch (status)
                            {
                                case OBRAZO.LicenseActivation.LicenseActivationStatus.LicenseOk:
                                case OBRAZO.LicenseActivation.LicenseActivationStatus.LicenseAlreadyActivated:
                                    {
                                        Shared.Instance().SetConfigViewingMode(false);
                                    }
                                    break;
                                case OBRAZO.LicenseActivation.LicenseActivationStatus.LicenseNotFound:
                                case OBRAZO.LicenseActivation.LicenseActivationStatus.LicenseActivatedOnAnotherMachine:
                                    MessageBox.Show("Another computer is already using the license. You can continue to use MyoDAQ in Viewing Mode. Contact your OBRAZO sales representative to transfer the license to another computer.", "License Activation Error", MessageBoxButton.OK, MessageBoxImage.Error);
                                    r = true;
                                    break;
                                case OBRAZO.LicenseActivation.LicenseActivationStatus.ServerDidNotRespond:
                                    MessageBox.Show("The license server did not respond. Please try again later", "License Activation Error", MessageBoxButton.OK, MessageBoxImage.Error);
                                    break;
                            }
                        }
                        else
                        {
                            // With no stored license there is nothing to reactivate, so the
                            // license dialog is shown straight away.
                            r = true;
                        }

                        if (r)
                        {
                            // The dialog is created and shown modally on the UI thread.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                var clWindow = new ChangeLicense(false);
                                clWindow.ShowDialog();
                            });
                        }
                    });
                }
                else
                {
                    // With a valid license or in viewing mode, the startup update check runs two
                    // seconds later if the config asks for it.
                    if (Shared.Instance().Config.CheckServerAtStartup)
                    {
                        Task.Delay(2000).ContinueWith((t) =>
                        {
                            Shared.Instance().CallAutomaticSoftwareUpdateCheck(Shared.Instance().Config.License, null, "A", "YOUR-UPDATE-APP-ID");
                        });
                    }

                    Task.Delay(5000).ContinueWith((t) =>
                    {
                    });
                }
            });
        }

        /// <summary>
        /// An idle session closes with no question; otherwise the user chooses to save, to discard
        /// or to keep the window open.
        /// </summary>
        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (Shared.Instance().ActiveSessionView.DataModeIsIdle)
            {
                return;
            }

            var answCls = MessageBox.Show("Do you want to save before closing MyoDAQ?", "Close MyoDAQ", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
            if (answCls == MessageBoxResult.Cancel)
            {
                e.Cancel = true;
            }
            else
            {
                // OnClosing runs on the UI thread, so Invoke runs the lambda at once and e.Cancel
                // set inside it still takes effect.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Collection is ended by moving the session to None before any save.
                    if (Shared.Instance().ActiveSessionView.DataModeIsCollecting)
                    {
                        Shared.Instance().ActiveSessionView.SetDataMode(Shared.Instance().ActiveSessionView.DataMode, PELRETO.Flatbuffers.DataMode.None);
                    }

                    if (answCls == MessageBoxResult.Yes)
                    {
                        (DataContext as MainWindowViewModel)?.SaveCommand.Execute(null);

                        // A cancelled Save As leaves the session unnamed, and the window stays
                        // open so that the data can still be saved.
                        if (Shared.Instance().ActiveSessionView.FileName.Length == 0)
                        {
                            e.Cancel = true;
                            return;
                        }
                    }

                    // Both closing flags are set before the data sheet is closed.
                    Shared.Instance().ActiveSessionView.IsClosing = true;
                    Shared.Instance().IsClosing = true;

                    if (_dataSheetWindow != null)
                    {
                        _dataSheetWindow.Close();
                    }
                });
            }
        }

        /// <summary>
        /// Copies the ribbon backstage's visibility into the active session view whenever the
        /// application menu opens or closes.
        /// </summary>
        private void OnApplicationMenuOpenStateChanged(object sender, RadRoutedEventArgs e)
        {
            var isVisible = (sender as RadRibbonView).Backstage.IsVisible;

            Shared.Instance().ActiveSessionView.IsBackstageOpen = isVisible;
        }

        public void CloseBackstage()
        {
        }
    }
}
