// Working replacement of Telerik Documents Spreadsheet for MyoDAQ's export (ExportDataSheet):
// the delimited text writer behind CsvFormatProvider and TxtFormatProvider.
using System.Globalization;
using System.IO;
using System.Text;
using Telerik.Windows.Documents.Spreadsheet.Model;

namespace Telerik.Windows.Documents.Spreadsheet.FormatProviders.TextBased
{
    /// <summary>
    /// Writes the first worksheet from A1 to its last used row and column, one line per row
    /// (CRLF), every line with the same number of fields, in UTF-8 with a byte order mark. Text is
    /// written as it is; a number with a format is written with that format as a .NET numeric
    /// format (the codes ExportDataSheet uses, such as 0.00, mean the same in both), a number
    /// without one in its shortest round-trip form, both in the invariant culture (a point as the
    /// decimal separator). A field that holds the separator, a double quote or a line break is
    /// put in double quotes, its double quotes doubled. Merged cells keep their value in the
    /// first cell; the others are empty fields.
    /// </summary>
    internal static class DelimitedText
    {
        public static void Export(Workbook workbook, Stream output, char separator)
        {
            var worksheet = workbook.Worksheets.Items[0];
            var (lastRow, lastColumn) = worksheet.GetUsedEnd();
            using (var writer = new StreamWriter(output, new UTF8Encoding(true), 1024, true))
            {
                writer.NewLine = "\r\n";
                for (int row = 0; row <= lastRow; row++)
                {
                    for (int column = 0; column <= lastColumn; column++)
                    {
                        if (column > 0)
                        {
                            writer.Write(separator);
                        }
                        worksheet.CellData.TryGetValue((row, column), out var cell);
                        writer.Write(Quote(CellText(cell), separator));
                    }
                    writer.WriteLine();
                }
            }
        }

        private static string CellText(CellData cell)
        {
            if (cell?.Value is double number)
            {
                return cell.Format != null
                    ? number.ToString(cell.Format.FormatString, CultureInfo.InvariantCulture)
                    : number.ToString(CultureInfo.InvariantCulture);
            }
            return (string)cell?.Value ?? "";
        }

        private static string Quote(string text, char separator)
        {
            if (text.IndexOfAny(new[] { separator, '"', '\r', '\n' }) < 0)
            {
                return text;
            }
            return "\"" + text.Replace("\"", "\"\"") + "\"";
        }
    }
}
