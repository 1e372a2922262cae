/*
 * Keeps the recently opened files list in RecentFiles.json in the local data directory and gives
 * each entry commands to open it, show it in Explorer, copy its path or folder, or remove it.
 * Entries can be opened only while the active session view's data mode is idle. The static
 * AddEntry adds a file through a short-lived model that does not listen, saves the list at once,
 * and then raises "_RecentFilesChanged_" on the active session view. Every listening model then
 * reloads from disk. The user control binds to a listening model holding 10 entries.
 */
using OBRAZO.Config;
using OBRAZO.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace MyoDAQ.BackstageViews.RecentFiles
{
    public class RecentFilesModel : OBRAZO.NotifyPropertyChanged
    {
        /// <summary>
        /// Holds the list together with the file it loads from and saves to; it is also the lock
        /// object for every edit to the list.
        /// </summary>
        private SerializedData<ObservableCollection<RecentFilesEntryModel>> _recentFiles;
        private int _maxEntries;
        private bool _refreshWhenActiveSessionViewChanges;

        public RecentFilesModel(int maxEntries = 10, bool refreshWhenActiveSessionViewChanges = true)
        {
            _recentFiles = new SerializedData<ObservableCollection<RecentFilesEntryModel>>() { DataDir = OBRAZO.Config.Shared.Instance().LocalDataDir, FileName = "RecentFiles.json" };
            _maxEntries = maxEntries;
            _refreshWhenActiveSessionViewChanges = refreshWhenActiveSessionViewChanges;
            // Only listening instances subscribe, and DoDispose checks the same flag to
            // unsubscribe.
            if (refreshWhenActiveSessionViewChanges)
                OBRAZO.Config.Shared.Instance().ActiveSessionView.PropertyChanged += ActiveSessionView_PropertyChanged;
            // Loads without raising a change, since nothing can be bound during construction.
            Refresh(false);
        }

        public ObservableCollection<RecentFilesEntryModel> RecentFiles => _recentFiles.Data;
        public int MaxEntries => _maxEntries;

        private void ActiveSessionView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // This name is raised by AddEntryInternal, so a listening model reloads from disk and
            // picks up entries that another instance saved.
            if (e.PropertyName == "_RecentFilesChanged_")
            {
                Refresh(true);
            }
            else if (e.PropertyName == nameof(OBRAZO.Session.SessionView.DataMode))
            {
                // When the data mode changes, each entry's availability follows idle, and
                // CanExecute is re-queried so the Open buttons enable or disable.
                lock (_recentFiles)
                {
                    bool isIdle = OBRAZO.Config.Shared.Instance().ActiveSessionView.DataModeIsIdle;
                    foreach (RecentFilesEntryModel entry in _recentFiles.Data)
                    {
                        entry.IsAvailable = isIdle;
                    }
                    InvalidateCommands();
                }
            }
        }

        private void Refresh(bool notify = true)
        {
            lock (_recentFiles)
            {
                bool isIdle = OBRAZO.Config.Shared.Instance().ActiveSessionView.DataModeIsIdle;
                // Entries read from JSON carry no commands, because those properties are
                // JsonIgnore'd, so every loaded entry gets them again below.
                _recentFiles.Load();
                foreach (RecentFilesEntryModel entry in _recentFiles.Data)
                {
                    AddCommandsToEntry(entry);
                    entry.IsAvailable = isIdle;
                }
            }

            // Lets bindings re-read RecentFiles after a reload.
            if (notify)
                OnNotifyPropertyChanged(nameof(RecentFiles));
        }

        /// <summary>
        /// Example: a list of 10 without this path grows to 11 on insert and drops its oldest
        /// entry, ending at 10. If the path is already at position 4, that entry moves to the front
        /// and the count stays the same.
        /// </summary>
        public static void AddEntry(string filePath, DateTime lastOpened)
        {
            using (RecentFilesModel model = new RecentFilesModel(10, false))
            {
                model.AddEntryInternal(filePath, lastOpened);
            }
        }

        internal void AddEntryInternal(string filePath, DateTime lastOpened)
        {
            lock (_recentFiles)
            {
                // Iterates a copy so Remove does not change the collection being enumerated; every
                // entry with an exactly equal path string is dropped.
                foreach (RecentFilesEntryModel entry in _recentFiles.Data.ToList())
                {
                    if (entry.CompletePathAndFileName == filePath)
                        _recentFiles.Data.Remove(entry);
                }

                RecentFilesEntryModel recent = new RecentFilesEntryModel() { CompletePathAndFileName = filePath, LastOpenedDateTime = lastOpened };
                AddCommandsToEntry(recent);
                recent.IsAvailable = OBRAZO.Config.Shared.Instance().ActiveSessionView.DataModeIsIdle;
                // Index 0 keeps the newest entry first.
                _recentFiles.Data.Insert(0, recent);
                // The oldest entries beyond the maximum drop off the end of the list.
                while (_recentFiles.Data.Count > _maxEntries)
                    _recentFiles.Data.RemoveAt(_maxEntries);
                // Writes the list at once, so the instances that reload it on the notification
                // afterwards, raised outside the lock, read the new entry.
                _recentFiles.SetDirty(saveNow: true);
            }
            // Each listening model handles this in ActiveSessionView_PropertyChanged by reloading.
            OBRAZO.Config.Shared.Instance().ActiveSessionView.Notify("_RecentFilesChanged_");
        }

        /// <summary>
        /// The commands capture the entry and this model, so Remove acts on this instance's list.
        /// </summary>
        private void AddCommandsToEntry(RecentFilesEntryModel e)
        {
            e.OpenFileCommand = new DelegateCommand((object o) =>
            {
                // For a missing file the user is offered removal through the entry's own remove
                // command instead of a load.
                if (!File.Exists(e.CompletePathAndFileName))
                {
                    if (MessageBox.Show(e.FileName + " does not exist. Do you want to delete this entry?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        e.RemoveEntryCommand.Execute(null);
                    }
                }
                else
                {
                  OBRAZO.Config.Shared.Instance().ActiveSessionView.LoadFile(e.CompletePathAndFileName);

                  // Closes the backstage when the main window's DataContext is a
                  // MainWindowViewModel.
                  MainWindowViewModel? vm = Application.Current.MainWindow.DataContext as MainWindowViewModel;
                  if(vm != null)
                    vm.IsBackstageOpen = false;
                }
            }, (object o) => e.IsAvailable);

            e.OpenFolderCommand = new DelegateCommand((object o) =>
            {
                // The /select switch with a quoted path opens the containing folder with the file
                // highlighted.
                System.Diagnostics.Process.Start("explorer.exe", "/select,\"" + e.CompletePathAndFileName + "\"");
            });

            e.CopyPathAndFileNameCommand = new DelegateCommand((object o) =>
            {
                Clipboard.SetText(e.CompletePathAndFileName);
            });

            e.CopyPathToFolderCommand = new DelegateCommand((object o) =>
            {
                Clipboard.SetText(e.FilePath);
            });

            e.RemoveEntryCommand = new DelegateCommand((object o) =>
            {
                lock (_recentFiles)
                {
                    _recentFiles.Data.Remove(e);
                    // Unlike AddEntryInternal, this asks for no immediate save and raises no
                    // "_RecentFilesChanged_", so it only notifies this model's bindings.
                    _recentFiles.SetDirty();
                }
                OnNotifyPropertyChanged(nameof(RecentFiles));
            });
        }

        private void InvalidateCommands()
        {
            foreach (RecentFilesEntryModel e in _recentFiles.Data)
            {
                (e.OpenFileCommand as DelegateCommand)?.InvalidateCanExecute();
                (e.OpenFolderCommand as DelegateCommand)?.InvalidateCanExecute();
                (e.CopyPathAndFileNameCommand as DelegateCommand)?.InvalidateCanExecute();
                (e.CopyPathToFolderCommand as DelegateCommand)?.InvalidateCanExecute();
                (e.RemoveEntryCommand as DelegateCommand)?.InvalidateCanExecute();
            }
        }

        protected override void DoDispose(bool isDisposing)
        {
            base.DoDispose(isDisposing);
            // A subscription to the shared session view would otherwise keep this model reachable
            // and reacting to its events.
            if (isDisposing && _refreshWhenActiveSessionViewChanges)
                OBRAZO.Config.Shared.Instance().ActiveSessionView.PropertyChanged -= ActiveSessionView_PropertyChanged;
        }
    }

    public class RecentFilesEntryModel : OBRAZO.NotifyPropertyChanged
    {
        public string CompletePathAndFileName
        {
            get => _completePathAndFileName;
            set
            {
                // Updates only when BeginUpdate returns true. FileName and FilePath derive from
                // the path, so they are notified too.
                if (this.BeginUpdate())
                {
                    _completePathAndFileName = value;
                    OnNotifyPropertyChanged();
                    OnNotifyPropertyChanged(nameof(FileName));
                    OnNotifyPropertyChanged(nameof(FilePath));
                    this.EndUpdate();
                }
            }
        }
        /// <summary>
        /// LastOpenedDateTimeString derives from this value, so its change is raised as well.
        /// </summary>
        public DateTime LastOpenedDateTime
        {
            get => _lastOpenedDateTime;
            set
            {
                if (this.BeginUpdate())
                {
                    _lastOpenedDateTime = value;
                    OnNotifyPropertyChanged();
                    OnNotifyPropertyChanged(nameof(LastOpenedDateTimeString));
                    this.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Runtime state only, recomputed from the data mode on every load or add.
        /// </summary>
        [JsonIgnore]
        public bool IsAvailable
        {
            get => _isAvailable;
            set
            {
                // Unlike the other setters, this one skips the update when the value is unchanged.
                if (_isAvailable != value && this.BeginUpdate())
                {
                    _isAvailable = value;
                    OnNotifyPropertyChanged();
                    this.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Commands are kept out of the JSON and rebuilt for each entry by AddCommandsToEntry.
        /// </summary>
        [JsonIgnore]
        public ICommand OpenFileCommand
        {
            get; set;
        }
        [JsonIgnore]
        public ICommand OpenFolderCommand
        {
            get; set;
        }
        [JsonIgnore]
        public ICommand CopyPathAndFileNameCommand
        {
            get; set;
        }
        [JsonIgnore]
        public ICommand CopyPathToFolderCommand
        {
            get; set;
        }
        [JsonIgnore]
        public ICommand RemoveEntryCommand
        {
            get; set;
        }
        
        [JsonIgnore]
        public string LastOpenedDateTimeString => LastOpenedDateTime.ToString("f");
        
        [JsonIgnore]
        public string FileName => System.IO.Path.GetFileNameWithoutExtension(CompletePathAndFileName);
        
        [JsonIgnore]
        public string FilePath => System.IO.Path.GetDirectoryName(CompletePathAndFileName);

        private string _completePathAndFileName;
        private DateTime _lastOpenedDateTime;
        private bool _isAvailable;
    }

    /// <summary>
    /// Interaction logic for RecentFilesUserControl.xaml
    /// </summary>
    public partial class RecentFilesUserControl : UserControl
    {
        public RecentFilesUserControl()
        {
            // A listening model, so the list follows AddEntry calls made anywhere and changes in
            // data mode.
            DataContext = new RecentFilesModel(10, true);
            InitializeComponent();
        }
    }
}
