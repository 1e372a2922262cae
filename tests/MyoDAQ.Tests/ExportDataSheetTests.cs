/*
 * Exports one fixed data sheet, a titled group with two rows of statistics, through
 * ExportDataSheet as CSV, tab-separated text, Excel and PDF. Each file is then read back to check
 * its layout, rounding and quoting. The Excel check opens the workbook with the OpenXml SDK and
 * follows each cell's style to its number format.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using MyoDAQ.ViewModels;
using OBRAZO.Export;
using Xunit;

namespace MyoDAQ.Tests
{
    public class ExportDataSheetTests
    {
        /// <summary>
        /// Each call writes to a new temporary folder, to a file named DataSheet with the type's
        /// name as extension, and returns that path whether or not a file was written. CreateExport
        /// builds the sheet that SaveToFile then writes.
        /// </summary>
        private static string Export(ExportDataSheetType type)
        {
            var rows = new ObservableCollection<DataSheetEntryRowViewModel>
            {
                new() { Channel = "Chamber 1", Start = "1 s", End = "3.500 s", Duration = "2.500 s", MeanValue = 5, StandardDeviationValue = 2.138, MaxValue = 9, MinValue = 2, SlopeValue = 1.61905, Text = "Drug, 10 µM" },
                new() { Channel = "Chamber 2", Start = "4 s", End = "5 s", Duration = "1 s", MeanValue = -0.125, StandardDeviationValue = 0, MaxValue = 0, MinValue = -0.25, SlopeValue = 0, Text = "Wash" },
            };
            var export = new ExportDataSheet
            {
                DataSheet = new ObservableCollection<DataSheetEntryViewModel> { new() { Name = "Myograph 840001", Rows = rows } },
            };
            var file = Path.Combine(Directory.CreateTempSubdirectory("MyoDAQ.Tests.").FullName, "DataSheet." + type);

            export.CreateExport();
            export.SaveToFile(file, type);
            return file;
        }

        [Fact]
        public void ExportedAsCsvTheSheetReadsBack()
        {
            var lines = File.ReadAllLines(Export(ExportDataSheetType.CSV));

            // The group name takes the first line, padded with commas to the ten columns.
            Assert.Equal("Myograph 840001,,,,,,,,,", lines[0]);
            Assert.Equal("Chamber,Start,Stop,Duration,Mean,SD,Max,Min,Slope,Marker", lines[1]);
            // Statistics are rounded for output, 2.138 to 2.14 and the slope 1.61905 to 1.6191,
            // and the marker that holds a comma is quoted.
            Assert.Equal("Chamber 1,1 s,3.500 s,2.500 s,5.00,2.14,9.00,2.00,1.6191,\"Drug, 10 µM\"", lines[2]);
            // The test expects -0.125 to be written as -0.13.
            Assert.Equal("Chamber 2,4 s,5 s,1 s,-0.13,0.00,0.00,-0.25,0.0000,Wash", lines[3]);
            Assert.Equal(4, lines.Length);
        }

        [Fact]
        public void ExportedAsTextTheSheetReadsBack()
        {
            var lines = File.ReadAllLines(Export(ExportDataSheetType.Text));

            Assert.Equal("Chamber\tStart\tStop\tDuration\tMean\tSD\tMax\tMin\tSlope\tMarker", lines[1]);
            // The tab-separated text leaves the marker with its comma unquoted.
            Assert.Equal("Chamber 1\t1 s\t3.500 s\t2.500 s\t5.00\t2.14\t9.00\t2.00\t1.6191\tDrug, 10 µM", lines[2]);
        }

        [Fact]
        public void ExportedAsExcelTheSheetKeepsNumbersAndTheirFormats()
        {
            using var doc = SpreadsheetDocument.Open(Export(ExportDataSheetType.Excel), false);
            var part = doc.WorkbookPart;
            var cells = part.WorksheetParts.Single().Worksheet.Descendants<Cell>().ToDictionary(c => c.CellReference.Value);
            // Reads a cell's text from the shared string table when the cell points there, and
            // otherwise from the cell itself, as for inline strings.
            string Text(string r) => cells[r].DataType?.Value == CellValues.SharedString
                ? part.SharedStringTablePart.SharedStringTable.ElementAt(int.Parse(cells[r].CellValue.Text)).InnerText
                : cells[r].InnerText;
            // Follows the cell's style index to its cell format, then that format's id to the
            // numbering format. A cell with no style fails here.
            string Format(string r) => part.WorkbookStylesPart.Stylesheet.NumberingFormats.Elements<NumberingFormat>()
                .Single(f => f.NumberFormatId.Value == ((CellFormat)part.WorkbookStylesPart.Stylesheet.CellFormats.ElementAt((int)cells[r].StyleIndex.Value)).NumberFormatId.Value).FormatCode;

            Assert.Equal(("Myograph 840001", "Chamber", "Slope", "Drug, 10 µM"), (Text("A1"), Text("A2"), Text("I2"), Text("J3")));
            // The Excel cells keep the unrounded numbers; the rounding is held only in the number
            // formats.
            Assert.Equal(("5", "2.138", "1.61905", "-0.125"), (cells["E3"].CellValue.Text, cells["F3"].CellValue.Text, cells["I3"].CellValue.Text, cells["E4"].CellValue.Text));
            Assert.Equal(("0.00", "0.0000"), (Format("E3"), Format("I3")));
            // The title is merged across the ten columns of the first row.
            Assert.Equal("A1:J1", part.WorksheetParts.Single().Worksheet.Descendants<MergeCell>().Single().Reference.Value);
        }

        [Fact]
        public void UnderACommaDecimalCultureTheStatisticsKeepTheirDecimals()
        {
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // Under de-DE a decimal comma would give 5,00. Expecting the same line as before shows
            // the statistics are formatted the same whatever the culture, and finally puts the
            // culture back for the other tests.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                Assert.Equal("Chamber 1,1 s,3.500 s,2.500 s,5.00,2.14,9.00,2.00,1.6191,\"Drug, 10 µM\"", File.ReadAllLines(Export(ExportDataSheetType.CSV))[2]);
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void APdfExportWritesNoFile()
        {
            // Export still returns a path, but no file is written there for PDF.
            Assert.False(File.Exists(Export(ExportDataSheetType.PDF)));
        }
    }
}
