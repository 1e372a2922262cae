using System.Collections.Generic;
using System.Windows.Input;
using MyoDAQ.ViewModels;
using OBRAZO;

namespace MyoDAQ
{
    /// <summary>
    /// DataContext of the main window. The window runs InitModels before InitializeComponent, so
    /// WindowSliderViewModel and RibbonSetupMainViewModel exist before the XAML binds to them.
    /// </summary>
    public class MainWindowViewModel : NotifyPropertyChanged
    {
        private bool _isBackstageOpen;

        public List<MainWindow_DevicesViewModel> Devices { get; set; }

        public ICommand StartCommand { get; set; }
        public ICommand PauseCommand { get; set; }
        public ICommand StopCommand { get; set; }
        public ICommand AddMarkerCommand { get; set; }
        public ICommand ShowDataSheetCommand { get; set; }
        public ICommand AddAllSelectionsToDataSheet { get; set; }
        public ICommand NewTraceCommand { get; set; }
        public ICommand CloseAppCommand { get; set; }
        public ICommand AboutCommand { get; set; }
        public ICommand UpdateCheckCommand { get; set; }
        public ICommand SystemInfoCommand { get; set; }
        public ICommand ThemeLightCommand { get; set; }
        public ICommand ThemeDarkCommand { get; set; }
        public ICommand OpenCommand { get; set; }
        public ICommand SaveAsCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand SaveAsKeyboardCommand { get; set; }
        public ICommand CloseCommand { get; set; }
        public ICommand MarkersCommand { get; set; }
        public ICommand ArrowLeftCommand { get; set; }
        public ICommand ArrowRightCommand { get; set; }
        public ICommand BeginningOfTime { get; set; }
        public ICommand EndOfTime { get; set; }
        public ICommand EnableAutoRangeForAll { get; set; }
        public ICommand OpenBackstage { get; set; }
        public ICommand CompleteOverviewTraceCommand { get; set; }

        public SampleRateViewModel SampleRates { get; set; }

        public WindowSliderViewModel WindowSliderViewModel { get; private set; }

        public ViewModels.MainWindowRibbonSetup.MainViewModel RibbonSetupMainViewModel { get; private set; }

        /// <summary>
        /// Follows the backstage's visibility (set by the window when the backstage appears or
        /// disappears).
        /// </summary>
        public bool BackstageIsEnabled { get; set; }

        /// <summary>
        /// Bound two-way to the ribbon's backstage, so setting it false closes the backstage.
        /// </summary>
        public bool IsBackstageOpen
        {
            get { return _isBackstageOpen; }
            set
            {
                if (_isBackstageOpen != value)
                {
                    _isBackstageOpen = value;
                    OnNotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The recorded time of the active session, shown in the ribbon.
        /// </summary>
        public string SessionElapsedTime => OBRAZO.Config.Shared.Instance().ActiveSessionView.ElapsedTimeSpanString;

        public void InitModels()
        {
            WindowSliderViewModel = new WindowSliderViewModel();
            RibbonSetupMainViewModel = ViewModels.MainWindowRibbonSetup.MainViewModel.Create();
        }

        /// <summary>
        /// Called when the session's number of samples changes.
        /// </summary>
        public void UpdateSessionElapsedTime()
        {
            OnNotifyPropertyChanged(nameof(SessionElapsedTime));
        }
    }
}
