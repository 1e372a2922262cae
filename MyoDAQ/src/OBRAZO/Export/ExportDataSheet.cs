/*
 * Builds a Telerik spreadsheet workbook from the DataSheet entries and writes it to disk as CSV,
 * XLSX or plain text. CreateExport must run before SaveToFile, because it fills the private
 * workbook field that SaveToFile hands to the chosen format provider. Each entry becomes a block
 * on one worksheet: a bold, centred title merged over columns 0 to 9, then a header row, then one
 * row per data row. An empty row separates each block from the next.
 */
using Telerik.Windows.Documents.Spreadsheet.FormatProviders;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.TextBased.Csv;
using Telerik.Windows.Documents.Spreadsheet.Model;
using System.Collections.ObjectModel;
using System.IO;

using Telerik.Windows.Documents.Spreadsheet.FormatProviders.TextBased.Txt;
using MyoDAQ.ViewModels;

namespace OBRAZO.Export
{
    public class ExportDataSheet
    {
        /// <summary>
        /// Set by CreateExport and null until then; SaveToFile passes it to the provider as it is.
        /// </summary>
        private Workbook? _workbook;

        /// <summary>
        /// Must be set before CreateExport. Each entry's Name, its five Title headers and its Rows
        /// make up one block of the sheet.
        /// </summary>
        public ObservableCollection<DataSheetEntryViewModel> DataSheet { get; set; }

        private void ExportDataSheetEntries(out Workbook wb)
        {
            wb = new Workbook();

            // Layout updates and undo history are turned off while the cells are filled, so each
            // write neither triggers a relayout nor records an undo step. Layout resumes at the
            // end.
            wb.SuspendLayoutUpdate();
            wb.History.IsEnabled = false;

            var worksheet = wb.Worksheets.Add();

            int row = 0;

            // The patterns come from formatting 0.0 with F2 or F4 under the invariant culture.
            // That gives two or four zero decimals with a dot separator, whatever the machine's
            // locale.
            CellValueFormat CVFTwoDecimals = new CellValueFormat(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F2}", 0.0));
            CellValueFormat CVFFourDecimals = new CellValueFormat(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F4}", 0.0));

            // Column 0 holds the channel and column 9 the marker text, so both get wider widths.
            // The true flag marks each width as custom.
            worksheet.Columns[0].SetWidth(new ColumnWidth(100, true));

            worksheet.Columns[9].SetWidth(new ColumnWidth(200, true));

            foreach (var ds in DataSheet)
            {
                // Merging columns 0 through 9 lets the title span the ten data columns below it.
                worksheet.Cells[row, 0, row, 9].MergeAcross();

                int col = 0;
                var cell = worksheet.Cells[new CellIndex(row, 0)];
                cell.SetIsBold(true);
                cell.SetValueAsText(ds.Name);
                cell.SetHorizontalAlignment(RadHorizontalAlignment.Center);

                // row now points at the header row, and data rows begin one row below it.
                row += 1;

                worksheet.Cells[new CellIndex(row, col++)].SetValueAsText("Chamber");
                worksheet.Cells[new CellIndex(row, col++)].SetValueAsText("Start");
                worksheet.Cells[new CellIndex(row, col++)].SetValueAsText("Stop");
                worksheet.Cells[new CellIndex(row, col++)].SetValueAsText("Duration");
                worksheet.Cells[new CellIndex(row, col++)].SetValueAsText(ds.TitleMean);
                worksheet.Cells[new CellIndex(row, col++)].SetValueAsText(ds.TitleSD);
                worksheet.Cells[new CellIndex(row, col++)].SetValueAsText(ds.TitleMax);
                worksheet.Cells[new CellIndex(row, col++)].SetValueAsText(ds.TitleMin);
                worksheet.Cells[new CellIndex(row, col++)].SetValueAsText(ds.TitleSlope);
                worksheet.Cells[new CellIndex(row, col++)].SetValueAsText("Marker");

                col = 0;
                foreach (var d in ds.Rows)
                {

                    // Each data row advances row before writing, so the first one lands directly
                    // under the header.
                    row += 1;
                    col = 0;
                    // cell takes the index before col++, and the write goes to col - 1, which is
                    // the same cell. The pattern repeats so that SetFormat on cell applies to the
                    // value just written.
                    cell = worksheet.Cells[new CellIndex(row, col++)];
                    worksheet.Cells[new CellIndex(row, col - 1)].SetValueAsText(d.Channel);
                    worksheet.Cells[new CellIndex(row, col++)].SetValueAsText(d.Start);
                    worksheet.Cells[new CellIndex(row, col++)].SetValueAsText(d.End);
                    worksheet.Cells[new CellIndex(row, col++)].SetValueAsText(d.Duration);

                    cell = worksheet.Cells[new CellIndex(row, col++)];
                    // Numeric values are set with SetValue so they stay numbers in the sheet; the
                    // format only changes how many decimals show.
                    worksheet.Cells[new CellIndex(row, col - 1)].SetValue(d.MeanValue);
                    cell.SetFormat(CVFTwoDecimals);
                    cell = worksheet.Cells[new CellIndex(row, col++)];
                    worksheet.Cells[new CellIndex(row, col - 1)].SetValue(d.StandardDeviationValue);
                    cell.SetFormat(CVFTwoDecimals);
                    cell = worksheet.Cells[new CellIndex(row, col++)];
                    worksheet.Cells[new CellIndex(row, col - 1)].SetValue(d.MaxValue);
                    cell.SetFormat(CVFTwoDecimals);
                    cell = worksheet.Cells[new CellIndex(row, col++)];
                    worksheet.Cells[new CellIndex(row, col - 1)].SetValue(d.MinValue);
                    cell.SetFormat(CVFTwoDecimals);
                    // Slope shows four decimals, while the other statistics show two.
                    cell = worksheet.Cells[new CellIndex(row, col++)];
                    worksheet.Cells[new CellIndex(row, col - 1)].SetValue(d.SlopeValue);
                    cell.SetFormat(CVFFourDecimals);

                    worksheet.Cells[new CellIndex(row, col++)].SetValueAsText(d.Text);
                }
                // row still points at the last data row, so adding two leaves exactly one empty
                // row between blocks.
                row += 2;

            }
            wb.ResumeLayoutUpdate();
        }


        /// <summary>
        /// Returns true once the workbook has been built and stored.
        /// </summary>
        public bool CreateExport()
        {
            ExportDataSheetEntries(out var wb);

            _workbook = wb;

            return _workbook != null;
        }

        public void SaveToFile(string filename, ExportDataSheetType type)
        {

            // PDF and any unknown type leave provider null, so nothing is written and no file is
            // created.
            IWorkbookFormatProvider provider = null;

            switch (type)
            {
                case ExportDataSheetType.CSV:
                    provider = new CsvFormatProvider();
                    break;
                case ExportDataSheetType.Excel:
                    provider = new XlsxFormatProvider();
                    break;
                case ExportDataSheetType.Text:
                    provider = new TxtFormatProvider();
                    break;
                case ExportDataSheetType.PDF:
                    break;
                default:
                    break;
            }

            if (provider != null)
            {

                // FileMode.Create truncates an existing file with the same name.
                using (Stream stream = new FileStream(filename, FileMode.Create))
                {
                    provider.Export(_workbook, stream);
                }
            }
        }
    }
}
