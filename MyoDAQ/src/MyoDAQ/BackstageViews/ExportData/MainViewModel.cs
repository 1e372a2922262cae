/*
 * Backs the data export page. UpdateModels clears and refills three bound lists (devices, channels
 * and selection entries) from the shared session data, and ticking a channel swaps in its
 * selection entries. ExportDuration turns the mode in SelectionsIndex and the ticked entries into
 * a span text, and it is re-raised whenever a tick or the mode changes. RunExport asks for a file
 * name and awaits ExecuteExportDataAsync, which copies the ticked channels and selections and
 * hands them to ExecuteExportData on a thread pool thread, where the CSV file is read and written
 * in 15-second chunks. _asv is fixed at construction, while _ssd follows the Shared singleton and
 * becomes null once the data is destroyed.
 */
using OBRAZO;
using OBRAZO.Config;
using OBRAZO.CommUpdate;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using System.ComponentModel;
using Telerik.Windows.Controls;
using Microsoft.Win32;
using System.IO;
using System.Windows;
using OBRAZO.CommUpdate.Latest;
using OBRAZO.Filters;
using OBRAZO.Session;
using OBRAZO.Utils;
using OBRAZO.DataSheetColumns;

namespace MyoDAQ.BackstageViews.ExportData
{
    public class MainViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// 0 selects the whole recording; any other value exports the span of the ticked selection
        /// entries, both in ExportDuration and in ExecuteExportData.
        /// </summary>
        private int _selectionsIndex = 0;
        ObservableCollection<DevicesInExport> _devicesInExport;
        ObservableCollection<ChannelsInExport> _channelsInExports;

        public ObservableCollection<DevicesInExport> DevicesInExport => _devicesInExport;
        public ObservableCollection<ChannelsInExport> ChannelsInExport => _channelsInExports;
        public ObservableCollection<SelectionsInExport> SelectionsInExport => _selections;
        private string _filename = String.Empty;
        /// <summary>
        /// Created by its initializer, while the other two lists are created by the constructor;
        /// UpdateModels only clears and refills all three, so bound views keep the same instances.
        /// </summary>
        private ObservableCollection<SelectionsInExport> _selections = new ObservableCollection<SelectionsInExport>();

        public string FileName
        {
            get => _filename; set
            {
                _filename = value;
                OnNotifyPropertyChanged(nameof(FileName));
            }
        }
        public ICommand BrowseFile { get; set; }

        /// <summary>
        /// Builds the span text from sample indices. In whole mode it runs from 0 to
        /// NumberOfSamples converted to ms; otherwise it runs from the earliest Start to the latest
        /// End of the ticked entries, across all channels.
        /// </summary>
        public string ExportDuration
        {
            get
            {
                var selectionsIndexIsTotalIndex = SelectionsIndex == 0;
                // MaxValue and 0 seed the Min and Max below; if either seed is still there after
                // the loop, the no-selections text is returned.
                ulong s_start = (selectionsIndexIsTotalIndex) ? 0 : ulong.MaxValue;
                // In whole mode the end is already in ms: 30000 samples at 1000 Hz give 30000 ms,
                // shown as 0:00:30.
                ulong s_end = (selectionsIndexIsTotalIndex) ? _asv.NumberOfSamples * 1000 / _asv.SampleRate : 0;

                // Having no ticked channel is reported before anything else, in either mode.
                if (!_channelsInExports.Where(x => x.IsSelected).Any())
                {
                    return "No Channels Selected";
                }
                else if (!selectionsIndexIsTotalIndex)
                {
                    foreach (var selection in _selections)
                    {
                        if (selection.IsSelected)
                        {
                            s_start = Math.Min(s_start, selection.Start);
                            s_end = Math.Max(s_end, selection.End);
                        }
                    }
                    if (s_start == ulong.MaxValue || s_end == 0)
                    {
                        return "No selections available";
                    }
                    // Multiplied before the division, so the sample index keeps its part of a
                    // second; 1500 samples at 1000 Hz shows as 1500 ms.
                    s_start = s_start * 1000 / _asv.SampleRate;
                    s_end = s_end * 1000 / _asv.SampleRate;
                }
                // Format g drops leading zero fields: 0 ms shows as 0:00:00 and 90500 ms as
                // 0:01:30.5.
                return TimeSpan.FromMilliseconds(s_start).ToString("g") + " - " + TimeSpan.FromMilliseconds(s_end).ToString("g");
            }
        }
        public int SelectionsIndex
        {
            get { return _selectionsIndex; }
            set
            {
                // The value is stored and the change raised only when it differs and BeginUpdate
                // for this name returns true; ExportDuration is raised as well because its text
                // depends on the mode.
                if (_selectionsIndex != value && BeginUpdate(nameof(SelectionsIndex)))
                {
                    _selectionsIndex = value;
                    OnNotifyPropertyChanged(nameof(SelectionsIndex));
                    OnNotifyPropertyChanged(nameof(ExportDuration));
                    EndUpdate(nameof(SelectionsIndex));
                };
            }
        }

        public ICommand RunExport { get; set; }

        /// <summary>
        /// Read from Shared once, in the constructor; the handlers below replace only _ssd.
        /// </summary>
        SessionView _asv;
        /// <summary>
        /// Becomes null after the data reports Destroyed; UpdateModels then leaves all three lists
        /// empty.
        /// </summary>
        private SessionSharedData _ssd;

        public MainViewModel()
        {
            _asv = OBRAZO.Config.Shared.Instance().ActiveSessionView;
            _ssd = OBRAZO.Config.Shared.Instance().SessionData;
            _ssd.PropertyChanged += ssd_PropertyChanged;
            OBRAZO.Config.Shared.Instance().PropertyChanged += shared_PropertyChanged;

            _devicesInExport = new ObservableCollection<DevicesInExport>();
            _channelsInExports = new ObservableCollection<ChannelsInExport>();

            // Runs the save dialog, confirms any overwrite, then awaits the export, so the UI
            // stays free while the file is written and a failure still reaches the user.
            RunExport = new DelegateCommand(async o =>
            {
                var fileDialog = new Microsoft.Win32.SaveFileDialog();
                fileDialog.Filter = "CSV Files (*.csv)|*.csv|All Files (*.*)|*.*";
                fileDialog.DefaultExt = ".csv"; // Required file extension 
                fileDialog.AddExtension = true; // Append file extension to file name
                // False lets the user type the name of a file that does not exist yet.
                fileDialog.CheckFileExists = false;
                fileDialog.CheckPathExists = true; // Check that directory exists

                fileDialog.Title = "Select a file to export to";
                fileDialog.ValidateNames = true;
                fileDialog.InitialDirectory = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

                var result = fileDialog.ShowDialog();
                // ShowDialog returns a nullable bool; only true means a file was chosen, and
                // cancelling leaves FileName as it was.
                if (result == true)
                {
                    FileName = fileDialog.FileName;

                    if (FileName != String.Empty)
                    {
                        // Check if file exists:
                        if (File.Exists(FileName))
                        {
                            // Answering No returns before any file is touched; Yes leads to
                            // FileMode.Create in ExecuteExportData, which empties the existing
                            // file before writing.
                            if (MessageBox.Show($"File {FileName} already exists. Do you want to overwrite?", "File already exists", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                            {
                                return;
                            }
                        }

                        // The ticks are copied when this call starts, so changes made while the
                        // export runs do not affect the file.
                        await ExecuteExportDataAsync(FileName);
                    }
                }
            });
        }

        /// <summary>
        /// Moves the Destroyed subscription from the old session data to the new one when Shared
        /// swaps it, so the old object no longer calls into this view model.
        /// </summary>
        private void shared_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Shared.SessionData))
            {
                // _ssd is already null if the old data reported Destroyed, in which case there is
                // nothing to detach.
                if (_ssd != null)
                {
                    _ssd.PropertyChanged -= ssd_PropertyChanged;
                }

                _ssd = OBRAZO.Config.Shared.Instance().SessionData;
                _ssd.PropertyChanged += ssd_PropertyChanged;
            }

        }

        private void ssd_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // After Destroyed the handler detaches and drops the reference, so the next
            // UpdateModels adds nothing until Shared supplies new data.
            if (e.PropertyName == nameof(SessionSharedData.Destroyed))
            {
                _ssd.PropertyChanged -= ssd_PropertyChanged;
                _ssd = null;
            }
        }

        /// <summary>
        /// Clears all three lists first, so every earlier tick and selection entry is lost. It then
        /// adds one device per distinct DeviceId among the trace types, one unticked channel per
        /// trace type, and that channel's selections as unticked entries.
        /// </summary>
        public void UpdateModels()
        {
            _devicesInExport.Clear();
            _channelsInExports.Clear();
            _selections.Clear();

            if (_ssd != null)
            {
                // Every read of l.D, and the selection lookups for each channel, happen inside
                // this using block, which disposes the lock at its end.
                using (var l = new SessionDataLock(_ssd))
                {
                    var devices = l.D.Devices;
                    var tt = l.D.TraceTypes;
                    // Only devices with at least one trace type are listed, each once however many
                    // trace types it has.
                    var traceTypeDeviceList = tt.Select(x => x.DeviceId).Distinct().ToList();

                    traceTypeDeviceList.ForEach(x =>
                    {
                        KeyValuePair<ulong, IDevice> device = devices.Where(y => y.Key == x).FirstOrDefault();
                        string deviceName = device.Value.DeviceInfo.FriendlyName;
                        _devicesInExport.Add(new DevicesInExport()
                        {
                            Name = deviceName,
                            DeviceId = x
                        });
                    });

                    var tta = tt.ToArray();
                    for (int i = 0; i < tta.Length; i++)
                    {
                        var ttaItem = tta[i];
                        // DeviceAndTraceName is the device's list name, a space and the trace
                        // name, so device Rig with trace Force gives Rig Force. The ! operators
                        // only silence nullable warnings; a null Calculation, Filter or unit
                        // string is stored as it is.
                        var channel = new ChannelsInExport()
                        {
                            DeviceId = ttaItem.DeviceId,
                            IsSelected = false,
                            Channel = ttaItem.Channel,
                            Name = ttaItem.Name,
                            DeviceAndTraceName = _devicesInExport.Where(y => y.DeviceId == ttaItem.DeviceId).Select(x => x.Name).FirstOrDefault() + " " + ttaItem.Name,
                            Calculation = ttaItem.Calculation!,
                            Filter = ttaItem.Filter!,
                            Unit = ttaItem.ForceUnitString!
                        };

                        // Ticking a channel replaces its listed selections with ones marked as
                        // selected, and unticking removes every selection of that channel; the
                        // unselected entries added below are replaced and removed with the others.
                        channel.PropertyChanged += (o, e) =>
                        {
                            if (e.PropertyName == "IsSelected")
                            {
                                if (channel.IsSelected)
                                {
                                    // ToList copies the matches first, because removing from
                                    // _selections while the Where query still enumerates it would
                                    // throw.
                                    _selections.Where(x => x.Channel == channel).ToList().ForEach(x => _selections.Remove(x));
                                    foreach (var selection in _asv.GetSelectionsForDevice(channel.DeviceId, (uint)channel.Channel, false))
                                    {
                                        // The times are multiplied by the sample rate and
                                        // truncated to sample indices: a Start of 1.2505 s at 1000
                                        // Hz becomes sample 1250.
                                        var selectionInExport = new SelectionsInExport()
                                        {
                                            Channel = channel,
                                            Start = (ulong)(selection.Start * _asv.SampleRate),
                                            End = (ulong)(selection.End * _asv.SampleRate),
                                            IsSelected = true
                                        };
                                        // Each entry carries its own handler, so ticking or
                                        // unticking a single entry refreshes ExportDuration.
                                        selectionInExport.PropertyChanged += (oo, ee) =>
                                        {
                                            if (ee.PropertyName == "IsSelected")
                                            {
                                                OnNotifyPropertyChanged(nameof(ExportDuration));
                                            }
                                        };
                                        _selections.Add(selectionInExport);
                                    }
                                }
                                else
                                {
                                    _selections.Where(x => x.Channel == channel).ToList().ForEach(x => _selections.Remove(x));
                                }
                                OnNotifyPropertyChanged(nameof(SelectionsInExport));
                                OnNotifyPropertyChanged(nameof(ExportDuration));
                            }
                        };

                        foreach (var selection in _asv.GetSelectionsForDevice(channel.DeviceId, (uint)channel.Channel, false))
                        {
                            _selections.Add(new SelectionsInExport()
                            {
                                Channel = channel,
                                Start = (ulong)(selection.Start * _asv.SampleRate),
                                End = (ulong)(selection.End * _asv.SampleRate),
                                IsSelected = false
                            });
                            // Last is the entry added just above, since nothing else touches
                            // _selections between the two calls; as with ticked entries, changing
                            // its tick refreshes ExportDuration.
                            _selections.Last().PropertyChanged += (oo, ee) =>
                            {
                                if (ee.PropertyName == "IsSelected")
                                {
                                    OnNotifyPropertyChanged(nameof(ExportDuration));
                                }
                            };
                        }

                        _channelsInExports.Add(channel);
                    }
                    // Raised once after the rebuild, since the lists were replaced without any
                    // channel tick changing.
                    OnNotifyPropertyChanged(nameof(ExportDuration));
                }
            }
        }

        /// <summary>
        /// Writes the CSV file synchronously and returns false when no channel is selected or the
        /// chosen selections give no span; rawData true skips the unit conversion. It works on the
        /// ticked channels and selections handed in, never on the UI's collections.
        /// </summary>
        private unsafe bool ExecuteExportData(string filename, ChannelsInExport[] selectedChannels, SelectionsInExport[] selectedSelections, bool rawData = false)
        {
            if (!selectedChannels.Any())
            {
                return false;
            }

            var selectionsIndexIsTotalIndex = SelectionsIndex == 0;
            ulong s_start = (selectionsIndexIsTotalIndex) ? 0 : ulong.MaxValue;
            // Here s_end is a sample count, not ms; for the whole recording the loop below stops
            // before it, so it is an exclusive end, while a selection's End is inclusive.
            ulong s_end = (selectionsIndexIsTotalIndex) ? _asv.NumberOfSamples : 0;
            // An empty ss lets every sample between s_start and readEnd be written; it stays empty
            // in whole mode.
            SelectionsInExport[] ss = new SelectionsInExport[0];
            if (!selectionsIndexIsTotalIndex)
            {
                if (selectedSelections.Length > 0)
                {
                    // The range runs from the earliest Start to the latest End of all ticked
                    // entries, over every channel. Entries 100-200 and 500-600 give samples 100 to
                    // 600, and the row filter below drops 201 to 499.
                    s_start = Math.Min(s_start, selectedSelections.Select(x => x.Start).Min());
                    s_end = Math.Max(s_end, selectedSelections.Select(x => x.End).Max());
                    ss = selectedSelections;
                }
                // A value still at MaxValue means no entry is ticked, so false is returned before
                // the file is opened.
                if (s_start == ulong.MaxValue || s_end == 0)
                {
                    return false;
                }
            }

            uint sample_rate = _asv.SampleRate;
            string sep = ";";
            ulong index = s_start;                           // Start with first sample
            double interval = 1000.0 / sample_rate;         // Interval in ms
            const uint divider = 15;
            // At 1000 Hz each pass reads at most 15000 samples per channel, so only one chunk of
            // values is held at a time.
            ulong session_chunk = sample_rate * divider; // Session chunk is always 15 seconds
            // Taken from Shared at export time, not from _ssd.
            var devices = OBRAZO.Config.Shared.Instance().SessionData.Devices;

            List<Marker> markersTotal = new List<Marker>();
            // Markers under device id 0 are kept for every channel; markers of each selected
            // channel's device are kept only for that channel.
            markersTotal.AddRange(_asv.GetMarkersForDevice(0));

            foreach (var d in selectedChannels.Select(x => (x.DeviceId, x.Channel)))
            {
                var r = _asv.GetMarkersForDevice(d.DeviceId).Where(x => x.Channel == d.Channel);
                markersTotal.AddRange(r);
            }
            // Repeats are removed by Marker's own equality, and sorting by Time then decides which
            // marker wins a shared key below.
            markersTotal = markersTotal.Distinct().OrderBy(x => x.Time).ToList();

            Dictionary<(ulong DeviceId, int Channel, ulong TimeSample), Marker> markers = new Dictionary<(ulong DeviceId, int Channel, ulong TimeSample), Marker>();
            // A key is a device id, a channel and a truncated sample index, and the first marker
            // in Time order keeps it. For example, markers at 2.0001 s and 2.0004 s at 1000 Hz
            // both map to sample 2000, and only the first is written.
            foreach (var m in markersTotal)
            {
                var markerKey = (m.DeviceId, m.Channel, TimeSample: (ulong)(m.Time * _asv.SampleRate));
                if (!markers.ContainsKey((markerKey.DeviceId, markerKey.Channel, markerKey.TimeSample)))
                {
                    markers.Add((markerKey.DeviceId, markerKey.Channel, markerKey.TimeSample), m);
                }
            }

            using var fs = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
            // Both are disposed when the method returns, which flushes the buffered text; every
            // return false comes before the file is opened, so no file is created or emptied then.
            using var sw = new StreamWriter(fs);

            ulong msStart = s_start * 1000 / _asv.SampleRate;
            // With selections 100 to 600 at 1000 Hz, the Duration line reads 0:00:00.5.
            ulong msEnd = s_end * 1000 / _asv.SampleRate;

            // Write header:
            sw.WriteLine($"{'#'}Export date = {DateTime.Now}");
            // No format provider is given, so dates and the F2 and F3 numbers follow the current
            // culture, including its decimal separator; fields are split by ';'.
            sw.WriteLine($"{'#'}Experiment date = {_asv.StartDateTime}");
            // The interval is printed in seconds with three decimals, 0.001 s at 1000 Hz.
            sw.WriteLine($"{'#'}Interval = {1.0 / sample_rate:F3} s");
            sw.WriteLine($"{'#'}Sample rate = {sample_rate} samples pr. second");
            sw.WriteLine($"{'#'}Units = {string.Join(", ", selectedChannels.Select(x => x.Unit))}");
            sw.WriteLine($"{'#'}Duration = {TimeSpan.FromMilliseconds(msEnd - msStart).ToString("g")}");
            foreach (var selectedChannel in selectedChannels)
            {
                // as gives null for any other calculation type, so only tension channels add a
                // length line.
                var calculationTension = selectedChannel.Calculation as TraceValueCalculationTension;
                if (calculationTension != null)
                {
                    sw.WriteLine($"{'#'}Tension length for {selectedChannel.DeviceAndTraceName} is {calculationTension.Length} mm.");
                }
            }

            // Each channel has a value column and a marker column; one channel Rig Force in mN
            // gives the line Time; Rig Force (mN);Rig Force (Marker).
            var header_devicenames = selectedChannels.Select(x => x.DeviceAndTraceName + " (" + x.Unit + ")" + sep + x.DeviceAndTraceName + " (Marker)");
            sw.WriteLine("Time" + sep + " " + string.Join(sep + " ", header_devicenames));

            // Selections include their End sample, so in selection mode the samples are read up to
            // one past the latest End.
            ulong readEnd = (selectionsIndexIsTotalIndex) ? s_end : s_end + 1;
            while (index < readEnd)
            {
                // Each key is a device and channel pair; a list keeps one entry per selected
                // channel, also when two selected channels share that pair.
                List<KeyValuePair<(ulong, int), double[]>> results = new();
                // The next pass starts at maxIndex, so this pass covers index up to maxIndex minus
                // one.
                ulong maxIndex = Math.Min(readEnd, index + session_chunk);

                foreach (var item in selectedChannels.Select(x => (x.DeviceId, x.Channel, x.Calculation, x.Filter)))
                {
                    var result = new List<double>();
                    // Every call of the callback appends its count values from the pointer in
                    // order; they are copied, so nothing keeps the pointer after the callback
                    // returns.
                    _asv.GetSessionValues(devices[item.DeviceId], item.Channel, index, maxIndex, (ulong sampleIndex, double* sample, ulong count) =>
                    {
                        for (ulong i = 0; i < count; i++)
                        {
                            result.Add(*(sample + i));
                        }
                    }
                    );

                    if (rawData == false)
                    {
                        // Convert to TraceType value:
                        var cvu = SessionDataValue.Create(_asv.GetConvertFileUnitsForDevice(item.DeviceId, item.Channel), item.Calculation, item.Filter);
                        // Each value is replaced by the converter's result, keeping the sample
                        // order.
                        for (int i = 0; i < result.Count; i++)
                        {
                            result[i] = cvu.Convert(result[i]);
                        }
                    }

                    // Entries stay in selectedChannels order, which matches the header columns.
                    results.Add(new KeyValuePair<(ulong, int), double[]>((item.DeviceId, item.Channel), result.ToArray()));
                }

                // Write values in CSV file:
                var resultLength = results.First().Value.Length;
                StringBuilder sb = new StringBuilder();
                // The time in seconds comes from the sample index: index 15000 at 1000 Hz starts
                // at 15.000.
                var accTime = (double)index / (double)_asv.SampleRate;
                for (int i = 0; i < resultLength; i++)
                {
                    var ri = index + (ulong)i;

                    // A sample is written if ss is empty or if it lies in some ticked entry, with
                    // Start and End both included.
                    bool allowed = ss.Length == 0;
                    for (int j = 0; !allowed && j < ss.Length; j++)
                    {
                        var sj = ss[j];
                        if (sj.Start <= ri && sj.End >= ri)
                        {
                            allowed = true;
                        }
                    }


                    if (allowed)
                    {
                        // The time column ends in a literal ';', the same character as sep.
                        sb.Append($"{accTime:F3};");
                        foreach (var k in results)
                        {
                            // Each row ends with a separator: a value of 12.34 with no marker at 0
                            // s gives 0.000;12.34;;.
                            sb.Append($"{k.Value[i]:F2}");
                            sb.Append(sep);

                            // Looked up by the absolute sample index, matching the TimeSample part
                            // of the keys built above.
                            var markerId = (k.Key.Item1, k.Key.Item2, ri);
                            if (markers.ContainsKey(markerId))
                            {
                                var marker = markers[markerId];
                                sb.Append("\"" + marker.Text + "\"");
                            }

                            sb.Append(sep);
                        }
                        sb.AppendLine();
                    }

                    // Advanced for every sample, written or not, so the time stays tied to the
                    // sample index.
                    accTime += interval / 1000.0;
                }

                // A chunk with no allowed sample writes nothing.
                if (sb.Length > 0)
                {
                    sw.Write(sb);
                }

                // maxIndex is never past readEnd, so the loop ends after the last partial chunk.
                index = maxIndex;  // Move to next chunk
            }

            return true;
        }

        /// <summary>
        /// Runs the export on a thread pool thread on what is ticked now, and tells the user when
        /// nothing could be exported.
        /// </summary>
        private async Task ExecuteExportDataAsync(string filename, bool showWaitCursor = true)
        {
            // Copied here, on the caller's thread, before Task.Run, so the worker only sees these
            // arrays.
            var selectedChannels = _channelsInExports.Where(x => x.IsSelected).ToArray();
            var selectedSelections = _selections.Where(x => x.IsSelected).ToArray();
            bool exported = await Task.Run(() =>
            {
                using (var _ = new WaitCursor(showWaitCursor))
                {
                    return ExecuteExportData(filename, selectedChannels, selectedSelections);
                }
            });
            // When called from RunExport on the UI thread, the code after the await resumes there,
            // so the message box is shown by that thread; an exception thrown in the export is
            // rethrown by the await and skips this check.
            if (!exported)
            {
                MessageBox.Show("Nothing was exported: no channel is ticked, or no ticked selection gives a span.", "Export", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
    }
}
