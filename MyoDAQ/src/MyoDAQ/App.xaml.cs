/*
 * Enforces a single running instance with a named system mutex, and routes unhandled exceptions to
 * one handling path. That path covers the UI dispatcher, unobserved tasks and the AppDomain: it
 * sends an error log message to the engine, shows a modal ExceptionViewer, and then waits for the
 * send. It also switches the application between light and dark Telerik Windows11 palettes. The
 * constructor runs the single-instance check before InitializeComponent, so a second instance
 * shuts down without loading its XAML. SetTheme raises BeforeThemeChange, replaces the theme and
 * palette, calls RefreshNCArea on the main window, and then raises AfterThemeChange.
 */
using PELRETO;
using PELRETO.Flatbuffers;
using Google.FlatBuffers;
using System;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using OBRAZO.Config;
using MyoDAQ.Views;

using Telerik.Windows.Controls;
using OBRAZO;


namespace MyoDAQ
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Holds the single-instance mutex for the life of the process; keeping the reference in a
        /// static field stops the handle from being collected while the app runs. It stays null
        /// until CheckForAlreadyRunningApp first runs.
        /// </summary>
        static Mutex _appMutex = null;

        public App()
        {
            // Add common exception handling for UI, background, and general .NET exceptions
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            // The handlers are attached before the single-instance check, so an exception thrown
            // during the rest of construction already reaches LogUnhandledException.
            DispatcherUnhandledException += App_DispatcherUnhandledException;
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;

            // A true result means another process created the named mutex first, so this instance
            // only reports and exits.
            if (CheckForAlreadyRunningApp())
            {
                MessageBox.Show("MyoDAQ is already running.", "MyoDAQ", MessageBoxButton.OK, MessageBoxImage.Information);
                // Shutdown only requests the exit. The return skips InitializeComponent, the theme
                // setup and the Exit subscription, so a second instance never loads its XAML or
                // closes the shared engine.
                Current.Shutdown();
                return;
            }

            InitializeComponent();

            // Turns off the Windows theme for Telerik ribbon windows, so their chrome follows the
            // Telerik theme applied in SetTheme.
            RadRibbonWindow.IsWindowsThemeEnabled = false;
            IconSources.ChangeIconsSet(IconsSet.Modern);
            // The engine closes its files and devices when the program exits.
            Exit += (s, e) => Shared.Instance().CommStartup().Close();
        }
        /// <summary>
        /// Packs the exception into a LogMessage FlatBuffer and sends it as an AddToLog command,
        /// all on a thread-pool task so the caller is not blocked while building or sending. The
        /// returned task completes when SendCommand returns, and faults if packing or sending
        /// throws.
        /// </summary>
        private Task WriteExceptionToLogFileAsync(Exception e, String source)
        {
            return Task.Run(() =>
            {
                // Date uses the local time formatted with the current culture, and Source is the
                // handler name passed in by the caller.
                LogMessageT tempLog = new()
                {
                    Level = LogLevels.ERR,
                    Date = DateTime.Now.ToString(),
                    Source = source,
                    Message = e.Message,
                    Stacktrace = e.StackTrace
                };

                // The initial 2048-byte size is only a starting capacity; FlatBufferBuilder grows
                // its buffer when a long message or stack trace needs more room.
                FlatBufferBuilder fbb = new FlatBufferBuilder(2048);
                var offset = LogMessage.Pack(fbb, tempLog);
                // Finish must run before SizedByteArray, which returns just the finished bytes
                // rather than the whole backing buffer.
                fbb.Finish(offset.Value);

                var msgCbor = new Dahomey.Cbor.ObjectModel.CborObject();
                msgCbor.Add("cmd", "AddToLog");
                // The command name travels in the CBOR map, and the FlatBuffer goes alongside it
                // tagged with PELRETO_LOG_DATA as its data type.
                Shared.Instance().CommCall.SendCommand(msgCbor, null, false, fbb.SizedByteArray(), DATA_TYPES.PELRETO_LOG_DATA);
            });

        }
        /// <summary>
        /// Starts the log send first so it runs on the thread pool while the modal viewer is open.
        /// It then waits for the send and returns, so the caller can mark the exception handled.
        /// </summary>
        void LogUnhandledException(Exception e, string source)
        {
            Task logTask = WriteExceptionToLogFileAsync(e, source);


            // WPF windows must be created on the thread that owns them, and an exception can
            // arrive on any thread, so the viewer is always opened through the main thread.
            Stuff.InvokeOnMainThread(() =>  
            {
                new ExceptionViewer(e).ShowDialog();
            });
            

            // Waiting here keeps the log message from being lost if the process ends right after
            // the handler returns.
            logTask.Wait();
        }

        /// <summary>
        /// Fires when a faulted task with an unread exception is finalized, so it usually runs on
        /// the finalizer thread, some time after the failure.
        /// </summary>
        private void TaskScheduler_UnobservedTaskException(object? sender, UnobservedTaskExceptionEventArgs e)
        {
            LogUnhandledException(e.Exception, "TaskScheduler_UnobservedTaskException");
            // Marking the exception observed stops the runtime from escalating it further once
            // this handler returns.
            e.SetObserved();
        }

        /// <summary>
        /// Raised on the UI thread for exceptions thrown while the dispatcher processes work such
        /// as event handlers and bindings.
        /// </summary>
        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            LogUnhandledException(e.Exception, "App_DispatcherUnhandledException");
            // Setting Handled keeps the dispatcher running, so the application continues after the
            // viewer is closed instead of ending.
            e.Handled = true;
        }

        /// <summary>
        /// This event cannot cancel the failure: once the handler returns, the runtime still ends
        /// the process. Logging and the viewer are the last chance to record the exception.
        /// </summary>
        private void CurrentDomain_UnhandledException(object? sender, UnhandledExceptionEventArgs e)
        {
            LogUnhandledException(e.ExceptionObject as Exception, "CurrentDomain_UnhandledException");
        }



        /// <summary>
        /// Returns true only when another process already owns a mutex with this name. A repeat
        /// call in the same process sees a non-null field, keeps createdNew at true and returns
        /// false.
        /// </summary>
        public bool CheckForAlreadyRunningApp()
        {
            bool createdNew = true;

            if( _appMutex is null)
            {
                // With initiallyOwned set to true, the first process takes ownership. In any later
                // process the constructor reports createdNew as false, which becomes a true
                // result.
                _appMutex = new Mutex(true, "OBRAZO-MYODAQ-MUTEX", out createdNew);
            }
            return !createdNew;
        }

        /// <summary>
        /// Starts as Light and changes only through SetTheme, because Theme exposes no setter.
        /// </summary>
        UserConfig.Themes _theme = UserConfig.Themes.Light;
        public UserConfig.Themes Theme { get { return _theme; } }

        /// <summary>
        /// Subscribers can rely on BeforeThemeChange firing before the palette changes and
        /// AfterThemeChange firing after all palette values and the main window have been updated.
        /// </summary>
        public event EventHandler? BeforeThemeChange;
        public event EventHandler? AfterThemeChange;


        /// <summary>
        /// The switch handles Light, System and Dark; for any other value _theme still changes, but
        /// the theme and palette stay as they were.
        /// </summary>
        public void SetTheme(UserConfig.Themes t)
        {

            BeforeThemeChange?.Invoke(this, new EventArgs());

            _theme = t;

            switch (t)
            {
                // System is treated exactly like Light; the operating system setting is not read
                // here.
                case UserConfig.Themes.Light:
                case UserConfig.Themes.System:
                    // A new Windows11Theme object is assigned first, and the palette values are
                    // then overwritten by the helper below it.
                    StyleManager.ApplicationTheme = new Windows11Theme(Telerik.Windows.Controls.Windows11Palette.ColorVariation.Light);
                    ChangeLightThemeColors();
                    break;

                case UserConfig.Themes.Dark:
                    StyleManager.ApplicationTheme = new Windows11Theme(Telerik.Windows.Controls.Windows11Palette.ColorVariation.Dark);
                    ChangeDarkThemeColors();
                    break;
            }

            (App.Current.MainWindow as MainWindow)?.RefreshNCArea();

            // Raised on every call, even when t equals the current theme.
            AfterThemeChange?.Invoke(this, new EventArgs());
        }


        /// <summary>
        /// Like Telerik https://docs.telerik.com/devtools/wpf/controls/radrichtextbox/themes-and-styling/selecting-theme-tools#light-theme
        /// </summary>
        private void ChangeLightThemeColors()
        {
            // Six hex digits of RGB with no alpha; the four accent values at the end prefix an
            // alpha byte to it.
            var accentColor = "546b73";

            // Each string is ARGB: the first two hex digits are alpha, so E4 means 228 of 255,
            // about 89% opaque black text.
            Telerik.Windows.Controls.Windows11Palette.Palette.PrimaryForegroundColor = (Color)ColorConverter.ConvertFromString("#E4000000");
            Telerik.Windows.Controls.Windows11Palette.Palette.SecondaryForegroundColor = (Color)ColorConverter.ConvertFromString("#C4000000");
            Telerik.Windows.Controls.Windows11Palette.Palette.TertiaryForegroundColor = (Color)ColorConverter.ConvertFromString("#72000000");
            Telerik.Windows.Controls.Windows11Palette.Palette.DisabledForegroundColor = (Color)ColorConverter.ConvertFromString("#FF000000");
            Telerik.Windows.Controls.Windows11Palette.Palette.AccentControlForegroundColor = (Color)ColorConverter.ConvertFromString("#FFFFFFFF");
            Telerik.Windows.Controls.Windows11Palette.Palette.IconColor = (Color)ColorConverter.ConvertFromString("#E4000000");
            Telerik.Windows.Controls.Windows11Palette.Palette.IconSecondaryColor = (Color)ColorConverter.ConvertFromString("#9B000000");
            Telerik.Windows.Controls.Windows11Palette.Palette.PrimaryBackgroundColor = (Color)ColorConverter.ConvertFromString("#B3FFFFFF");
            Telerik.Windows.Controls.Windows11Palette.Palette.PrimarySolidBackgroundColor = (Color)ColorConverter.ConvertFromString("#FFFFFFFF");
            Telerik.Windows.Controls.Windows11Palette.Palette.SecondaryBackgroundColor = (Color)ColorConverter.ConvertFromString("#FFEEEEEE");
            Telerik.Windows.Controls.Windows11Palette.Palette.TertiaryBackgroundColor = (Color)ColorConverter.ConvertFromString("#FFF9F9F9");
            Telerik.Windows.Controls.Windows11Palette.Palette.TertiarySmokeBackgroundColor = (Color)ColorConverter.ConvertFromString("#4D000000");
            Telerik.Windows.Controls.Windows11Palette.Palette.SubtleColor = (Color)ColorConverter.ConvertFromString("#0A000000");
            Telerik.Windows.Controls.Windows11Palette.Palette.SubtleSecondaryColor = (Color)ColorConverter.ConvertFromString("#06000000");
            Telerik.Windows.Controls.Windows11Palette.Palette.AlternativeColor = (Color)ColorConverter.ConvertFromString("#FFF3F3F3");
            Telerik.Windows.Controls.Windows11Palette.Palette.OverlayColor = (Color)ColorConverter.ConvertFromString("#FFFBFBFB");
            Telerik.Windows.Controls.Windows11Palette.Palette.PrimaryBorderColor = (Color)ColorConverter.ConvertFromString("#0F000000");
            Telerik.Windows.Controls.Windows11Palette.Palette.PrimarySolidBorderColor = (Color)ColorConverter.ConvertFromString("#FFECECEC");
            Telerik.Windows.Controls.Windows11Palette.Palette.SecondaryBorderColor = (Color)ColorConverter.ConvertFromString("#29000000");
            Telerik.Windows.Controls.Windows11Palette.Palette.TertiaryBorderColor = (Color)ColorConverter.ConvertFromString("#FFEBEBEB");
            Telerik.Windows.Controls.Windows11Palette.Palette.ButtonBorderGradientStop1Color = (Color)ColorConverter.ConvertFromString("#0E000000");
            Telerik.Windows.Controls.Windows11Palette.Palette.ButtonBorderGradientStop2Color = (Color)ColorConverter.ConvertFromString("#29000000");
            Telerik.Windows.Controls.Windows11Palette.Palette.InputBorderGradientStop1Color = (Color)ColorConverter.ConvertFromString("#0F000000");
            Telerik.Windows.Controls.Windows11Palette.Palette.InputBorderGradientStop2Color = (Color)ColorConverter.ConvertFromString("#72000000");
            Telerik.Windows.Controls.Windows11Palette.Palette.AccentControlBorderGradientStop1Color = (Color)ColorConverter.ConvertFromString("#14FFFFFF");
            Telerik.Windows.Controls.Windows11Palette.Palette.AccentControlBorderGradientStop2Color = (Color)ColorConverter.ConvertFromString("#66000000");
            Telerik.Windows.Controls.Windows11Palette.Palette.FocusColor = (Color)ColorConverter.ConvertFromString("#E4000000");
            Telerik.Windows.Controls.Windows11Palette.Palette.FocusInnerColor = (Color)ColorConverter.ConvertFromString("#B3FFFFFF");
            Telerik.Windows.Controls.Windows11Palette.Palette.MouseOverBackgroundColor = (Color)ColorConverter.ConvertFromString("#B3F9F9F9");
            Telerik.Windows.Controls.Windows11Palette.Palette.MouseOverBorderGradientStop1Color = (Color)ColorConverter.ConvertFromString("#0F000000");
            Telerik.Windows.Controls.Windows11Palette.Palette.MouseOverBorderGradientStop2Color = (Color)ColorConverter.ConvertFromString("#71000000");
            Telerik.Windows.Controls.Windows11Palette.Palette.PressedBackgroundColor = (Color)ColorConverter.ConvertFromString("#4DF9F9F9");
            Telerik.Windows.Controls.Windows11Palette.Palette.SelectedColor = (Color)ColorConverter.ConvertFromString("#0A000000");
            Telerik.Windows.Controls.Windows11Palette.Palette.SelectedMouseOverColor = (Color)ColorConverter.ConvertFromString("#06000000");
            Telerik.Windows.Controls.Windows11Palette.Palette.SelectedUnfocusedColor = (Color)ColorConverter.ConvertFromString("#FFD9D9D9");
            Telerik.Windows.Controls.Windows11Palette.Palette.StrokeColor = (Color)ColorConverter.ConvertFromString("#FFC4C4C4");
            Telerik.Windows.Controls.Windows11Palette.Palette.ReadOnlyBackgroundColor = (Color)ColorConverter.ConvertFromString("#E6F6F6F6");
            Telerik.Windows.Controls.Windows11Palette.Palette.ReadOnlyBorderColor = (Color)ColorConverter.ConvertFromString("#FFEBEBEB");
            Telerik.Windows.Controls.Windows11Palette.Palette.DisabledBackgroundColor = (Color)ColorConverter.ConvertFromString("#4DF9F9F9");
            Telerik.Windows.Controls.Windows11Palette.Palette.DisabledBorderColor = (Color)ColorConverter.ConvertFromString("#0F000000");
            Telerik.Windows.Controls.Windows11Palette.Palette.ValidationColor = (Color)ColorConverter.ConvertFromString("#FFC42B1C");
            // Alpha FF makes the base accent fully opaque, for example "#FF546b73".
            Telerik.Windows.Controls.Windows11Palette.Palette.AccentColor = (Color)ColorConverter.ConvertFromString("#FF" + accentColor);
            // The alpha prefixes give the hover, pressed and selected states lighter strengths of
            // the same hue: B2 is 178 of 255 (about 70%), cc is 204 (80%), and e5 is 229 (about
            // 90%).
            Telerik.Windows.Controls.Windows11Palette.Palette.AccentMouseOverColor = (Color)ColorConverter.ConvertFromString("#B2" + accentColor);
            Telerik.Windows.Controls.Windows11Palette.Palette.AccentPressedColor = (Color)ColorConverter.ConvertFromString("#cc" + accentColor);
            Telerik.Windows.Controls.Windows11Palette.Palette.AccentSelectedColor = (Color)ColorConverter.ConvertFromString("#e5" + accentColor);
            // Opacities are fractions from 0 to 1, applied to disabled and read-only controls
            // rather than to colors.
            Telerik.Windows.Controls.Windows11Palette.Palette.DisabledOpacity = 0.36;
            Telerik.Windows.Controls.Windows11Palette.Palette.ReadOnlyOpacity = 0.61;
        }

        /// <summary>
        /// Customized from Telerik https://docs.telerik.com/devtools/wpf/controls/radrichtextbox/themes-and-styling/selecting-theme-tools#dark-theme
        /// </summary>
        private void ChangeDarkThemeColors()
        {
            // Dark-mode accent RGB, combined with the same four alpha prefixes as in the light
            // palette.
            var accentColor = "dfedf2";
            // The dark palette sets the same properties as the light one. This means switching
            // back and forth never leaves a value from the other theme behind.
            Telerik.Windows.Controls.Windows11Palette.Palette.PrimaryForegroundColor = (Color)ColorConverter.ConvertFromString("#FFFFFFFF");
            Telerik.Windows.Controls.Windows11Palette.Palette.SecondaryForegroundColor = (Color)ColorConverter.ConvertFromString("#C8FFFFFF");
            Telerik.Windows.Controls.Windows11Palette.Palette.TertiaryForegroundColor = (Color)ColorConverter.ConvertFromString("#8BFFFFFF");
            Telerik.Windows.Controls.Windows11Palette.Palette.DisabledForegroundColor = (Color)ColorConverter.ConvertFromString("#FFFFFFFF");
            Telerik.Windows.Controls.Windows11Palette.Palette.AccentControlForegroundColor = (Color)ColorConverter.ConvertFromString("#FF000000");
            Telerik.Windows.Controls.Windows11Palette.Palette.IconColor = (Color)ColorConverter.ConvertFromString("#FFFFFFFF");
            Telerik.Windows.Controls.Windows11Palette.Palette.IconSecondaryColor = (Color)ColorConverter.ConvertFromString("#C8FFFFFF");
            Telerik.Windows.Controls.Windows11Palette.Palette.PrimaryBackgroundColor = (Color)ColorConverter.ConvertFromString("#0FFFFFFF");
            Telerik.Windows.Controls.Windows11Palette.Palette.PrimarySolidBackgroundColor = (Color)ColorConverter.ConvertFromString("#FF1E1E1E");
            Telerik.Windows.Controls.Windows11Palette.Palette.SecondaryBackgroundColor = (Color)ColorConverter.ConvertFromString("#FF1C1C1C");
            Telerik.Windows.Controls.Windows11Palette.Palette.TertiaryBackgroundColor = (Color)ColorConverter.ConvertFromString("#FF282828");
            Telerik.Windows.Controls.Windows11Palette.Palette.TertiarySmokeBackgroundColor = (Color)ColorConverter.ConvertFromString("#4D000000");
            Telerik.Windows.Controls.Windows11Palette.Palette.SubtleColor = (Color)ColorConverter.ConvertFromString("#0FFFFFFF");
            Telerik.Windows.Controls.Windows11Palette.Palette.SubtleSecondaryColor = (Color)ColorConverter.ConvertFromString("#0BFFFFFF");
            Telerik.Windows.Controls.Windows11Palette.Palette.AlternativeColor = (Color)ColorConverter.ConvertFromString("#FF202020");
            Telerik.Windows.Controls.Windows11Palette.Palette.OverlayColor = (Color)ColorConverter.ConvertFromString("#FF2D2D2D");
            Telerik.Windows.Controls.Windows11Palette.Palette.PrimaryBorderColor = (Color)ColorConverter.ConvertFromString("#12FFFFFF");
            Telerik.Windows.Controls.Windows11Palette.Palette.PrimarySolidBorderColor = (Color)ColorConverter.ConvertFromString("#FF2C2C2C");
            Telerik.Windows.Controls.Windows11Palette.Palette.SecondaryBorderColor = (Color)ColorConverter.ConvertFromString("#18FFFFFF");
            Telerik.Windows.Controls.Windows11Palette.Palette.TertiaryBorderColor = (Color)ColorConverter.ConvertFromString("#FF262626");
            Telerik.Windows.Controls.Windows11Palette.Palette.ButtonBorderGradientStop1Color = (Color)ColorConverter.ConvertFromString("#17FFFFFF");
            Telerik.Windows.Controls.Windows11Palette.Palette.ButtonBorderGradientStop2Color = (Color)ColorConverter.ConvertFromString("#11FFFFFF");
            Telerik.Windows.Controls.Windows11Palette.Palette.InputBorderGradientStop1Color = (Color)ColorConverter.ConvertFromString("#14FFFFFF");
            Telerik.Windows.Controls.Windows11Palette.Palette.InputBorderGradientStop2Color = (Color)ColorConverter.ConvertFromString("#8AFFFFFF");
            Telerik.Windows.Controls.Windows11Palette.Palette.AccentControlBorderGradientStop1Color = (Color)ColorConverter.ConvertFromString("#14FFFFFF");
            Telerik.Windows.Controls.Windows11Palette.Palette.AccentControlBorderGradientStop2Color = (Color)ColorConverter.ConvertFromString("#23000000");
            Telerik.Windows.Controls.Windows11Palette.Palette.FocusColor = (Color)ColorConverter.ConvertFromString("#FFFFFFFF");
            Telerik.Windows.Controls.Windows11Palette.Palette.FocusInnerColor = (Color)ColorConverter.ConvertFromString("#B3000000");
            Telerik.Windows.Controls.Windows11Palette.Palette.MouseOverBackgroundColor = (Color)ColorConverter.ConvertFromString("#15FFFFFF");
            Telerik.Windows.Controls.Windows11Palette.Palette.MouseOverBorderGradientStop1Color = (Color)ColorConverter.ConvertFromString("#14FFFFFF");
            Telerik.Windows.Controls.Windows11Palette.Palette.MouseOverBorderGradientStop2Color = (Color)ColorConverter.ConvertFromString("#8AFFFFFF");
            Telerik.Windows.Controls.Windows11Palette.Palette.PressedBackgroundColor = (Color)ColorConverter.ConvertFromString("#08FFFFFF");
            Telerik.Windows.Controls.Windows11Palette.Palette.SelectedColor = (Color)ColorConverter.ConvertFromString("#0FFFFFFF");
            Telerik.Windows.Controls.Windows11Palette.Palette.SelectedMouseOverColor = (Color)ColorConverter.ConvertFromString("#0BFFFFFF");
            Telerik.Windows.Controls.Windows11Palette.Palette.SelectedUnfocusedColor = (Color)ColorConverter.ConvertFromString("#FF404040");
            Telerik.Windows.Controls.Windows11Palette.Palette.StrokeColor = (Color)ColorConverter.ConvertFromString("#FF313131");
            Telerik.Windows.Controls.Windows11Palette.Palette.ReadOnlyBackgroundColor = (Color)ColorConverter.ConvertFromString("#08FFFFFF");
            Telerik.Windows.Controls.Windows11Palette.Palette.ReadOnlyBorderColor = (Color)ColorConverter.ConvertFromString("#FF1C1C1C");
            Telerik.Windows.Controls.Windows11Palette.Palette.DisabledBackgroundColor = (Color)ColorConverter.ConvertFromString("#0BFFFFFF");
            Telerik.Windows.Controls.Windows11Palette.Palette.DisabledBorderColor = (Color)ColorConverter.ConvertFromString("#12FFFFFF");
            Telerik.Windows.Controls.Windows11Palette.Palette.ValidationColor = (Color)ColorConverter.ConvertFromString("#FFFF99A4");
            Telerik.Windows.Controls.Windows11Palette.Palette.AccentColor = (Color)ColorConverter.ConvertFromString("#FF" + accentColor);
            Telerik.Windows.Controls.Windows11Palette.Palette.AccentMouseOverColor = (Color)ColorConverter.ConvertFromString("#B2" + accentColor);
            Telerik.Windows.Controls.Windows11Palette.Palette.AccentPressedColor = (Color)ColorConverter.ConvertFromString("#cc" + accentColor);
            Telerik.Windows.Controls.Windows11Palette.Palette.AccentSelectedColor = (Color)ColorConverter.ConvertFromString("#e5" + accentColor);
            Telerik.Windows.Controls.Windows11Palette.Palette.DisabledOpacity = 0.36;
            // Read-only controls are more opaque here (0.79) than in the light palette (0.61).
            Telerik.Windows.Controls.Windows11Palette.Palette.ReadOnlyOpacity = 0.79;
        }

    }
}
