// Working replacement of Telerik Documents Spreadsheet for MyoDAQ's export (ExportDataSheet):
// what every format provider offers.
using System.IO;
using Telerik.Windows.Documents.Spreadsheet.Model;

namespace Telerik.Windows.Documents.Spreadsheet.FormatProviders
{
    public interface IWorkbookFormatProvider
    {
        /// <summary>
        /// Writes the workbook to the stream, which stays open.
        /// </summary>
        void Export(Workbook workbook, Stream output);
    }
}
