/*
 * Exposes a recording session to the WPF UI and keeps that view in step with the session, the
 * shared session data and the devices it holds. Property reads mostly forward to the wrapped
 * Session. Session change events come back through Session_PropertyChanged and are re-raised under
 * this view's own property names. Device lists from the shared data are turned into TraceType
 * entries: one per channel, created when a device has DeviceInfo and removed when the device
 * leaves. The view must be constructed, then Init called, before members that use the shared data
 * run. SessionViewSamplingInfo listens to a view and mirrors its Window and DataMode into its own
 * notifying properties.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using OBRAZO.CommUpdate;
using OBRAZO.Config;
using OBRAZO.Utils;
using PELRETO.Flatbuffers;
using MyoDAQ.BackstageViews.RecentFiles;
using Newtonsoft.Json;

#pragma warning disable CS4014
namespace OBRAZO.Session
{
    public class SessionView : NotifyPropertyChanged
    {
        private double _currentPosition = 0.0;
        private bool _isClosing = false;
        private SessionSharedData _ssd;
        private Session _session;
        private SessionViewDefaultValues _defaultValues;
        private ulong _startTickCount = 0;
        private bool _isBackstageOpen = false;

        public Task LoadFile(string filename, bool setSessionFileName = false, bool showWaitCursor = true,
            int timeToSleepBetweenModeChange = 200, bool clearSessionFileName = false, bool addToRecents = true)
        {
            // The whole load runs on a thread-pool task that the caller may await. Mode changes
            // are marshalled to the UI thread with Dispatcher.Invoke, while the file read and the
            // sleeps stay on the worker thread.
            return Task.Run(() =>
            {
                using (new WaitCursor(showWaitCursor))
                {
                    // The target is the session view Shared marks as active, which need not be
                    // this instance.
                    SessionView sv = Shared.Instance().ActiveSessionView;
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // The mode is switched to None before loading, and Stop after, so the
                        // file is never read while the session is collecting or viewing.
                        sv.SetDataMode(sv.DataMode, DataMode.None);
                    });
                    // A non-positive value skips both pauses; the default of 200 waits 200 ms
                    // before and after the load.
                    if (timeToSleepBetweenModeChange > 0)
                    {
                        Thread.Sleep(timeToSleepBetweenModeChange);
                    }
                    Shared.Instance().LoadFromFile(filename);
                    if (setSessionFileName)
                    {
                        sv.FileName = filename;
                    }
                    if (timeToSleepBetweenModeChange > 0)
                    {
                        Thread.Sleep(timeToSleepBetweenModeChange);
                    }
                    // When both setSessionFileName and clearSessionFileName are true, the name is
                    // set and then cleared, so it ends up empty.
                    if (clearSessionFileName)
                    {
                        sv.FileName = string.Empty;
                    }
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        sv.SetDataMode(sv.DataMode, DataMode.Stop);
                    });
                    if (addToRecents)
                    {
                        // The recents entry is only added after the mode is back to Stop, and
                        // is stamped with local time.
                        RecentFilesModel.AddEntry(filename, DateTime.Now);
                    }
                }
            });
        }

        public void Notify(string name)
        {
            OnNotifyPropertyChanged(name);
        }

        /// <summary>
        /// Each call returns a new SessionViewSamplingInfo that subscribes to this view's
        /// PropertyChanged event.
        /// </summary>
        public SessionViewSamplingInfo CreateSamplingInfo()
        {
            return new SessionViewSamplingInfo(this);
        }

        #region Sampling info

        /// <summary>
        /// Taken once when the field is initialised; DataCollectionSampleRate reads and writes
        /// through this reference.
        /// </summary>
        private Shared _shared = Shared.Instance();

        /// <summary>
        /// The collection rate stored in Shared's config, separate from the session's own
        /// SampleRate below.
        /// </summary>
        public uint DataCollectionSampleRate
        {
            get => _shared.Config.SampleRate;
            set
            {
                // The value changes only when it differs and BeginUpdate succeeds; EndUpdate is
                // then called once after the notification.
                if ((_shared.Config.SampleRate != value) && BeginUpdate())
                {
                    _shared.SetConfigSampleRate(value);
                    OnNotifyPropertyChanged(nameof(DataCollectionSampleRate));
                    EndUpdate();
                }
            }
        }

        #endregion Sampling info

        #region SampleRate

        private uint _maxSampleRate = 1000;
        /// <summary>
        /// Candidate rates offered to the UI; ValidSampleRates filters them by MaxSampleRate.
        /// </summary>
        private uint[] _validSampleRates = { 1, 5, 10, 20, 40, 100, 250, 500, 1000 };

        public uint MaxSampleRate
        {
            get => _maxSampleRate;
            // Set only from UpdateMaxSampleRate. ValidSampleRates is also notified, because its
            // filtered result depends on this value.
            private set
            {
                if ((_maxSampleRate != value) && BeginUpdate())
                {
                    _maxSampleRate = value;
                    OnNotifyPropertyChanged(nameof(MaxSampleRate));
                    OnNotifyPropertyChanged(nameof(ValidSampleRates));
                    EndUpdate();
                }
            }
        }

        public uint SampleRate
        {
            get => _session.SampleRate;
            set
            {
                if ((_session.SampleRate != value) && BeginUpdate())
                {
                    // The session rate and the three dependent notifications run on the UI thread.
                    // EndUpdate is called inside the same invoke, so it pairs with the BeginUpdate
                    // above once the invoke returns.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        _session.SampleRate = value;
                        OnNotifyPropertyChanged(nameof(SampleRate));
                        OnNotifyPropertyChanged(nameof(TimeBetweenSamplesInMs));
                        OnNotifyPropertyChanged(nameof(SamplesPrWindow));
                        EndUpdate();
                    });
                }
            }
        }

        /// <summary>
        /// A rate of 250 gives 4 ms. Because the division is in double, a rate of 0 gives positive
        /// infinity instead of an exception.
        /// </summary>
        public double TimeBetweenSamplesInMs => 1000.0 / SampleRate;

        /// <summary>
        /// A 15 s window at 1000 samples per second gives 15000.
        /// </summary>
        public double SamplesPrWindow => Window * SampleRate;

        #endregion SampleRate

        #region Window

        public uint Window => _session.Window;

        public double WindowAsDouble => _session.WindowAsDouble;

        /// <summary>
        /// In Idle mode the sample count is reset to 0 before the session window changes; in every
        /// other mode the sample count is kept.
        /// </summary>
        public void UpdateWindow(double w)
        {
            if (DataMode == DataMode.Idle)
            {
                _session.SetNumberOfSamples(0);
            }

            _session.UpdateWindow(w);
        }

        #endregion Window

        #region CurrentPosition

        public double CurrentPosition
        {
            get => _currentPosition;
            // The check is against the raw value, but what is stored is clamped to [0,
            // ElapsedTimeSeconds]. For example, 12 with 10 s elapsed stores 10, and -3 stores 0.
            set
            {
                if ((_currentPosition != value) && BeginUpdate())
                {
                    using (new SoftLock())
                    {
                        _currentPosition = Math.Max(0, Math.Min(value, ElapsedTimeSeconds));
                    }
                    OnNotifyPropertyChanged(nameof(CurrentPosition));
                    OnNotifyPropertyChanged(nameof(CurrentPositionMilliseconds));
                    EndUpdate();
                }
            }
        }

        /// <summary>
        /// Truncates toward zero: 2.5 s gives 2500 and 0.0009 s gives 0.
        /// </summary>
        public ulong CurrentPositionMilliseconds => (ulong)(CurrentPosition * 1000.0);

        /// <summary>
        /// Zero means one window width. With a position of 20 and a 15 s window the result is 5;
        /// from 10 it stops at 0 instead of going negative.
        /// </summary>
        public void MoveLeft(double seconds = 0.0)
        {
            if (seconds == 0.0)
            {
                seconds = Window;
            }
            if (CurrentPosition > seconds)
            {
                CurrentPosition -= seconds;
            }
            else
            {
                CurrentPosition = 0.0;
            }
        }

        /// <summary>
        /// Zero means one window width. With a 15 s window and 30 s elapsed, 5 moves to 20; from 20
        /// the step would overshoot, so the position becomes 30 - 15 = 15. If less than one window
        /// has elapsed, the difference is negative and the setter clamps it to 0.
        /// </summary>
        public void MoveRight(double seconds = 0.0)
        {
            if (seconds == 0.0)
            {
                seconds = Window;
            }
            if ((CurrentPosition + seconds) < (ElapsedTimeSeconds))
            {
                CurrentPosition += seconds;
            }
            else
            {
                CurrentPosition = ElapsedTimeSeconds - Window;
            }
        }

        #endregion CurrentPosition

        #region NumberOfSamples

        public ulong NumberOfSamples => _session.NumberOfSamples;

        #endregion NumberOfSamples

        #region IsClosing

        /// <summary>
        /// While true, Session_PropertyChanged stops relaying session changes to the UI.
        /// </summary>
        public bool IsClosing
        {
            get => _isClosing;
            set
            {
                if ((_isClosing != value) && BeginUpdate())
                {
                    _isClosing = value;
                    OnNotifyPropertyChanged(nameof(IsClosing));
                    EndUpdate();
                }
            }
        }

        #endregion IsClosing

        #region ElapsedTimeSpanString

        /// <summary>
        /// Built from the session's millisecond count, with milliseconds left out of the text.
        /// </summary>
        public string ElapsedTimeSpanString => Stuff.DurationToStringWithoutMilliseconds(TimeSpan.FromMilliseconds(ElapsedTimeMilliseconds));

        #endregion ElapsedTimeSpanString

        #region ElapsedTimeMilliseconds

        public ulong ElapsedTimeMilliseconds => _session.ElapsedTimeMilliSeconds;

        #endregion ElapsedTimeMilliseconds

        #region ElapsedTimeSeconds

        public double ElapsedTimeSeconds => _session.ElapsedTimeSeconds;

        #endregion ElapsedTimeSeconds

        #region ElapsedTimeSpan

        public TimeSpan ElapsedTimeSpan => _session.ElapsedTimeSpan;

        #endregion ElapsedTimeSpan

        #region StartDateTime

        public DateTime StartDateTime => _session.StartDateTime;

        #endregion StartDateTime

        #region OldDataMode

        public DataMode OldDataMode => _session.OldDataMode;

        #endregion OldDataMode

        #region DataMode

        public DataMode DataMode => _session.DataMode;

        #endregion DataMode

        /// <summary>
        /// Only the session event is attached here; shared data and defaults are wired up in Init.
        /// </summary>
        public SessionView(Session session)
        {
            _session = session;
            _session.PropertyChanged += Session_PropertyChanged;
        }
        /// <summary>
        /// Loads the defaults, takes the current SessionData, subscribes to it and to Shared, then
        /// builds trace types for the devices already present. DoDispose detaches these same
        /// handlers.
        /// </summary>
        public void Init()
        {
            LoadDefaults();
            _ssd = Shared.Instance().SessionData;
            _ssd.PropertyChanged += ssd_PropertyChanged;
            Shared.Instance().PropertyChanged += shared_PropertyChanged;
            UpdateTraceTypes();
        }

        private void shared_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A new SessionData object replaces the old one: handlers move from the old one to the
            // new one and trace types and rates are rebuilt from it.
            if (e.PropertyName == nameof(OBRAZO.Config.Shared.SessionData))
            {
                // The handler is removed from the old object first, so the old data no longer
                // drives this view.
                _ssd.PropertyChanged -= ssd_PropertyChanged;
                _ssd = Shared.Instance().SessionData;
                _ssd.PropertyChanged += ssd_PropertyChanged;
                UpdateTraceTypes();
                UpdateSampleRate();
            }
        }

        /// <summary>
        /// A device list change, or destruction of the data, rebuilds trace types and rates; a
        /// DeviceInfo change only recomputes the maximum rate.
        /// </summary>
        private void ssd_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(OBRAZO.Config.SessionSharedData.Destroyed):
                case nameof(OBRAZO.Config.SessionSharedData.Devices):
                    UpdateTraceTypes();
                    UpdateSampleRate();
                    break;
                case "DeviceInfo":
                    UpdateMaxSampleRate();
                    break;
            }
        }

        /// <summary>
        /// Reconciles TraceTypes with the Devices map by device id. For example, trace types for
        /// ids {1,2} and devices {2,3} give newDeviceIds {3} and removedDeviceIds {1}; id 2 is left
        /// alone.
        /// </summary>
        private void UpdateTraceTypes()
        {
            using (SessionDataLock ed = new SessionDataLock(_ssd))
            {
                var devices = ed.D.Devices;
                // With no devices every trace type is dropped at once and listeners are notified;
                // the diff below is skipped.
                if (devices.Count == 0)
                {
                    ed.D.TraceTypes.Clear();
                    ed.NotifyAll(SessionDataLock.DataTypes.TraceTypes);
                    return;
                }

                // What exists in TraceTypes
                List<ulong> deviceidsInTraceType = ed.D.TraceTypes.Select(x => x.DeviceId).Distinct().ToList();
                // What exists in Devices
                List<ulong> devicesinSessionData = devices.Keys.ToList();

                List<ulong> newDeviceIds =
                    devicesinSessionData.Except(deviceidsInTraceType).ToList(); // stuff that is in Devices but not in TraceTypes
                List<ulong> removedDeviceIds =
                    deviceidsInTraceType.Except(devicesinSessionData).ToList(); // stuff that is in TraceType but not in Devices

                foreach (ulong deviceid in newDeviceIds)
                {
                    IDevice d = devices[deviceid];
                    // Every newly seen device gets the handler, so later DeviceInfo arrival
                    // creates its trace types.
                    d.PropertyChanged += IDevice_PropertyChanged;
                    if (d.DeviceInfo != null)
                    {
                        // IDevice_PropertyChanged opens its own SessionDataLock on the same data,
                        // so this lock is released around the call and taken again afterwards.
                        ed.Unlock();
                        IDevice_PropertyChanged(d, new PropertyChangedEventArgs(nameof(IDevice.DeviceInfo)));
                        // the above also updates trace types
                        ed.Lock();
                    }
                }

                foreach (ulong deviceid in removedDeviceIds)
                {
                    // The removed id is no longer in Devices, so the handler is detached through
                    // the device its trace types hold.
                    TraceType[] remove = ed.D.TraceTypes.Where(x => x.DeviceId == deviceid).ToArray();
                    foreach (TraceType r in remove)
                    {
                        r.Device.PropertyChanged -= IDevice_PropertyChanged;
                        // Removed is set before the entry leaves the collection, so code still
                        // holding the TraceType can see it is gone.
                        r.Removed = true;
                        ed.D.TraceTypes.Remove(r);
                    }
                }
            }
        }

        /// <summary>
        /// Visits every device under the lock and calls UpdateSampleRateForDevice for each.
        /// </summary>
        private void UpdateSampleRate()
        {
            using (SessionDataLock ed = new SessionDataLock(_ssd))
            {
                foreach (KeyValuePair<ulong, IDevice> device in ed.D.Devices)
                {
                    UpdateSampleRateForDevice(device.Value);
                }
            }
        }

        /// <summary>
        /// Takes the highest MaxSamplesPrSecond over devices that have DeviceInfo. Devices at 500
        /// and 1000 give 1000; a 250-only device limits ValidSampleRates to 1 through 250.
        /// </summary>
        private void UpdateMaxSampleRate()
        {
            using (SessionDataLock ed = new SessionDataLock(_ssd))
            {
                ushort maxRate = 0;
                foreach (KeyValuePair<ulong, IDevice> device in ed.D.Devices)
                {
                    if (device.Value?.DeviceInfo != null)
                    {
                        maxRate = Math.Max(maxRate, device.Value.DeviceInfo.MaxSamplesPrSecond);
                    }
                }
                // When no device reports a rate, the maximum stays at its previous value (1000
                // initially) instead of dropping to 0.
                if (maxRate > 0)
                {
                    MaxSampleRate = maxRate;
                }
            }
        }

        private void UpdateSampleRateForDevice(IDevice d)
        {
        }

        /// <summary>
        /// Runs for any property change on a subscribed device, and is also called directly from
        /// UpdateTraceTypes. Trace types are created only once per device: they are skipped when
        /// any entry already has the device's id.
        /// </summary>
        private void IDevice_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            using (SessionDataLock ed = new SessionDataLock(_ssd))
            {
                using (new SoftLock())
                {
                    // Create trace type
                    IDevice d = sender as IDevice;

                    if (d.DeviceInfo != null)
                    {
                        if (!ed.D.TraceTypes.Any(x => x.DeviceId == d.DeviceId))
                        {
                            foreach (DeviceChannelT c in d.DeviceInfo.Channels)
                            {
                                // A TraceType whose type is still Unknown after construction takes
                                // the type from the channel description. Channel types other than
                                // Force, Tension and Temperature stay Unknown.
                                TraceType tt = new TraceType(d, c.Number, this) { Device = d, Channel = c.Number };
                                if (tt.Type == ChannelTypes.Unknown)
                                {
                                    if (c.ChannelType == ChannelTypes.Force)
                                    {
                                        tt.SetForce();
                                    }
                                    else if (c.ChannelType == ChannelTypes.Tension)
                                    {
                                        tt.SetTension();
                                    }
                                    else if (c.ChannelType == ChannelTypes.Temperature)
                                    {
                                        tt.SetTemp();
                                    }
                                }
                                // The lock is released for the add and its notification, so
                                // handlers of the collection and of the TraceTypes change run
                                // without it.
                                ed.Unlock();
                                ed.D.TraceTypes.Add(tt);
                                ed.D.Notify(nameof(SessionSharedData.TraceTypes));
                                ed.Lock();
                            }
                        }
                        // Update sample rate
                        UpdateSampleRateForDevice(d);
                    }
                }
            }
        }

        /// <summary>
        /// The getter filters on every read, so the result follows MaxSampleRate. The setter
        /// replaces the full candidate list, and later reads filter that list instead.
        /// </summary>
        public uint[] ValidSampleRates
        {
            get => _validSampleRates.Where(x => x <= MaxSampleRate).ToArray();

            set
            {
                _validSampleRates = value;
                OnNotifyPropertyChanged(nameof(ValidSampleRates));
            }
        }

        #region GetSessionData

        /// <summary>
        /// Reads from the session file; unlike GetSessionValues, the end index is passed through
        /// without clamping.
        /// </summary>
        public long GetSessionValuesFromFile(IDevice device, int channel, ulong start, ulong end,
           SessionResponseFunctionSingle func = null)
        {
            return _session.GetSessionValuesFromFile(device, channel, start, end, func);
        }

        public void GetSessionValues(IDevice device, int channel, ulong start, ulong end,
            SessionResponseFunctionSingle func = null)
        {
            // The end is clamped to the samples collected so far: a request for 0..5000 with 3000
            // samples becomes 0..3000.
            end = Math.Min(NumberOfSamples, end);
            _session.GetSessionValues(device, channel, start, end, func);
        }

        #endregion GetSessionData

        #region Markers

        /// <summary>
        /// Combines a device's markers with the all-devices markers unless alldevices is false,
        /// sorted by Time and then by Channel.
        /// </summary>
        public Marker[] GetMarkersForDevice(ulong deviceid, bool alldevices = true)
        {
            // When the request is already for the all-devices list, the extra merge is turned off
            // so that list is not added twice.
            if (deviceid == Constants.AllDevices)
            {
                alldevices = false; // Dont run twice :)
            }

            List<Marker> alldevicesMarkers = alldevices ? _session.GetMarkersForDevice(Constants.AllDevices)?.MarkersArray.ToList() : null;

            List<Marker> markers = _session.GetMarkersForDevice(deviceid)?.MarkersArray.ToList();
            // A device with no Markers object gives an empty list, so sorting below never sees
            // null.
            markers = markers ?? new List<Marker>();

            if (alldevicesMarkers != null && markers != null)
            {
                markers.AddRange(alldevicesMarkers);
            }

            markers.Sort((x, y) =>
            {
                int f = x.Time.CompareTo(y.Time);
                if (f == 0)
                {
                    f = x.Channel.CompareTo(y.Channel);
                }
                return f;
            }); // this is the place where i sort markers for channel markers 

            // Entries equal under Marker's equality are reduced to one before returning.
            return markers.Distinct().ToArray();
        }

        /// <summary>
        /// Unlike most setters here, this one does not go through BeginUpdate/EndUpdate; it
        /// notifies whenever the value changes. It starts as true.
        /// </summary>
        public bool IsAutoRangeForAllDevicesEnabled
        {
            get => _autoRangeEnabledForAllDevices;
            set
            {
                if (_autoRangeEnabledForAllDevices != value)
                {
                    _autoRangeEnabledForAllDevices = value;
                    OnNotifyPropertyChanged(nameof(IsAutoRangeForAllDevicesEnabled));
                }
            }
        }

        private bool _autoRangeEnabledForAllDevices = true;

        public void AddMarkerForAll(string text, MarkerActions? action, double? time = null, bool? notify = null)
        {
            _session.AddMarkerForAll(text, action, time, notify);
        }

        /// <summary>
        /// Nothing is added when the device has no Markers or the session is Idle. Each marker id
        /// is the current Shared clock value.
        /// </summary>
        public void AddMarker(ulong deviceid, uint[] channels, double time, string text, bool canMove = true)
        {
            Markers ms = _session.GetMarkersForDevice(deviceid);
            if ((ms == null)
                || (DataMode == DataMode.Idle))
            {
                return;
            }
            // An empty channel list becomes a single channel 0, which stands for all channels; one
            // marker is appended per listed channel.
            if (channels.Length == 0) // All
            {
                channels = new uint[1];
            }
            foreach (uint channel in channels)
            {
                Marker marker = new Marker { Id = Shared.Instance().Clock().Value, DeviceId = deviceid, Channel = (ushort)channel, Text = text, Time = time, CanMove = canMove };
                ms.AppendMarker(marker);
            }
        }

        public void UpdateMarker(Marker m, double time)
        {
            _session.GetMarkersForDevice(m.DeviceId).MoveMarker(m, time);
        }

        public void DeleteMarker(Marker m)
        {
            _session.DeleteMarker(m);
        }

        #endregion Markers

        #region Selections

        public SessionSelections[] GetSelectionsForDevice(ulong deviceid, uint channel,
            bool includeNotVisibleSelections = false)
        {
            return _session.GetSelectionsForDevice(deviceid, channel, includeNotVisibleSelections);
        }

        public SessionSelections[] GetSelectionsForDevice(ulong deviceid, bool includeNotVisibleSelections = false)
        {
            return _session.GetSelectionsForDevice(deviceid, includeNotVisibleSelections);
        }

        public void AddSelectionToDataSheet(SessionSelections s)
        {
            _session.AddSelectionToDataSheet(s);
            // The change named after UpdateSelectionsForDevice serves as the common refresh signal
            // that every selection edit in this region raises.
            OnNotifyPropertyChanged(nameof(UpdateSelectionsForDevice));
        }

        public void RemoveSelectionFromDataSheet(ulong deviceId, ulong selectionId)
        {
            _session.RemoveSelectionFromDataSheet(deviceId, selectionId);
            OnNotifyPropertyChanged(nameof(UpdateSelectionsForDevice));
        }

        public void SetDataSheetName(ulong deviceId, ulong selectionId, string text)
        {
            _session.SetDataSheetName(deviceId, selectionId, text);
            OnNotifyPropertyChanged(nameof(UpdateSelectionsForDevice));
        }

        public void ClearDataSheet()
        {
            _session.ClearDataSheet();
            OnNotifyPropertyChanged(nameof(UpdateSelectionsForDevice));
        }

        public void UpdateSelectionsForDevice(SessionSelections s)
        {
            _session.UpdateSelectionsForDevice(s);

            OnNotifyPropertyChanged(nameof(UpdateSelectionsForDevice));
        }

        public SessionSelections CreateSelection(ulong deviceid, uint channel, double start, double end)
        {
            // Reversed bounds are swapped, so (5, 2) creates a selection from 2 to 5.
            if (start > end)
            {
                double a = start;
                start = end;
                end = a;
            }
            SessionSelections selection = _session.CreateSelection(deviceid, channel, start, end);

            OnNotifyPropertyChanged(nameof(UpdateSelectionsForDevice));

            return selection;
        }

        public void DeleteSelection(SessionSelections s)
        {
            OnNotifyPropertyChanged(nameof(UpdateSelectionsForDevice));
        }

        public void DeleteSections(SessionSelections[] s)
        {
            foreach (SessionSelections ss in s)
            {
                _session.RemoveSelections(s);
            }

            OnNotifyPropertyChanged(nameof(UpdateSelectionsForDevice));
        }

        #endregion Selections

        /// <summary>
        /// Reads _ssd directly, so Init must have run first.
        /// </summary>
        public ObservableCollection<TraceType> TraceTypes => _ssd.TraceTypes;

        public uint FileVersion
        {
            get => _session.FileVersion;
            set => _session.FileVersion = value;
        }

        public string FileName
        {
            get => _session.FileName;
            // There is no equality check, so setting the same name notifies again whenever
            // BeginUpdate succeeds.
            set
            {
                if (BeginUpdate())
                {
                    _session.FileName = value;
                    OnNotifyPropertyChanged(nameof(FileName));
                    EndUpdate();
                }
            }
        }

        public void SetDataMode(DataMode om, DataMode dm)
        {
            _session.SetDataMode(om, dm);
        }

        /// <summary>
        /// Idle resets the session sample count to 0. A change named ResetTime is raised in every
        /// mode as a signal to listeners.
        /// </summary>
        public void ResetTime(DataMode dm)
        {
            if (dm == DataMode.Idle)
            {
                _session.SetNumberOfSamples(0);
            }
            OnNotifyPropertyChanged(nameof(ResetTime));
        }

        public DataSheetModel DataSheet => _session.DataSheet;

        public bool DataModeIsIdle => DataMode == DataMode.Idle;
        /// <summary>
        /// Pause counts as collecting, so data is present in both collecting states.
        /// </summary>
        public bool DataModeIsCollecting => DataMode == DataMode.Record || DataMode == DataMode.Pause;
        public bool DataModeIsViewing => DataMode == DataMode.Stop;
        /// <summary>
        /// True for Record, Pause and Stop; false for Idle and None.
        /// </summary>
        public bool DataModeHasData => (DataModeIsCollecting) || DataModeIsViewing;
        /// <summary>
        /// Running means Idle or Record only; Pause is not running.
        /// </summary>
        public bool DataModeIsRunning => DataMode == DataMode.Idle || DataMode == DataMode.Record;

        /// <summary>
        /// The channel argument is 1-based: channel 1 reads Channels[0]. An unknown device id gives
        /// a default ConvertUnit instead of throwing.
        /// </summary>
        public ConvertUnit GetConvertFileUnitsForDevice(ulong deviceId, int channel)
        {
            ConvertUnit c = null;
            using (SessionDataLock ed = new SessionDataLock(_ssd))
            {
                if (ed.D.Devices.ContainsKey(deviceId))
                {
                    c = new ConvertUnit(ed.D.Devices[deviceId].DeviceInfo.Channels[channel - 1].Unit);
                }
                else
                {
                    c = new ConvertUnit();
                }
            }

            return c;
        }

        public ConvertUnit GetDefaultConvertUnit()
        {
            return new ConvertUnit(UnitConversionTypes.Mn, UnitConversionTypes.Mn);
        }

        #region IsBackstageOpen

        public bool IsBackstageOpen
        {
            get => _isBackstageOpen;
            set
            {
                if ((_isBackstageOpen != value) && BeginUpdate())
                {
                    _isBackstageOpen = value;
                    OnNotifyPropertyChanged(nameof(IsBackstageOpen));
                    EndUpdate();
                }
            }
        }

        #endregion IsBackstageOpen

        public void CloseBackstage()
        {
        }

        /// <summary>
        /// Detaches the handlers attached in the constructor and Init, before base disposal runs.
        /// </summary>
        protected override void DoDispose(bool isDisposing)
        {
            if (isDisposing)
            {
                _session.PropertyChanged -= Session_PropertyChanged;
                Shared.Instance().PropertyChanged -= shared_PropertyChanged;
                _ssd.PropertyChanged -= ssd_PropertyChanged;
            }

            base.DoDispose(isDisposing);
        }

        /// <summary>
        /// Translates session change names into this view's notifications. Nothing is relayed when
        /// there is no application dispatcher or while IsClosing is true.
        /// </summary>
        private void Session_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if ((Application.Current == null) || (Application.Current.Dispatcher == null))
            {
                return;
            }
            if (!IsClosing)
            {
                switch (e.PropertyName)
                {
                    case nameof(Session.ElapsedTimeMilliSeconds):
                        OnNotifyPropertyChanged(nameof(ElapsedTimeMilliseconds));
                        break;

                    case nameof(Session.FileName):
                        OnNotifyPropertyChanged(nameof(FileName));
                        break;

                    case nameof(Session.ElapsedTimeSpan):
                        OnNotifyPropertyChanged(nameof(ElapsedTimeSpan));
                        OnNotifyPropertyChanged(nameof(ElapsedTimeSpanString));
                        break;

                    case nameof(Session.Window):
                        OnNotifyPropertyChanged(nameof(Window));
                        break;

                    case nameof(Session.NumberOfSamples):
                        // Invoke blocks the raising thread until the UI thread has updated. While
                        // running, the cursor follows the end of the data, for example 12.5 s
                        // elapsed puts CurrentPosition at 12.5.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            if (DataModeIsRunning)
                            {
                                CurrentPosition =
                                    ElapsedTimeSeconds;
                                OnNotifyPropertyChanged(nameof(NumberOfSamples));
                                OnNotifyPropertyChanged("Elapsed");
                            }
                        });
                        break;

                    case nameof(Session.DataMode):
                        OnNotifyPropertyChanged(nameof(DataMode));
                        {
                            // Entering Idle, Record or Stop moves the cursor to the start; Pause
                            // and None keep the current position.
                            if (DataModeIsRunning)
                            {
                                CurrentPosition = 0;
                            }
                            else if (DataModeIsViewing)
                            {
                                CurrentPosition = 0;
                            }
                        }
                        break;

                    case nameof(Session.DataSheet):
                        // Updates Samplesheet!
                        OnNotifyPropertyChanged(nameof(Session.DataSheet));
                        break;
                    case "_Markers":
                        OnNotifyPropertyChanged("_Markers");
                        break;

                    case "_SelectionsChanged":
                        OnNotifyPropertyChanged("_SelectionsChanged");
                        break;

                    // A session clear empties trace types and devices through ClearEverything
                    // instead of being relayed.
                    case "_Cleared":
                        ClearEverything();
                        break;

                    case nameof(Session.Created):
                        OnNotifyPropertyChanged(nameof(StartDateTime));
                        OnNotifyPropertyChanged("Elapsed");
                        break;
                }
            }
        }

        /// <summary>
        /// Marks every trace type Removed before clearing both collections, so holders of those
        /// objects can see they are gone. Listeners get a "_ClearEverything" change and a Sync
        /// notification from the lock.
        /// </summary>
        private void ClearEverything()
        {
            using (SessionDataLock ed = new SessionDataLock(_ssd))
            {
                foreach (TraceType tt in ed.D.TraceTypes)
                {
                    tt.Removed = true;
                }
                ed.D.TraceTypes.Clear();
                ed.D.Devices.Clear();
                OnNotifyPropertyChanged("_ClearEverything");
                ed.NotifyAll(SessionDataLock.DataTypes.Sync);
            }
        }

        /// <summary>
        /// Reads defaults from a JSON file in the local data folder. A missing file, malformed JSON
        /// or a null result falls back to a 15 s window and 1000 samples per second. Other
        /// failures, such as a missing directory, are not caught.
        /// </summary>
        private void LoadDefaults()
        {
            try
            {
                string fn = Path.Combine(Shared.Instance().LocalDataDir, "SessionViewDefaults.json");
                _defaultValues = JsonConvert.DeserializeObject<SessionViewDefaultValues>(File.ReadAllText(fn));
            }
            catch (JsonException)
            {
            }
            catch (FileNotFoundException)
            {
            }
            if (_defaultValues == null)
            {
                _defaultValues = new SessionViewDefaultValues { Window = 15, SampleRate = 1000 };
            }
        }
    }

    /// <summary>
    /// Mirrors a SessionView for bindings. Window and DataMode are copied when the view raises
    /// those names; SampleRate is read straight from the view. The mirrored Window starts at 15 and
    /// DataMode at None until the view reports a change.
    /// </summary>
    public class SessionViewSamplingInfo : NotifyPropertyChanged
    {
        private SessionView _asv;
        private ulong _sampleRate = 100;
        private DataMode _dataMode = DataMode.None;
        private uint _window = 15;

        public SessionViewSamplingInfo(SessionView asv)
        {
            _asv = asv;
            _asv.PropertyChanged += _asv_PropertyChanged;
        }

        /// <summary>
        /// Dispose detaches from the view; until then the view's event keeps this object
        /// reachable, so the finalizer is not reached before it.
        /// </summary>
        ~SessionViewSamplingInfo()
        {
            _asv.PropertyChanged -= _asv_PropertyChanged;
        }

        /// <summary>
        /// Disposing detaches from the view's event, so the view no longer updates this object.
        /// </summary>
        protected override void DoDispose(bool isDisposing)
        {
            if (isDisposing)
            {
                _asv.PropertyChanged -= _asv_PropertyChanged;
            }

            base.DoDispose(isDisposing);
        }

        public uint SampleRate => _asv.SampleRate;

        private bool IsIdle => _dataMode == DataMode.Idle;

        private bool IsStopped => _dataMode == DataMode.None;

        private bool IsStarted => _dataMode == DataMode.Record;

        private bool IsViewing => _dataMode == DataMode.Stop;

        /// <summary>
        /// Set only from the view's DataMode change; the old value is kept so the flag for the mode
        /// being left can be raised.
        /// </summary>
        public DataMode DataMode
        {
            get => _dataMode;
            private set
            {
                if ((_dataMode != value) && BeginUpdate())
                {
                    DataMode oldValue = _dataMode;
                    _dataMode = value;
                    OnNotifyPropertyChanged(nameof(DataMode));

                    // Only one group of flags is raised per change, checked in order Idle, None,
                    // Record, Stop; a change from None to Record only notifies
                    // IsStopped.
                    if ((oldValue == DataMode.Idle) || (value == DataMode.Idle))
                    {
                        // SampleRate is raised together with IsIdle, so bindings re-read the rate
                        // when Idle is entered or left, for example on Idle to Stop.
                        OnNotifyPropertyChanged(nameof(IsIdle));
                        OnNotifyPropertyChanged(nameof(SampleRate));
                    }
                    else if ((oldValue == DataMode.None) || (value == DataMode.None))
                    {
                        OnNotifyPropertyChanged(nameof(IsStopped));
                    }
                    else if ((oldValue == DataMode.Record) || (value == DataMode.Record))
                    {
                        OnNotifyPropertyChanged(nameof(IsStarted));
                    }
                    else if ((oldValue == DataMode.Stop) || (value == DataMode.Stop))
                    {
                        OnNotifyPropertyChanged(nameof(IsViewing));
                    }

                    EndUpdate();
                }
            }
        }

        /// <summary>
        /// Updated only by the view's Window notification, so it can lag behind the view until one
        /// arrives.
        /// </summary>
        public uint Window
        {
            get => _window;
            private set
            {
                if ((_window != value) && BeginUpdate())
                {
                    _window = value;
                    OnNotifyPropertyChanged(nameof(Window));
                    EndUpdate();
                }
            }
        }

        public SessionView ActiveSessionView => _asv;

        /// <summary>
        /// Only three names are handled: SampleRate is forwarded, while Window and DataMode are
        /// copied into the local setters, which raise their own changes only when the value
        /// differs.
        /// </summary>
        private void _asv_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(SessionView.SampleRate):
                    OnNotifyPropertyChanged(nameof(SampleRate));
                    break;

                case nameof(SessionView.Window):
                    Window = _asv.Window;
                    break;

                case nameof(SessionView.DataMode):
                    DataMode = _asv.DataMode;
                    break;
            }
        }
    }
}
