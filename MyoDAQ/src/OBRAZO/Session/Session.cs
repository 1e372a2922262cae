/*
 * Keeps the state of one measurement session: its settings, sample counter, markers, selections,
 * data sheet and the per-channel sample files in a session folder under the local data directory.
 * Four SerializedData stores (session values, archive file values, selections, data sheet) hold
 * the JSON state, and a per-device Markers cache holds markers. SetDataMode drives transitions
 * between None, Idle, Record, Pause and Stop on the UI dispatcher. Each transition resets, loads
 * or starts these stores, turns their serialization on or off and passes the mode and sample rate
 * on to the Shared singleton. Sample counts come from Shared's update events or from the size of
 * the SessionData_*.db files, at 8 bytes per sample.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;

using OBRAZO.CommUpdate;
using OBRAZO.Config;
using OBRAZO.Utils;

using PELRETO.Flatbuffers;

using Newtonsoft.Json;

namespace OBRAZO.Session
{
    public partial class Session : NotifyPropertyChanged
    {
        private object _lock = new();

        /// <summary>
        /// Adds a data sheet entry for the selection unless one already exists for the same device
        /// and selection id, and marks the sheet dirty. The entry's text is taken from the device's
        /// markers on the selection's channel. It uses the earliest marker inside [Start, End]; if
        /// there is none, it uses the latest marker at or before Start. Example: markers "A" at 1.0
        /// and "B" at 3.0 give "B" for a 2.0–4.0 selection and "A" for 1.5–2.5. If neither search
        /// matches, the text is left unset. The change notice is raised after the lock is released,
        /// even when nothing was added.
        /// </summary>
        public void AddSelectionToDataSheet(SessionSelections s)
        {
            lock (this)
            {
                if (!_datasheet.Data.Entries.Any(x => x.DeviceId == s.DeviceId && x.SelectionId == s.Id))
                {
                    DataSheetModelEntries data = new DataSheetModelEntries();
                    data.DeviceId = s.DeviceId;
                    data.SelectionId = s.Id;

                    // GetMarkersForDevice creates and loads a Markers object on first use, so for
                    // a device with no markers yet this is an empty set rather than null.
                    Markers? markers = GetMarkersForDevice(s.DeviceId);
                    if (markers != null)
                    {
                        var inSelection = markers.MarkersArray.Where(x => x.Time >= s.Start && x.Time <= s.End && x.DeviceId == s.DeviceId && x.Channel == s.Channel).OrderBy(x => x.Time);
                        if (inSelection != null && inSelection.Any())
                        {
                            data.Text = inSelection.First().Text;
                        }
                        else
                        {
                            var beforeStart = markers.MarkersArray.Where(x => x.Time <= s.Start && x.DeviceId == s.DeviceId && x.Channel == s.Channel).OrderByDescending(x => x.Time);
                            if (beforeStart != null && beforeStart.Any())
                            {
                                data.Text = beforeStart.First().Text;
                            }
                        }
                    }

                    _datasheet.Data.Entries.Add(data);
                    _datasheet.SetDirty(true);
                }
            }

            OnNotifyPropertyChanged("DataSheet");
        }

        /// <summary>
        /// Removes the entry keyed by device and selection id, if present. An unknown pair changes
        /// nothing, but "DataSheet" is still announced.
        /// </summary>
        public void RemoveSelectionFromDataSheet(ulong deviceId, ulong selectionId)
        {
            lock (this)
            {
                var data = _datasheet.Data.Entries.FirstOrDefault(x => x.DeviceId == deviceId && x.SelectionId == selectionId);
                if (data != null)
                {
                    _datasheet.Data.Entries.Remove(data);
                    _datasheet.SetDirty(true);
                }
            }

            OnNotifyPropertyChanged("DataSheet");
        }

        /// <summary>
        /// Renames an existing entry and marks the sheet dirty. Unlike add and remove, it raises no
        /// "DataSheet" notification, and an unknown pair is ignored.
        /// </summary>
        public void SetDataSheetName(ulong deviceId, ulong selectionId, string text)
        {
            lock (this)
            {
                var data = _datasheet.Data.Entries.FirstOrDefault(x => x.DeviceId == deviceId && x.SelectionId == selectionId);
                if (data != null)
                {
                    data.Text = text;
                    _datasheet.SetDirty(true);
                }
            }
        }

        /// <summary>
        /// Same removal as the id-based overload, with the key taken from the selection.
        /// </summary>
        public void RemoveSelectionFromDataSheet(SessionSelections s)
        {
            lock (this)
            {
                var data = _datasheet.Data.Entries.FirstOrDefault(x => x.DeviceId == s.DeviceId && x.SelectionId == s.Id);
                if (data != null)
                {
                    _datasheet.Data.Entries.Remove(data);
                    _datasheet.SetDirty(true);
                }
            }

            OnNotifyPropertyChanged("DataSheet");
        }

        /// <summary>
        /// Clears every entry through the store's Clear and then announces "DataSheet".
        /// </summary>
        public void ClearDataSheet()
        {
            lock (this)
            {
                _datasheet.Clear(true);
            }

            OnNotifyPropertyChanged("DataSheet");
        }

        /// <summary>
        /// Returns the live model, not a copy; the lock only covers reading the reference, so
        /// callers that iterate Entries do so outside it.
        /// </summary>
        public DataSheetModel DataSheet
        {
            get
            {
                lock (this)
                {
                    return _datasheet.Data;
                }
            }
        }

        #region Session Data

        /// <summary>
        /// Folder that holds every session file: the JSON stores, the marker files,
        /// SessionDevices_*.json and SessionData_*.db. The constructor creates it when it is
        /// missing.
        /// </summary>
        public string SessionDir
        {
            get
            {
                return Path.Combine(Shared.Instance().LocalDataDir, "Session");
            }
        }

        /// <summary>
        /// Data sheet store, persisted as DataSheet.json in SessionDir. AddSelectionToDataSheet,
        /// RemoveSelectionFromDataSheet, SetDataSheetName and ClearDataSheet lock on this instance
        /// around their changes to it.
        /// </summary>
        private SerializedData<DataSheetModel> _datasheet;

        /// <summary>
        /// Bare file name that the session values store gets with DataDir = SessionDir; the archive
        /// store's name is derived from it with "-Archive.json".
        /// </summary>
        private string SessionFile
        {
            get
            {
                return "Session@" + Shared.Instance().AppName + ".json";
            }
        }

        /// <summary>
        /// Full path prefix, not a complete file name. SaveSessionDevicesFile appends
        /// "_{index:D4}_{key}.json" to it, and LoadSessionDevicesFile reads every file whose path
        /// starts with it.
        /// </summary>
        private string SessionDevicesFile
        {
            get
            {
                return Path.Combine(SessionDir, "SessionDevices");
            }
        }

        /// <summary>
        /// Markers cache keyed by device id, filled lazily by GetMarkersForDevice. The instances
        /// are disposed and the cache is cleared on stop, on reset and on dispose.
        /// </summary>
        private Dictionary<ulong, Markers> _markers = new Dictionary<ulong, Markers>();
        public Dictionary<ulong, Markers> Markers
        {
            get { return _markers; }
        }

        private ulong _numberOfTicks;

        /// <summary>
        /// Last interval update time copied from Shared.Updates in Updates_PropertyChanged.
        /// </summary>
        private DateTime _lasttime;
        /// <summary>
        /// Sample counter behind NumberOfSamples. Several paths (Updates_PropertyChanged, the mode
        /// handlers and the Idle→Record branch) write this field directly, bypassing the setter's
        /// BeginUpdate guard.
        /// </summary>
        private ulong _numberOfSamples;

        /// <summary>
        /// Session values store (mode, rates, window, timestamps), persisted as
        /// "Session@{AppName}.json" in SessionDir.
        /// </summary>
        private SerializedData<SessionValues> _sv;

        public DateTime StartDateTime
        {
            get
            {
                return _sv.Data.Start;
            }
        }

        public DataMode OldDataMode
        {
            get
            {
                return _sv.Data.OldDataMode;
            }
        }

        /// <summary>
        /// The setter first saves the current mode into OldDataMode, so after a change OldDataMode
        /// holds the mode just left. The write and the notification only happen when the value
        /// differs and BeginUpdate agrees.
        /// </summary>
        public DataMode DataMode
        {
            get
            {
                return _sv.Data.DataMode;
            }
            private set
            {
                if (_sv.Data.DataMode != value)
                {
                    if (BeginUpdate("DataMode"))
                    {
                        _sv.Data.OldDataMode = _sv.Data.DataMode;
                        _sv.Data.DataMode = value;
                        _sv.SetDirty(true);
                        OnNotifyPropertyChanged("DataMode");
                        EndUpdate("DataMode");
                    }
                }
            }
        }

        public ulong NumberOfSamples
        {
            get
            {
                return _numberOfSamples;
            }

            // Unlike the rate setters, this does not mark _sv dirty: the count is not stored in
            // the session JSON and is recomputed from Shared and the data files on load.
            private set
            {
                if (_numberOfSamples != value)
                {
                    if (BeginUpdate("NumberOfSamples"))
                    {
                        _numberOfSamples = value;
                        OnNotifyPropertyChanged("NumberOfSamples");
                        EndUpdate("NumberOfSamples");
                    }
                }
            }
        }

        public double ElapsedTimeSeconds
        {
            get
            {
                return ElapsedTimeMilliSeconds / 1000d;
            }
        }

        /// <summary>
        /// Samples divided by samples per millisecond. Example: 5000 samples at 1000 Hz give 5000
        /// ms, and at 100 Hz they give 50000 ms.
        /// </summary>
        public ulong ElapsedTimeMilliSeconds
        {
            get
            {
                return (ulong)((double)NumberOfSamples / ((double)SampleRate / 1000d));
            }
        }

        public TimeSpan ElapsedTimeSpan
        {
            get
            {
                return TimeSpan.FromMilliseconds((double)ElapsedTimeMilliSeconds);
            }
        }

        /// <summary>
        /// Truncates the stored double window to whole units, so 60.9 reads as 60. WindowAsDouble
        /// keeps the fraction.
        /// </summary>
        public uint Window
        {
            get
            {
                return (uint)_sv.Data.Window;
            }
        }

        public double WindowAsDouble
        {
            get
            {
                return _sv.Data.Window;
            }
        }

        /// <summary>
        /// Writes straight to the store with no equality check or BeginUpdate guard and always
        /// announces "Window".
        /// </summary>
        public void UpdateWindow(double w)
        {
            _sv.Data.Window = w;
            _sv.SetDirty(true);
            OnNotifyPropertyChanged("Window");
        }

        /// <summary>
        /// SampleRate and IdleSampleRate are the two rates that HandleDataModeChange passes to
        /// Shared: the recording rate and the idle rate.
        /// </summary>
        public uint SampleRate
        {
            get
            {
                return _sv.Data.SampleRate;
            }

            set
            {
                if (_sv.Data.SampleRate != value)
                {
                    if (BeginUpdate("SampleRate"))
                    {
                        _sv.Data.SampleRate = value;
                        OnNotifyPropertyChanged("SampleRate");
                        _sv.SetDirty(true);
                        EndUpdate("SampleRate");
                    }
                }
            }
        }

        public uint IdleSampleRate
        {
            get
            {
                return _sv.Data.IdleSampleRate;
            }

            set
            {
                if (_sv.Data.IdleSampleRate != value)
                {
                    if (BeginUpdate("IdleSampleRate"))
                    {
                        _sv.Data.IdleSampleRate = value;
                        OnNotifyPropertyChanged("IdleSampleRate");
                        _sv.SetDirty(true);
                        EndUpdate("IdleSampleRate");
                    }
                }
            }
        }

        /// <summary>
        /// Archive file values store (file name, version, uuid, creation time), named
        /// "Session@{AppName}-Archive.json". Its setters save immediately instead of waiting for a
        /// deferred save.
        /// </summary>
        private SerializedData<SessionFileValues> _sfv;

        public string FileName
        {
            get
            {
                return _sfv.Data.FileName;
            }

            // There is no equality check here, so assigning the same name still saves and
            // notifies. The mode handlers reset it to an empty string this way.
            set
            {
                if (BeginUpdate("FileName"))
                {
                    _sfv.Data.FileName = value;
                    // Written at once: Save As archives the session folder right after this.
                    _sfv.SetDirty(true, saveNow: true);
                    OnNotifyPropertyChanged("FileName");
                    EndUpdate("FileName");
                }
            }
        }

        public uint FileVersion
        {
            get
            {
                return _sfv.Data.Version;
            }

            set
            {
                if (_sfv.Data.Version != value)
                {
                    if (BeginUpdate("FileVersion"))
                    {
                        _sfv.Data.Version = value;
                        _sfv.SetDirty(true, saveNow: true);
                        OnNotifyPropertyChanged("FileVersion");
                        EndUpdate("FileVersion");
                    }
                }
            }
        }

        /// <summary>
        /// Despite the name, this and Created live in the session values store (_sv), not in the
        /// archive store.
        /// </summary>
        public DateTime FileLastModified
        {
            get
            {
                return _sv.Data.LastModified;
            }

            set
            {
                if (BeginUpdate("FileLastModified"))
                {
                    _sv.Data.LastModified = value;
                    _sv.SetDirty(true);
                    OnNotifyPropertyChanged("FileLastModified");
                    EndUpdate("FileLastModified");
                }
            }
        }

        public DateTime Created
        {
            get
            {
                return _sv.Data.Created;
            }

            set
            {
                if (BeginUpdate("Created"))
                {
                    _sv.Data.Created = value;
                    _sv.SetDirty(true);
                    OnNotifyPropertyChanged("Created");
                    EndUpdate("Created");
                }
            }
        }

        /// <summary>
        /// Same value as ElapsedTimeMilliSeconds, computed from the raw field: samples times 1000
        /// divided by the rate. Example: 250 samples at 100 Hz give 2500.
        /// </summary>
        public ulong ElapsedTicksSinceStart
        {
            get
            {
                return CalculateElapsedTime();
            }
        }

        private ulong CalculateElapsedTime()
        {
            return (ulong)((double)_numberOfSamples * (1000d / (double)SampleRate));
        }

        /// <summary>
        /// Returns the cached Markers for the device, or creates one rooted at SessionDir, loads
        /// its file and caches it. The PropertyChanged forwarding to "_Markers" is attached only on
        /// creation, so each instance is subscribed once.
        /// </summary>
        public Markers GetMarkersForDevice(ulong deviceid)
        {
            Markers? markers = null;
            if (!_markers.TryGetValue(deviceid, out markers))
            {
                markers = new Markers() { DeviceId = deviceid, Path = SessionDir };
                markers.LoadFile();
                _markers[deviceid] = markers;

                markers.PropertyChanged += (s, e) =>
                {
                    NotifyMarkersChanged();
                };
            }
            return markers;
        }

        /// <summary>
        /// Only devices already in the cache are searched, so a marker of a device never loaded
        /// through GetMarkersForDevice is left alone.
        /// </summary>
        public void DeleteMarker(Marker m)
        {
            Markers? markers = null;
            if (_markers.TryGetValue(m.DeviceId, out markers))
            {
                markers.DeleteMarker(m);
            }
        }

        private void NotifyMarkersChanged()
        {
            OnNotifyPropertyChanged("_Markers");
        }

        #endregion

        /// <summary>
        /// Open sample-file readers keyed by device id and channel, reused across GetSessionValues
        /// calls and disposed by ClearSessionValues.
        /// </summary>
        private Dictionary<(ulong deviceId, int channel), SessionValuesFromFile> _sessionValuesFromFile = new Dictionary<(ulong deviceId, int channel), SessionValuesFromFile>();

        #region Constructor

        /// <summary>
        /// Builds the four stores in SessionDir after any old session layout has been migrated. The
        /// folder is then validated: an empty folder starts a fresh Idle session, and any other
        /// error deletes every file in it and also falls back to Idle. Event handlers are attached
        /// before SetDataMode runs, so the Load events it triggers already reach
        /// _sv_PropertyChanged and _sessionselections_PropertyChanged.
        /// </summary>
        public Session()
        {
            if (!Directory.Exists(SessionDir))
            {
                Directory.CreateDirectory(SessionDir);
            }

            UpdateSessionValues.UpdateOldVersionsToNewVersion(SessionDir);

            _sv = new SerializedData<SessionValues>() { DataDir = SessionDir, FileName = SessionFile };
            _sfv = new SerializedData<SessionFileValues>() { DataDir = SessionDir, FileName = Path.GetFileNameWithoutExtension(_sv.FileName) + "-Archive.json" };
            _sessionselections = new SerializedData<List<SessionSelections>>() { DataDir = SessionDir, FileName = "SessionSelections.json" };
            _datasheet = new SerializedData<DataSheetModel>() { DataDir = SessionDir, FileName = "DataSheet.json" };

            DataMode dataMode = DataMode.None;
            var error = ValidateSessionDir(out dataMode);
            if (error == SessionErrors.EmptySessionDir)
            {
                error = SessionErrors.Ok;
                dataMode = DataMode.Idle;
            }

            if (error != SessionErrors.Ok)
            {
                MessageBox.Show("Session is invalid. Please open file again");
                Directory.EnumerateFiles(SessionDir).ToList().ForEach(f => File.Delete(f));

                dataMode = DataMode.Idle;
            }

            _sv.PropertyChanged += _sv_PropertyChanged;
            _sessionselections.PropertyChanged += _sessionselections_PropertyChanged;

            Shared shared = Shared.Instance();

            shared.Updates.PropertyChanged += Updates_PropertyChanged;
            shared.PropertyChanged += shared_PropertyChanged;
            _ssd = shared.SessionData;
            _ssd.PropertyChanged += ssd_PropertyChanged;

            // Passing None as the old mode selects the startup branches of SetDataMode: Idle
            // resets, while Stop, Record and Pause reload the stored session as Stop.
            SetDataMode(DataMode.None, dataMode);
        }

        #endregion

        #region Public members

        /// <summary>
        /// Shared is updated before the local property, whose setter notifies listeners only when
        /// the value changes and BeginUpdate allows it.
        /// </summary>
        public void SetNumberOfSamples(ulong samples)
        {
            Shared.Instance().SetNumberOfSamples(samples);
            NumberOfSamples = samples;
        }

        /// <summary>
        /// Adds a marker to the pseudo-device Constants.AllDevices on Constants.AllChannels.
        /// Missing arguments default to the current elapsed seconds, a RealtimeMarker action and a
        /// "_Markers" notification. Each marker's id comes from Shared's Clock(0).
        /// </summary>
        public void AddMarkerForAll(string text, MarkerActions? action = null, double? time = null, bool? notify = null)
        {
            if (!time.HasValue)
            {
                time = ElapsedTimeSeconds;
            }

            if (!action.HasValue)
            {
                action = MarkerActions.RealtimeMarker;
            }

            if (!notify.HasValue)
            {
                notify = true;
            }

            Markers markers = GetMarkersForDevice(Constants.AllDevices);

            Marker m = new Marker()
            {
                // ForceMarker,ByteArray, ulong
                Id = Shared.Instance().Clock(0).Value,

                // Marker Actions, ushort
                Action = (ushort)action,

                // ushort
                Channel = Constants.AllChannels,

                // double
                Time = time.Value,

                // DateTime
                DateTime = DateTime.Now,

                // string
                Text = text
            };

            markers.AppendMarker(m);

            if (notify.Value)
            {
                OnNotifyPropertyChanged("_Markers");
            }
        }

        /// <summary>
        /// When Shared replaces its SessionData (SetDataMode does so on startup and teardown), the
        /// handler is moved from the old instance to the new one.
        /// </summary>
        private void shared_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SessionData")
            {
                if (_ssd != null)
                {
                    _ssd.PropertyChanged -= ssd_PropertyChanged;
                }

                _ssd = Shared.Instance().SessionData;
                _ssd.PropertyChanged += ssd_PropertyChanged;
            }
        }

        private void ssd_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Detaches every handler attached in the constructor, including the one on whichever
        /// SessionData is current, then disposes cached markers and open sample readers before the
        /// base dispose.
        /// </summary>
        protected override void DoDispose(bool isDisposing)
        {
            if (isDisposing)
            {
                Shared shared = Shared.Instance();
                shared.Updates.PropertyChanged -= Updates_PropertyChanged;
                _sv.PropertyChanged -= _sv_PropertyChanged;
                _sessionselections.PropertyChanged -= _sessionselections_PropertyChanged;
                _ssd.PropertyChanged -= ssd_PropertyChanged;
                shared.PropertyChanged -= shared_PropertyChanged;

                foreach (var kv in _markers)
                {
                    kv.Value.Dispose();
                }
                ClearSessionValues();
            }

            base.DoDispose(isDisposing);
        }

        /// <summary>
        /// Copies the live counter from Shared.Updates into the field on each interval update and
        /// announces the derived time properties, without the BeginUpdate guard that the
        /// NumberOfSamples setter applies.
        /// </summary>
        private void Updates_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "LastIntervalUpdate")
            {
                var updates = Shared.Instance().Updates;
                _lasttime = updates.LastIntervalUpdate;
                _numberOfSamples = updates.NumberOfForceSamples;

                OnNotifyPropertyChanged("NumberOfSamples");
                OnNotifyPropertyChanged("ElapsedTimeMilliSeconds");
                OnNotifyPropertyChanged("ElapsedTimeSpan");
            }
        }
        #endregion

        #region Private Members

        /// <summary>
        /// Promotes a stored mode of None to Idle and saves that at once, then reloads everything.
        /// </summary>
        private void RefreshOnStart()
        {
            if (_sv != null && _sv.Data != null && _sv.Data.DataMode == DataMode.None)
            {
                _sv.Data.DataMode = DataMode.Idle;
                _sv.SaveNow();
            }

            Refresh();
        }

        /// <summary>
        /// Reloads all four stores and the device files, then recomputes the sample count from
        /// Shared and the data files.
        /// </summary>
        private void Refresh()
        {
            _sv.Load();
            _sfv.Load();
            _sessionselections.Load();
            _datasheet.Load();

            LoadSessionDevicesFile();

            NumberOfSamples = GetSessionNumberOfSamples();

            OnNotifyPropertyChanged("ElapsedTimeMilliSeconds");
            OnNotifyPropertyChanged("ElapsedTimeSpan");
            OnNotifyPropertyChanged("Window");
        }

        /// <summary>
        /// Selection store, persisted as SessionSelections.json in SessionDir.
        /// </summary>
        private SerializedData<List<SessionSelections>> _sessionselections;
        /// <summary>
        /// SessionData instance from Shared that this session is subscribed to.
        /// shared_PropertyChanged replaces it when Shared swaps it.
        /// </summary>
        private SessionSharedData _ssd;

        /// <summary>
        /// After selections load, the highest selection id (0 when none) is passed to Shared's
        /// Clock, which also supplies the ids for new selections and markers.
        /// </summary>
        private void _sessionselections_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Load")
            {
                ulong maxId = _sessionselections.Data.Count > 0 ? _sessionselections.Data.Max(x => x.Id) : 0;
                Shared.Instance().Clock(maxId);
            }
        }

        /// <summary>
        /// A session saved while recording is switched to Stop on load. The change goes through the
        /// DataMode setter, so OldDataMode becomes Record.
        /// </summary>
        private void _sv_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Load")
            {
                if (_sv.Data.DataMode == DataMode.Record)
                {
                    DataMode = DataMode.Stop;
                }
            }
        }

        /// <summary>
        /// Results are sorted by Start. Hidden selections are only included when
        /// includeNotVisibleSelections is true.
        /// </summary>
        public SessionSelections[] GetSelectionsForDevice(ulong deviceid, bool includeNotVisibleSelections)
        {
            if (includeNotVisibleSelections)
            {
                return _sessionselections.Data.Where(x => x.DeviceId == deviceid).OrderBy(x => x.Start).ToArray();
            }
            return _sessionselections.Data.Where(x => x.DeviceId == deviceid && x.Visible).OrderBy(x => x.Start).ToArray();
        }

        /// <summary>
        /// Selections with AllChannels set match every device and channel. Because of the
        /// parentheses, the Visible filter in the second query does not apply to them either.
        /// </summary>
        public SessionSelections[] GetSelectionsForDevice(ulong deviceid, uint channel, bool includeNotVisibleSelections)
        {
            if (includeNotVisibleSelections)
            {
                return _sessionselections.Data.Where(x => x.AllChannels == true || (x.DeviceId == deviceid && x.Channel == channel)).OrderBy(x => x.Start).ToArray();
            }
            return _sessionselections.Data.Where(x => x.AllChannels == true || (x.DeviceId == deviceid && x.Channel == channel && x.Visible)).OrderBy(x => x.Start).ToArray();
        }


        /// <summary>
        /// Replaces the stored selection with the same id and marks the store dirty. The
        /// replacement goes to the end of the list, and an unknown id is ignored with no
        /// notification.
        /// </summary>
        public void UpdateSelectionsForDevice(SessionSelections s)
        {
            SessionSelections? e = _sessionselections.Data.Find(x => x.Id == s.Id);
            if (e != null)
            {
                _sessionselections.Data.Remove(e);
                _sessionselections.Data.Add(s);
                _sessionselections.SetDirty(true);
            }
        }

        /// <summary>
        /// Each matching selection is hidden first and deleted only when no data sheet entry refers
        /// to it, so referenced entries can still be found. Hiding alone counts as a change for the
        /// dirty flag and "_SelectionsChanged".
        /// </summary>
        public void RemoveSelections(SessionSelections[] s)
        {
            bool changed = false;
            foreach (SessionSelections item in s)
            {
                SessionSelections? e = _sessionselections.Data.Find(x => x.Id == item.Id);
                if (e != null)
                {
                    e.Visible = false;
                    if (!AnySelectionDependencies(e))
                    {
                        _sessionselections.Data.Remove(e);
                    }
                    changed = true;
                }
            }

            if (changed)
            {
                _sessionselections.SetDirty(true);
                OnNotifyPropertyChanged("_SelectionsChanged");
            }
        }

        public bool AnySelectionDependencies(SessionSelections s)
        {
            return DataSheet.Entries.Any(x => x.DeviceId == s.DeviceId && x.SelectionId == s.Id);
        }

        /// <summary>
        /// The new selection is stored and marked dirty at once. Its id comes from Shared's
        /// Clock(0), the same source used for marker ids.
        /// </summary>
        public SessionSelections CreateSelection(ulong deviceid, uint channel, double start, double end)
        {
            SessionSelections s = new SessionSelections()
            {
                // Selection id
                Id = Shared.Instance().Clock(0).Value,

                // Device id
                DeviceId = deviceid,

                // Channel id
                Channel = channel,

                // What channels to apply to
                AllChannels = false,

                // Start time
                Start = start,

                // End time
                End = end
            };

            _sessionselections.Data.Add(s);
            _sessionselections.SetDirty(true);

            return s;
        }

        /// <summary>
        /// Rebuilds the shared device list from every SessionDevices_* file under the session data
        /// lock, then announces "Devices" and "Latest". The lock is released while
        /// Updates.AddDevice runs and taken again before the next file. AddDevice receives the same
        /// Device object after range defaults are filled in, which is then flagged as not
        /// connected.
        /// </summary>
        private void LoadSessionDevicesFile()
        {
            Updates updates = Shared.Instance().Updates;
            using (var ssd = new SessionDataLock())
            {
                ssd.D.Devices.Clear();

                // EnumerateFiles returns paths combined with SessionDir, so comparing them with
                // the full-path prefix SessionDevicesFile matches.
                var files = Directory.EnumerateFiles(SessionDir).Where(a => a.StartsWith(SessionDevicesFile));
                foreach (var f in files)
                {
                    Device? d = JsonConvert.DeserializeObject<Device>(File.ReadAllText(f));

                    ssd.Unlock();
                    updates.AddDevice(d.DeviceInfo.DeviceId, VerifySessionDevices(d));
                    d.IsConnected = false;

                    ssd.Lock();
                }
            }

            Shared.Instance().SessionData.Notify("Devices");
            Shared.Instance().SessionData.Notify("Latest");
        }

        /// <summary>
        /// Fills in missing range lists for each channel. Force channels get symmetric ranges of
        /// ±200, ±400, ±800 and ±1600 (after a Mn-to-Gram conversion for kilogram channels) and a
        /// range index of 0. EMG channels get microvolts and 0..50. A channel of any other type
        /// keeps an empty range list. Missing UI ranges get 0..max for force channels and 0..50
        /// microvolts for every other type.
        /// </summary>
        private Device VerifySessionDevices(Device d)
        {
            foreach (DeviceChannelT dc in d.DeviceInfo.Channels)
            {
                int[] ranges = { 200, 400, 800, 1600 };

                if (dc.AvailableRanges == null || dc.AvailableRanges.Count == 0)
                {
                    dc.Range = 0;
                    dc.AvailableRanges = new List<DeviceChannelRangeT>();

                    if (dc.ChannelType == ChannelTypes.Force)
                    {
                        if (dc.Unit == ForceUnit.KiloGram)
                        {
                            ConvertUnit convert = new ConvertUnit(UnitConversionTypes.Mn, UnitConversionTypes.Gram);
                            for (int i = 0; i < ranges.Length; i++)
                            {
                                ranges[i] = (int)convert.Convert(ranges[i]);
                            }
                        }

                        foreach (var range in ranges)
                        {
                            dc.AvailableRanges.Add(new DeviceChannelRangeT { Min = -range, Max = range });
                        }
                    }
                    else if (dc.ChannelType == ChannelTypes.EmgChannel)
                    {
                        dc.Unit = ForceUnit.MicroVolt;
                        dc.AvailableRanges.Add(new DeviceChannelRangeT() { Min = 0, Max = 50 });
                    }
                }

                if (dc.AvailableRangesUi == null || dc.AvailableRangesUi.Count == 0)
                {
                    dc.AvailableRangesUi = new List<DeviceChannelRangeT>();

                    if (dc.ChannelType == ChannelTypes.Force)
                    {
                        dc.UnitUi = dc.Unit;

                        // The UI ranges reuse the ranges array, so they carry the converted values when the
                        // kilogram conversion ran above.
                        foreach (var range in ranges)
                        {
                            dc.AvailableRangesUi.Add(new DeviceChannelRangeT { Min = 0, Max = range });
                        }
                    }
                    else
                    {
                        dc.UnitUi = ForceUnit.MicroVolt;
                        dc.AvailableRangesUi.Add(new DeviceChannelRangeT() { Min = 0, Max = 50 });
                    }
                }
            }

            return d;
        }

        /// <summary>
        /// Takes the largest of Shared's count (when pelreto is true) and, for each device that can
        /// send continuous data, the shortest channel file of that device. Example: Shared reports
        /// 900 and one device's files hold 1000 and 1200 samples, giving 1000.
        /// </summary>
        private ulong GetSessionNumberOfSamples(bool pelreto = true)
        {
            ulong max = pelreto ? Shared.Instance().GetNumberOfSamples() : 0UL;

            using (SessionDataLock ssd = new SessionDataLock())
            {
                foreach (var kv in ssd.D.Devices)
                {
                    if (kv.Value.DeviceInfo.CanSendContinuousData)
                    {
                        max = Math.Max(max, GetNumberOfSamplesInSessionDatabase(kv.Value, 1));
                    }
                }
            }

            return max;
        }

        /// <summary>
        /// Writes each shared device as indented JSON to a numbered file. Example: the second
        /// device, key 42, goes to SessionDevices_0002_42.json. The 1-based index only orders the
        /// files; the key is part of the name.
        /// </summary>
        private void SaveSessionDevicesFile()
        {
            int i = 1;
            using (SessionDataLock ssd = new SessionDataLock(_ssd))
            {
                foreach (var kv in ssd.D.Devices)
                {
                    string fn = string.Format("{0}_{1:D4}_{2}.json", SessionDevicesFile, i, kv.Key);
                    Device d = kv.Value as Device;

                    File.WriteAllText(fn, JsonConvert.SerializeObject(d, Formatting.Indented));
                    i += 1;
                }
            }
        }

        /// <summary>
        /// Sets the Shared sample rate on the Idle→Record and None→Idle changes. Leaving Stop for
        /// Idle or a later mode clears the stores, markers, readers and every session file.
        /// Finally, serialization of all four stores is enabled only when the new mode orders
        /// before Idle in the DataMode enum.
        /// </summary>
        private void HandleDataModeChange(DataMode om, DataMode dm)
        {
            if (om == DataMode.Idle && dm == DataMode.Record)
            {
                Shared.Instance().SetSampleRate(SampleRate);
            }
            else if (om == DataMode.None && dm == DataMode.Idle)
            {
                Shared.Instance().SetSampleRate(IdleSampleRate);
            }

            if (dm >= DataMode.Idle && om == DataMode.Stop)
            {
                lock (_sessionselections.Lock)
                {
                    _sessionselections.Clear(false);
                }

                lock (_sv.Lock)
                {
                    _sv.Clear(false);
                    _sfv.Clear(true);

                    FileName = string.Empty;
                    FileVersion = 0;
                    FileLastModified = DateTime.MinValue;
                    Created = DateTime.MinValue;

                    foreach (var kv in _markers)
                    {
                        kv.Value.Dispose();
                    }

                    _markers.Clear();
                    ClearSessionValues();

                    Directory.EnumerateFiles(SessionDir).ToList().ForEach(f => File.Delete(f));

                    if (dm >= DataMode.Idle)
                    {
                        _sv.Data.Created = DateTime.Now;
                    }

                    OnNotifyPropertyChanged("_Cleared");
                }
            }

            _sv.SerializationIsEnabled = dm < DataMode.Idle;
            _sfv.SerializationIsEnabled = _sv.SerializationIsEnabled;
            _sessionselections.SerializationIsEnabled = _sv.SerializationIsEnabled;
            _datasheet.SerializationIsEnabled = _sv.SerializationIsEnabled;
        }

        private ulong GetNumberOfSamplesFromFiles()
        {
            return GetSessionNumberOfSamples(false);
        }

        /// <summary>
        /// Returns the minimum length of all channels containing the session data taken by the PELRETO
        /// </summary>
        /// <param name="device">The device from which to retrieve samples</param>
        /// <param name="channel">The channel on which to retrieve the samples</param>
        public ulong GetNumberOfSamplesInSessionDatabase(IDevice device, int channel)
        {
            // Channels are probed as files numbered 1 to the channel count, for example
            // SessionData_7_0002.db for device 7, channel 2. Missing files are skipped, and with
            // none present the result is 0.
            int count = device.DeviceInfo.Channels.Count;

            List<long> samples = new(capacity: count);
            for (int c = 1; c <= count; c += 1)
            {
                string fn = Path.Combine(SessionDir, string.Format("SessionData_{0}_{1:D4}.db", device.DeviceId, c));
                if (File.Exists(fn))
                {
                    FileInfo fi = new FileInfo(fn);
                    // Each sample takes 8 bytes, so an 80000-byte file holds 10000 samples.
                    samples.Add(fi.Length / 8);
                }
            }

            if (samples.Count > 0)
            {
                return (ulong)samples.Min();
            }

            return 0;
        }

        /// <summary>
        /// Reads samples [start, end) from a temporary reader that the using block disposes on
        /// return. It returns -1 when func is null or after a read, and 0 when the file does not
        /// exist. The bounds are swapped if they are reversed.
        /// </summary>
        public long GetSessionValuesFromFile(IDevice device, int channel, ulong start, ulong end, SessionResponseFunctionSingle func = null)
        {
            if (func == null)
            {
                return -1;
            }

            if (start > end)
            {
                var t = end;
                end = start;
                start = t;
            }

            using (SessionValuesFromFile s = new SessionValuesFromFile())
            {
                s.device = device;
                s.channel = channel;

                string fn = Path.Combine(SessionDir, string.Format("SessionData_{0}_{1:D4}.db", device.DeviceId, channel));

                var fi = new FileInfo(fn);
                long endBytes = (long)(end * 8);
                if (!fi.Exists)
                {
                    return 0;
                }

                // Clamps the end to whole samples in the file. Example: end 5000 against a
                // 32000-byte file becomes 4000.
                if (fi.Length < endBytes)
                {
                    end = (ulong)(fi.Length / 8);
                    endBytes = (long)(end * 8);
                }

                s.Open(fn, true, false);
                if (s.Length < (ulong)endBytes)
                {
                    end = s.Length / 8;
                }

                s.Read(start, end, func);

                return -1;
            }
        }

        /// <summary>
        /// Reads through a reader cached per device and channel. It is created under the lock on
        /// first use, and a closed one is reopened. When the file is first opened, the first flag
        /// is set in Stop mode and the second in Record mode. The read itself runs outside the
        /// lock, and nothing is read while the reader is not valid.
        /// </summary>
        public void GetSessionValues(IDevice device, int channel, ulong start, ulong end, SessionResponseFunctionSingle func = null)
        {
            if (func == null)
            {
                // Unlike GetSessionValuesFromFile, a missing callback throws here instead of
                // returning -1.
                throw new ArgumentNullException("func");
            }

            if (start > end)
            {
                var t = end;
                end = start;
                start = t;
            }

            SessionValuesFromFile? s;

            lock (this)
            {
                if (!_sessionValuesFromFile.TryGetValue((device.DeviceId, channel), out s))
                {
                    s = new SessionValuesFromFile();
                    s.device = device;
                    s.channel = channel;
                    _sessionValuesFromFile.Add((device.DeviceId, channel), s);

                    bool deleteOnCreation = DataMode == DataMode.Stop;
                    bool deleteOnClosing = DataMode == DataMode.Record;
                    string fn = Path.Combine(SessionDir, string.Format("SessionData_{0}_{1:D4}.db", device.DeviceId, channel));
                    s.Open(fn, deleteOnCreation, deleteOnClosing);
                }
                else
                {
                    if (!s.IsOpen)
                    {
                        s.Open();
                    }
                }
            }

            s.start = start;
            s.end = end;

            if (s.IsValid)
            {
                s.Read(start, end, func);
                return;
            }

            lock (this) { }
        }

        /// <summary>
        /// Disposes every cached reader and empties the cache, so the next GetSessionValues call
        /// opens its file again.
        /// </summary>
        private void ClearSessionValues()
        {
            foreach (var kv in _sessionValuesFromFile)
            {
                kv.Value.Dispose();
            }
            _sessionValuesFromFile.Clear();
        }

        #endregion

        #region Data mode

        /// <summary>
        /// Starts a fresh idle session. Serialization is switched off before the stores are cleared
        /// and reseeded with defaults: 100 Hz idle and current rate, a 60-second window and the
        /// current time. Shared gets the rate and a zero count.
        /// </summary>
        private void DataMode_Idle(DataMode om, DataMode dm)
        {
            _sfv.SerializationIsEnabled = false;
            _sv.SerializationIsEnabled = false;
            _sessionselections.SerializationIsEnabled = false;
            _datasheet.SerializationIsEnabled = _sv.SerializationIsEnabled;

            _sv.Clear(true);
            _sfv.Clear(false);
            _sessionselections.Clear(false);
            _datasheet.Clear(false);

            _sv.Data.Created = DateTime.Now;
            _sv.Data.LastModified = DateTime.Now;
            _sv.Data.IdleSampleRate = 100;
            _sv.Data.SampleRate = _sv.Data.IdleSampleRate;
            _sv.Data.Start = DateTime.Now;
            _sv.Data.Window = 60.0;

            Shared s = Shared.Instance();
            s.SetSampleRate(_sv.Data.SampleRate);
            s.SetNumberOfSamples(0);

            _numberOfSamples = 0;

            // The old mode is stored directly, so the DataMode setter later in SetDataMode still
            // sees a change to dm and records om as OldDataMode.
            _sv.Data.DataMode = om;
        }

        /// <summary>
        /// Opens the stored session: enables serialization, has Shared write its files, reloads all
        /// four stores and the device files, and recomputes the sample count.
        /// </summary>
        private void DataMode_Show(DataMode om, DataMode dm)
        {
            _sfv.SerializationIsEnabled = true;
            _sv.SerializationIsEnabled = true;
            _sessionselections.SerializationIsEnabled = true;
            _datasheet.SerializationIsEnabled = _sv.SerializationIsEnabled;

            Shared.Instance().WriteAllFiles();
            _sv.Load();
            _sfv.Load();
            _sessionselections.Load();
            _datasheet.Load();

            LoadSessionDevicesFile();

            _numberOfSamples = GetSessionNumberOfSamples();

            // As in DataMode_Idle, the old mode is written directly so the later setter call
            // registers the change.
            _sv.Data.DataMode = om;
        }

        /// <summary>
        /// Clears selections, data sheet, values, markers and open data files. Files on disk are
        /// deleted only when the previous mode was neither Record nor Pause, so a just-finished
        /// recording is kept.
        /// </summary>
        private void DataMode_Stop(DataMode om, DataMode dm)
        {
            lock (_sessionselections.Lock)
            {
                _sessionselections.Clear(false);
            }

            _datasheet.Clear(false);

            lock (_sv.Lock)
            {
                _sv.Clear(false);
                _sfv.Clear(true);

                // These go through the property setters, so each reset is saved and announced.
                // FileName and FileVersion are written to disk immediately.
                FileName = string.Empty;
                FileVersion = 0;
                FileLastModified = DateTime.MinValue;
                Created = DateTime.MinValue;

                foreach (var kv in Markers)
                {
                    kv.Value.Dispose();
                }
                Markers.Clear();
                ClearSessionValues();

                if (om != DataMode.Record && om != DataMode.Pause)
                {
                    Directory.EnumerateFiles(SessionDir).ToList().ForEach(f => File.Delete(f));
                }

                if (dm >= DataMode.Idle)
                {
                    _sv.Data.Created = DateTime.Now;
                }

                OnNotifyPropertyChanged("_Cleared");
            }
        }

        #endregion

        /// <summary>
        /// Only Record→Pause adds a marker, a "Pause" marker for all devices at the current elapsed
        /// time.
        /// </summary>
        private void AddMarkersOnDataModeChange(DataMode om, DataMode dm)
        {
            // Don't add if from None or Idle to Record
            if ((om == DataMode.None && dm == DataMode.Record) || (om == DataMode.Idle && dm == DataMode.Record))
            {
                return;
            }

            if (om == DataMode.Record && dm == DataMode.Pause)
            {
                AddMarkerForAll("Pause", MarkerActions.Pause);
            }
        }

        /// <summary>
        /// Runs the whole transition synchronously on the WPF dispatcher under a wait cursor. From
        /// None, Idle starts fresh, while Stop, Record and Pause all reopen the stored session as
        /// Stop. Going to None tears down the shared data and session state. Idle→Record
        /// initializes a new recording, and any other change into Idle resets. Afterwards the final
        /// mode is passed to Shared and stored in DataMode, every property is re-announced, and the
        /// shared data is asked to refresh.
        /// </summary>
        public void SetDataMode(DataMode om, DataMode dm)
        {
            using (new WaitCursor())
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Shared s = Shared.Instance();

                    AddMarkersOnDataModeChange(om, dm);
                    if (om == DataMode.None)
                    {
                        if (s.SessionData == null || s.SessionData.Destroyed == true)
                        {
                            // A fresh SessionSharedData replaces a missing or destroyed one before
                            // any store is loaded.
                            s.SessionData = new SessionSharedData();
                        }

                        if (dm == DataMode.Idle)
                        {
                            DataMode_Idle(om, dm);
                        }
                        else if (dm == DataMode.Stop)
                        {
                            DataMode_Show(om, dm);
                        }
                        else if (dm == DataMode.Record)
                        {
                            // dm is rewritten here, so Shared and the DataMode property below
                            // receive Stop rather than Record.
                            dm = DataMode.Stop;
                            DataMode_Show(om, dm);
                        }
                        else if (dm == DataMode.Pause)
                        {
                            dm = DataMode.Stop;
                            DataMode_Show(om, dm);
                        }
                    }
                    else if (dm == DataMode.None)
                    {
                        // Setting DataMode to None first records the mode just left in
                        // OldDataMode.
                        DataMode = DataMode.None;

                        using (SessionDataLock ssd = new SessionDataLock())
                        {
                            ssd.D.SetDestroyed();
                            ssd.D.Devices.Clear();
                            ssd.D.Latest.Clear();
                            ssd.D.TraceTypes.Clear();

                            // DataMode_Stop runs while the session data lock is held, and it
                            // deletes files only when om was neither Record nor Pause.
                            DataMode_Stop(om, dm);

                            _sv.SerializationIsEnabled = false;
                            _sfv.SerializationIsEnabled = false;
                            _sessionselections.SerializationIsEnabled = false;

                            // Replacing Shared.SessionData raises the change that
                            // shared_PropertyChanged uses to move the subscription to the new
                            // instance.
                            s.SessionData = new SessionSharedData();
                        }

                        OnNotifyPropertyChanged("_Cleared");
                    }
                    else if (om == DataMode.Idle && dm == DataMode.Record)
                    {
                        if (dm == DataMode.Record)
                        {
                            UserConfig uc = s.Config;

                            // Starts a recording: stamps the times, takes the sample rate from the
                            // user config, and gives the archive values a new uuid with version 1.
                            // It then writes the device files and _ProductInfo.txt into SessionDir
                            // and zeroes the counter in Shared.
                            _sv.SerializationIsEnabled = true;
                            _sv.Data.Created = DateTime.Now;
                            _sv.Data.LastModified = DateTime.Now;
                            _sv.Data.IdleSampleRate = 100;
                            _sv.Data.SampleRate = uc.SampleRate;
                            _sv.Data.Start = DateTime.Now;
                            _sv.SetDirty(true);

                            _sfv.SerializationIsEnabled = true;
                            _sfv.Data.CreationDateTime = DateTime.Now;
                            _sfv.Data.Uuid = Guid.NewGuid();
                            _sfv.Data.Version = 1;
                            _sfv.SetDirty(true);

                            _sessionselections.SerializationIsEnabled = true;
                            _datasheet.SerializationIsEnabled = _sv.SerializationIsEnabled;

                            SaveSessionDevicesFile();

                            using (StreamWriter sw = File.CreateText(Path.Combine(SessionDir, "_ProductInfo.txt")))
                            {
                                sw.WriteLine(Shared.Instance().AppName + " " + Shared.Instance().VersionString);
                            }

                            _numberOfSamples = 0;
                            s.SetSampleRate(_sv.Data.SampleRate);
                            s.SetNumberOfSamples(_numberOfSamples);
                        }
                    }
                    else if (dm == DataMode.Idle)
                    {
                        s.SetDataMode(DataMode.None); // To cause updates below to clear stuff...
                        DataMode_Idle(om, dm);
                    }

                    s.SetDataMode(dm);
                    if (dm == DataMode.Pause) // When record is paused we save the session dir
                    {
                        Shared.Instance().WriteAllFiles();
                    }

                    DataMode = dm;

                    OnNotifyPropertyChanged("Markers");
                    OnNotifyPropertyChanged("StartDateTime");
                    OnNotifyPropertyChanged("NumberOfSamples");
                    OnNotifyPropertyChanged("ElapsedTimeSeconds");
                    OnNotifyPropertyChanged("ElapsedTimeMilliSeconds");
                    OnNotifyPropertyChanged("ElapsedTimeSpan");
                    OnNotifyPropertyChanged("Window");
                    OnNotifyPropertyChanged("SampleRate");
                    OnNotifyPropertyChanged("IdleSampleRate");
                    OnNotifyPropertyChanged("FileName");
                    OnNotifyPropertyChanged("FileLastModified");
                    OnNotifyPropertyChanged("Created");
                    OnNotifyPropertyChanged("ElapsedTicksSinceStart");
                    OnNotifyPropertyChanged("_Markers");
                    OnNotifyPropertyChanged("_SelectionsChanged");

                    // Resets Shared's sample count for a recording that does not resume from
                    // Pause, so a resumed recording keeps counting.
                    if (om != DataMode.Pause && dm == DataMode.Record)
                    {
                        s.SetNumberOfSamples(_numberOfSamples);
                    }

                    if (dm == DataMode.Idle || dm == DataMode.None)
                    {
                        OnNotifyPropertyChanged("_Cleared");
                    }

                    // After teardown to None no refresh request is sent to the new shared data.
                    if (dm != DataMode.None)
                    {
                        Shared.Instance().SessionData.Notify("_Refresh");
                    }
                });
            }
        }
    }
}
