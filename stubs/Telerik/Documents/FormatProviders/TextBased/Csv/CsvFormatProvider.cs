// Working replacement of Telerik Documents Spreadsheet for MyoDAQ's export (ExportDataSheet):
// writes the first worksheet as comma-separated values.
using System.IO;
using Telerik.Windows.Documents.Spreadsheet.Model;

namespace Telerik.Windows.Documents.Spreadsheet.FormatProviders.TextBased.Csv
{
    /// <summary>
    /// Comma-separated values, written as DelimitedText describes.
    /// </summary>
    public class CsvFormatProvider : IWorkbookFormatProvider
    {
        public void Export(Workbook workbook, Stream output)
        {
            DelimitedText.Export(workbook, output, ',');
        }
    }
}
