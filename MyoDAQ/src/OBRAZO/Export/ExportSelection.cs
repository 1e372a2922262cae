/*
 * Writes the sample data of one or more session selections as delimited text, one line per sample
 * time. Output goes either to a file, separated by semicolons and including marker text, or to the
 * clipboard, separated by tabs and without markers. Separator is instance state: each entry point
 * sets it before Export reads it. Export reads each selection's samples from the active session
 * and converts them through the trace type's calculation and filter. It then writes one line per
 * sample, with a leading time stamp and one value per selection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;

using OBRAZO.Config;
using OBRAZO.Utils;


namespace OBRAZO.Export
{
    public class ExportSelection
    {

        public void ExportToFile(string filename, List<Session.SessionSelections> selections)
        {
            using (FileStream fsh = File.Create(filename))
            {
                Separator = ";";
                using (var sw = new StreamWriter(fsh))
                {
                    Export(selections, sw, true);
                }
            }
        }

        public void ExportToClipboard(List<Session.SessionSelections> selections)
        {
            var sb = new StringBuilder();
            using (var sw = new StringWriter(sb))
            {
                Separator = "\t";
                // The clipboard is set through the application dispatcher because WPF clipboard
                // calls need the UI thread, so the call still works when this runs on another
                // thread.
                Export(selections, sw, false);

                Application.Current.Dispatcher.Invoke(() =>
                {
                    Clipboard.SetText(sb.ToString());
                });
            }
        }

        public string Separator { get; set; } = "\t";

        /// <summary>
        /// Precondition: selections must not be empty, since Min and Max throw on an empty list.
        /// The range runs from the earliest Start to the latest End over all selections, so every
        /// selection is read over the same span.
        /// </summary>
        public unsafe void Export(List<Session.SessionSelections> selections, TextWriter wr, bool exportMarkers = false)
        {
            var minStart = selections.Min(x => x.Start);
            var maxEnd = selections.Max(x => x.End);

            // Nothing is written when the range is empty or reversed, or when the latest End is
            // zero.
            if (minStart < maxEnd && maxEnd != 0)
            {
                var session = Config.Shared.Instance().ActiveSessionView;
                var channel = selections[0].Channel;

                // Markers come only from the first selection's device, and only those on that
                // selection's channel are written later.
                var markers = session.GetMarkersForDevice(selections[0].DeviceId, true);
                var tdata = new List<List<(double, int)>>();

                // Seconds become sample indices by multiplying by the sample rate and truncating.
                // With minStart 1.5, maxEnd 2.0 and 1000 samples per second, start is 1500, end is
                // 2000, and each list is pre-sized for 500 entries.
                var start = (ulong)(minStart * session.SampleRate);
                var end = (ulong)(maxEnd * session.SampleRate);

                foreach (var selection in selections)
                {
                    using (var dataLock = new SessionDataLock(null))
                    {
                        var device = dataLock.D.Devices[selection.DeviceId];
                        // First throws if no trace type matches the device and channel.
                        var tt = dataLock.D.TraceTypes.Where(x => x.DeviceId == selection.DeviceId && x.Channel == selection.Channel).First();
                        var sdv = Utils.SessionDataValue.Create(session.GetConvertFileUnitsForDevice(selection.DeviceId, (int)(selection.Channel)), tt.Calculation, tt.Filter);

                        tdata.Add(new List<(double, int)>((int)(end - start)));
                        var values = tdata.Last();

                        // Channel numbers are 1-based here. Cap channels print with two decimals
                        // and all others with one; the decimal count is stored beside each value.
                        var decimals = (device.DeviceInfo.Channels[(int)selection.Channel - 1].ChannelType == PELRETO.Flatbuffers.ChannelTypes.Cap) ? 2 : 1;

                        var fileUnits = session.GetConvertFileUnitsForDevice(selection.DeviceId, (int)(selection.Channel));

                        // The callback receives a raw pointer to count samples and reads them
                        // during the call. Each sample is converted before it is stored.
                        session.GetSessionValues(device, (int)(selection.Channel), start, end
                            , (ulong index, double* sample, ulong count) =>
                            {
                                for (ulong u = 0; u < count; u++)
                                {
                                    values.Add((sdv.Convert(sample[u]), decimals));
                                }
                            });
                    }
                }

                var rows = tdata.Count;
                // Lines stop at the shortest selection, so every line has a value from each
                // selection.
                var columns = tdata.Min(x => x.Count);
                var span = session.TimeBetweenSamplesInMs / 1000.0;
                double prev = 0, cur = 0;

                for (var x = 0; x < columns; x++)
                {
                    // The time of line x is minStart plus x sample spans. Markers are taken from
                    // the half-open interval [cur - span, cur), clamped at 0. Example: minStart
                    // 1.5 and span 0.002 give cur 1.506 and prev 1.504 for x = 3.
                    cur = minStart + x * span;
                    prev = Math.Max(0, cur - span);

                    var pm = string.Empty;
                    var tm = string.Join(", ", markers.Where(x => x.Channel == channel && x.Time >= prev && x.Time < cur).Select(x => x.Text));

                    if (tm.Length > 0)
                    {
                        // The marker text is prefixed with # and appended directly after the last
                        // value, with no separator. It is written only when exportMarkers is set.
                        pm = "#" + tm;
                    }

                    // time
                    wr.Write($"{cur:F3}" + Separator);

                    // Selections become columns: value y on line x is sample x of selection y.
                    // Values are joined by Separator, with none after the last one.
                    for (var y = 0; y < rows; y++)
                    {
                        var (value, decimals) = tdata[y][x];

                        wr.Write(value.ToString($"F{decimals}"));

                        if (y < rows - 1)
                        {
                            wr.Write(Separator);
                        }
                    }

                    if (exportMarkers && pm.Length > 0)
                    {
                        wr.Write(pm);
                    }
                    wr.WriteLine();
                }
            }
        }
    }
}
