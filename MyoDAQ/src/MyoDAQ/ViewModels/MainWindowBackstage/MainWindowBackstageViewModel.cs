/*
 * Presents the active session's state as display strings (data mode, product and version, file
 * name, start time, elapsed time) and keeps a map of Device objects rebuilt from the session's
 * shared data. It watches three sources: the shared configuration, to follow a replaced
 * SessionData; the current SessionData, for device, trace type and refresh changes; and the active
 * session view, for mode, file and time changes. Each handler either re-raises the matching
 * properties or calls RefreshDevices. The session view is taken once at construction, and
 * DoDispose detaches every handler.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using OBRAZO;
using MyoDAQ.BackstageViews.RecentFiles;
using PELRETO.Flatbuffers;
using OBRAZO.Config;
namespace MyoDAQ.ViewModels.MainWindowBackstage
{
    public class MainWindowBackstageViewModel : NotifyPropertyChanged
    {
        public RecentFilesModel RecentFilesViewModel { get; } = new RecentFilesModel(10, true);

        bool _isEnabled;

        OBRAZO.Config.Shared _shared = OBRAZO.Config.Shared.Instance();

        /// <summary>
        /// Read once here; nothing in this class re-reads ActiveSessionView, so its handler stays
        /// on this instance for the object's life.
        /// </summary>
        OBRAZO.Session.SessionView _asv = OBRAZO.Config.Shared.Instance().ActiveSessionView;

        /// <summary>
        /// Replaced in shared_PropertyChanged when the shared configuration raises SessionData, and
        /// the handler subscription moves to the new instance with it.
        /// </summary>
        SessionSharedData _ssd = OBRAZO.Config.Shared.Instance().SessionData;

        /// <summary>
        /// Holds the Devices map that RefreshDevices clears and refills; the Devices property
        /// exposes its values.
        /// </summary>
        OBRAZO.Utils.SerializedData<MainWindowBackStageSettings> _settings;

        public MainWindowBackstageViewModel()
        {
            // Created and loaded before any event subscription, because every handler can reach
            // RefreshDevices, which reads _settings.Data.
            _settings = new OBRAZO.Utils.SerializedData<MainWindowBackStageSettings>()
            {
                DataDir = OBRAZO.Config.Shared.Instance().SessionDir,
                FileName = $"{nameof(MainWindowBackStageSettings)}.json",
                SerializationIsEnabled = false,
            };

            _settings.Load();

            _ssd.PropertyChanged += _ssd_PropertyChanged;

            _asv.PropertyChanged += _asv_PropertyChanged;

            OBRAZO.Config.Shared.Instance().PropertyChanged += shared_PropertyChanged;
        }

        private void shared_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only a replaced SessionData matters here. The old instance is detached before the
            // new one is attached, so events from the discarded data no longer trigger refreshes,
            // and the device map is then rebuilt from the new data.
            if (e.PropertyName == nameof(OBRAZO.Config.Shared.SessionData))
            {

                if (_ssd is not null)
                {
                    _ssd.PropertyChanged -= _ssd_PropertyChanged;
                }

                _ssd = OBRAZO.Config.Shared.Instance().SessionData;

                _ssd.PropertyChanged += _ssd_PropertyChanged;

                RefreshDevices();

            }
        }

        private void _ssd_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Device list, trace type and "DeviceInfo" changes, destruction of the session data
            // and the "_Refresh" signal all lead to the same full rebuild of the device map.
            if (e.PropertyName == nameof(SessionSharedData.Devices)
                || e.PropertyName == nameof(SessionSharedData.TraceTypes)
                || e.PropertyName == "DeviceInfo"
                )
            {
                RefreshDevices();

            }
            else if (e.PropertyName == nameof(SessionSharedData.Destroyed))
            {
                RefreshDevices();
            }
            else if (e.PropertyName == "_Refresh")
            {
                RefreshDevices();
            }
        }
        private void _asv_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Maps each session view change to the properties that read it; a DataMode change also
            // alters the combined ProgramAndDataMode text, so both are raised.
            if (e.PropertyName == nameof(OBRAZO.Session.SessionView.DataMode))
            {
                OnNotifyPropertyChanged(nameof(DataMode));
                OnNotifyPropertyChanged(nameof(ProgramAndDataMode));
            }
            else if (e.PropertyName == nameof(OBRAZO.Session.SessionView.FileName))
            {
                OnNotifyPropertyChanged(nameof(Filename));
            }
            else if (e.PropertyName == nameof(OBRAZO.Session.SessionView.ElapsedTimeSpanString))
            {
                OnNotifyPropertyChanged(nameof(TotalTime));

            }
            else if (e.PropertyName == nameof(OBRAZO.Session.SessionView.StartDateTime))
            {
                OnNotifyPropertyChanged(nameof(StartDateTime));
            }
        }
        /// <summary>
        /// Detaches the three handlers attached in the constructor or in shared_PropertyChanged
        /// before the base disposal runs; _ssd is checked for null first.
        /// </summary>
        protected override void DoDispose(bool isDisposing)
        {
            if (isDisposing)
            {
                if (_ssd is not null)
                {
                    _ssd.PropertyChanged -= _ssd_PropertyChanged;
                }

                _asv.PropertyChanged -= _asv_PropertyChanged;

                OBRAZO.Config.Shared.Instance().PropertyChanged -= shared_PropertyChanged;


            }
            base.DoDispose(isDisposing);
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;

                    // Only enabling re-raises the mode texts and rebuilds the devices; disabling
                    // raises IsEnabled alone.
                    if (_isEnabled)
                    {
                        OnNotifyPropertyChanged(nameof(DataMode));
                        OnNotifyPropertyChanged(nameof(ProgramAndDataMode));
                        RefreshDevices();
                    }

                    OnNotifyPropertyChanged(nameof(IsEnabled));
                }
            }
        }

        public string DataMode
        {
            get
            {
                // Pause gives "Pause", Record gives "Started" and Stop gives "Viewing". Idle gives
                // "Viewing mode" or "Idle", depending on the shared IsViewingMode flag. Any other
                // value falls through to an empty string.
                switch (_asv.DataMode)
                {
                    case PELRETO.Flatbuffers.DataMode.Pause:
                        return "Pause";
                    case PELRETO.Flatbuffers.DataMode.Record:
                        return "Started";
                    case PELRETO.Flatbuffers.DataMode.Idle:
                        return OBRAZO.Config.Shared.Instance().IsViewingMode ? "Viewing mode" : "Idle";
                    case PELRETO.Flatbuffers.DataMode.Stop:
                        return "Viewing";
                }
                return "";
            }
        }
        public string ProgramAndDataMode
        {
            get
            {
                // Recomputed on each read, e.g. "<name> version <version> - Started" while
                // recording.
                return $"{OBRAZO.Config.Shared.Instance().ProductInformation.Name} version {OBRAZO.Config.Shared.Instance().ProductInformation.Version} - {DataMode}";
            }
        }
        public string StartDateTime
        {
            get
            {
                // "F" is the full date and long time pattern of the current culture, so the text
                // follows the user's locale.
                return _asv.StartDateTime.ToString("F");
            }
        }
        public string TotalTime
        {
            get
            {
                return _asv.ElapsedTimeSpanString;
            }
        }
        public string Filename
        {
            get
            {
                return _asv.FileName;
            }
            set
            {
                // The session view changes only when BeginUpdate returns true, and EndUpdate is
                // called after the change is raised. A FileName event from the session view can
                // raise Filename a second time through _asv_PropertyChanged.
                if (BeginUpdate("Filename"))
                {
                    _asv.FileName = value;
                    OnNotifyPropertyChanged(nameof(Filename));
                    EndUpdate(nameof(Filename));
                }
            }
        }

        /// <summary>
        /// Returns a new array on each read, a snapshot of the map's values at that moment.
        /// </summary>
        public Device[] Devices => _settings.Data.Devices.Values.ToArray();

        /// <summary>
        /// Refills the map with one Device per device of the session, each refreshed so that it
        /// builds its Channels, and raises Devices.
        /// </summary>
        public void RefreshDevices()
        {
            // The map is emptied first, then filled with one Device per key while a
            // SessionDataLock is held.
            _settings.Data.Devices.Clear();
            using (var l = new SessionDataLock())
            {
                foreach (var id in l.D.Devices.Keys)
                {
                    var d = new Device() { DeviceId = id };
                    d.Refresh();
                    _settings.Data.Devices[id] = d;
                }
            }
            // Raised once, after every device is in the map and the lock is released.
            OnNotifyPropertyChanged(nameof(Devices));
        }
    }
}
