/*
 * Builds, and keeps current, a per-device table of the active session's data sheet, with one row
 * per selection holding its marker text, times and statistics. At construction the window takes
 * the active session view, fills the view model and then listens for DataSheet property changes,
 * each of which clears and rebuilds every entry from the session's devices, selections and stored
 * data sheet entries. A row's statistics come from reading the selection's samples, converting
 * each one and feeding the list to five calculations. Edits go back through the session view: a
 * changed row text, a deleted row and the Clear button all use it, and Export writes the displayed
 * entries to a file of the chosen type.
 */
using Microsoft.Win32;
using MyoDAQ.ViewModels;
using OBRAZO;
using OBRAZO.CommUpdate;
using OBRAZO.Config;
using OBRAZO.DataSheetColumns;
using OBRAZO.Export;
using OBRAZO.Session;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using Telerik.Windows.Controls;

namespace MyoDAQ.Views.DataSheet
{
    /// <summary>
    /// Interaction logic for DataSheetWindow.xaml: the session's data sheet, one entry per device
    /// and one row per selection, with the statistics of the selection's samples. It is rebuilt
    /// whenever the session's data sheet changes.
    /// </summary>
    public partial class DataSheetWindow : RadWindow
    {
        /// <summary>
        /// Set once in the constructor; every read and edit in this window goes through it.
        /// </summary>
        private SessionView _asv;
        /// <summary>
        /// Created with an empty Entries collection so Refresh can clear and refill it without a
        /// null check; the same collection stays bound, and its change notifications update the
        /// view.
        /// </summary>
        private DataSheetViewModel _viewModel = new DataSheetViewModel() { Entries = new ObservableCollection<DataSheetEntryViewModel>() };

        public DataSheetWindow()
        {
            _asv = Shared.Instance().ActiveSessionView;
            DataContext = _viewModel;
            InitializeComponent();
            // Fills the entries once before subscribing, so the window starts populated even if no
            // DataSheet change ever arrives.
            Refresh();
            _asv.PropertyChanged += Asv_PropertyChanged;
            // Unsubscribing on close stops the session view's event from keeping a reference to
            // this window and from rebuilding a window that is no longer shown.
            Closed += (s, e) => _asv.PropertyChanged -= Asv_PropertyChanged;
        }

        private void Asv_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a DataSheet change triggers a rebuild; the session view's other property
            // changes are ignored.
            if (e.PropertyName == nameof(Session.DataSheet))
            {
                Refresh();
            }
        }

        /// <summary>
        /// Rebuilds from scratch instead of patching rows: entries are cleared first, then one
        /// entry is added for each device with at least one matching row, in the order of the
        /// Devices dictionary values.
        /// </summary>
        private void Refresh()
        {
            _viewModel.Entries.Clear();
            // The lock is held for the whole rebuild, including the sample reads in CreateRow, and
            // is released when the using block ends, even if a row throws.
            using (var dataLock = new SessionDataLock(null))
            {
                foreach (var device in dataLock.D.Devices.Values)
                {
                    var selections = _asv.GetSelectionsForDevice(device.DeviceId, true);
                    var rows = new ObservableCollection<DataSheetEntryRowViewModel>();
                    // Rows follow the order of the data sheet's entries; an entry whose selection
                    // id is not among the device's selections is skipped, so a stale entry
                    // produces no row.
                    foreach (var entry in _asv.DataSheet.Entries.Where(x => x.DeviceId == device.DeviceId))
                    {
                        var selection = selections.FirstOrDefault(x => x.Id == entry.SelectionId);
                        if (selection != null)
                        {
                            rows.Add(CreateRow(dataLock, device, selection, entry.Text));
                        }
                    }

                    // A device with no rows gets no entry, so an empty data sheet shows nothing.
                    if (rows.Count > 0)
                    {
                        var sheetEntry = new DataSheetEntryViewModel() { DeviceId = device.DeviceId, Name = device.DeviceInfo.FriendlyName, Rows = rows };
                        // Removal goes through the session view only and Rows is not touched here,
                        // so the visible rows change only when a DataSheet notification makes
                        // Refresh rebuild them.
                        sheetEntry.DeleteRowCommand = new DelegateCommand(o =>
                        {
                            // Does nothing when no row is selected, since a null SelectedRow fails
                            // the type pattern.
                            if (sheetEntry.SelectedRow is DataSheetEntryRowViewModel row)
                            {
                                _asv.RemoveSelectionFromDataSheet(row.DeviceId, row.SelectionId);
                            }
                        });
                        _viewModel.Entries.Add(sheetEntry);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the selection's samples as the selection export does (in the trace's units,
        /// through its calculation and filter) and runs the data sheet calculations over them.
        /// A changed marker text is stored back in the session's data sheet.
        /// </summary>
        private unsafe DataSheetEntryRowViewModel CreateRow(SessionDataLock dataLock, IDevice device, SessionSelections selection, string text)
        {
            var channel = (int)selection.Channel;
            // First throws InvalidOperationException when no trace type matches the device and
            // channel, which aborts the whole Refresh.
            var tt = dataLock.D.TraceTypes.First(x => x.DeviceId == selection.DeviceId && x.Channel == channel);
            var sdv = OBRAZO.Utils.SessionDataValue.Create(_asv.GetConvertFileUnitsForDevice(selection.DeviceId, channel), tt.Calculation, tt.Filter);

            var values = new List<double>();
            // Sample indices are the selection's seconds times the sample rate, truncated by the
            // ulong cast: a selection from 2.5 s to 4.0 s at 1000 Hz asks for indices 2500 to
            // 4000. Each callback hands a pointer to count consecutive raw doubles.
            _asv.GetSessionValues(device, channel, (ulong)(selection.Start * _asv.SampleRate), (ulong)(selection.End * _asv.SampleRate),
                (ulong index, double* sample, ulong count) =>
                {
                    for (ulong u = 0; u < count; u++)
                    {
                        // Each raw sample is converted before it is stored, so the statistics are
                        // in the converted units.
                        values.Add(sdv.Convert(*(sample + u)));
                    }
                });

            // The array order fixes the indices read below: 0 min, 1 max, 2 mean, 3 slope, 4
            // standard deviation.
            ICalculations[] calculations = { new MinCalculation(), new MaxCalculation(), new MeanCalculation(), new SlopeCalculation(), new StandardDeviationCalculation() };
            foreach (var c in calculations)
            {
                c.Start(values.Count);
                // Each calculation gets the sample count first, then all values at once, with the
                // selection start as the first time and one sample period as the step, 0.001 s at
                // 1000 Hz. The span views the list's backing array, so the list must not change
                // until this loop ends.
                c.Update(selection.Start, 1.0 / _asv.SampleRate, CollectionsMarshal.AsSpan(values));
            }

            var row = new DataSheetEntryRowViewModel()
            {
                DeviceId = selection.DeviceId,
                SelectionId = selection.Id,
                Channel = tt.ChannelName,
                ChannelNumber = selection.Channel,
                StartSeconds = selection.Start,
                EndSeconds = selection.End,
                Start = Stuff.DurationToString(TimeSpan.FromSeconds(selection.Start)),
                End = Stuff.DurationToString(TimeSpan.FromSeconds(selection.End)),
                Duration = Stuff.DurationToString(TimeSpan.FromSeconds(selection.End - selection.Start)),
                Text = text,
                Count = values.Count,
                MinValue = calculations[0].Finish(),
                Min = calculations[0].FinishAsString(),
                MaxValue = calculations[1].Finish(),
                Max = calculations[1].FinishAsString(),
                MeanValue = calculations[2].Finish(),
                Mean = calculations[2].FinishAsString(),
                SlopeValue = calculations[3].Finish(),
                Slope = calculations[3].FinishAsString(),
                StandardDeviationValue = calculations[4].Finish(),
                StandardDeviation = calculations[4].FinishAsString()
            };
            // The handler does not check which property changed: any change the row raises writes
            // its current Text back to the data sheet under the row's device and selection ids.
            row.PropertyChanged += (s, e) => _asv.SetDataSheetName(row.DeviceId, row.SelectionId, row.Text);
            return row;
        }

        private void Export_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new SaveFileDialog()
            {
                Filter = "CSV (*.csv)|*.csv|Excel (*.xlsx)|*.xlsx|Text (*.txt)|*.txt",
                FileName = "DataSheet"
            };
            // ShowDialog returns a nullable bool; only an explicit true, meaning a file was
            // chosen, exports.
            if (dialog.ShowDialog(this) == true)
            {
                // Exports the entries as currently displayed, not a fresh read of the session.
                var export = new ExportDataSheet() { DataSheet = _viewModel.Entries };
                export.CreateExport();
                // The filter's order is that of ExportDataSheetType; FilterIndex counts from 1.
                export.SaveToFile(dialog.FileName, (ExportDataSheetType)(dialog.FilterIndex - 1));
            }
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            // Clears only after a Yes answer; the displayed rows change only when a DataSheet
            // notification triggers Refresh.
            if (MessageBox.Show(this, "Do you want to remove every row from the data sheet?", "Clear Data Sheet", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                _asv.ClearDataSheet();
            }
        }
    }
}
