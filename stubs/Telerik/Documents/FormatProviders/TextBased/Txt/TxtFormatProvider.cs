// Working replacement of Telerik Documents Spreadsheet for MyoDAQ's export (ExportDataSheet):
// writes the first worksheet as tab-separated text.
using System.IO;
using Telerik.Windows.Documents.Spreadsheet.Model;

namespace Telerik.Windows.Documents.Spreadsheet.FormatProviders.TextBased.Txt
{
    /// <summary>
    /// Tab-separated text, written as DelimitedText describes.
    /// </summary>
    public class TxtFormatProvider : IWorkbookFormatProvider
    {
        public void Export(Workbook workbook, Stream output)
        {
            DelimitedText.Export(workbook, output, '\t');
        }
    }
}
