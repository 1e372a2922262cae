// Working replacement of Telerik Documents Spreadsheet for MyoDAQ's export (ExportDataSheet):
// a selection of cells and what ExportDataSheet sets on them.
namespace Telerik.Windows.Documents.Spreadsheet.Model
{
    /// <summary>
    /// A rectangle of cells of a worksheet; each setter applies to every cell in it.
    /// </summary>
    public class CellSelection
    {
        private readonly Worksheet _worksheet;
        private readonly int _fromRow;
        private readonly int _fromColumn;
        private readonly int _toRow;
        private readonly int _toColumn;

        internal CellSelection(Worksheet worksheet, int fromRow, int fromColumn, int toRow, int toColumn)
        {
            _worksheet = worksheet;
            _fromRow = fromRow;
            _fromColumn = fromColumn;
            _toRow = toRow;
            _toColumn = toColumn;
        }

        /// <summary>
        /// Merges the cells of each row of the selection into one.
        /// </summary>
        public void MergeAcross()
        {
            for (int row = _fromRow; row <= _toRow; row++)
            {
                _worksheet.MergedRanges.Add((row, _fromColumn, row, _toColumn));
            }
        }

        public void SetIsBold(bool value)
        {
            ForEachCell(cell => cell.IsBold = value);
        }

        /// <summary>
        /// Stores the text as text, even when it reads as a number.
        /// </summary>
        public void SetValueAsText(string value)
        {
            ForEachCell(cell => cell.Value = value);
        }

        public void SetValue(double value)
        {
            ForEachCell(cell => cell.Value = value);
        }

        public void SetFormat(CellValueFormat value)
        {
            ForEachCell(cell => cell.Format = value);
        }

        public void SetHorizontalAlignment(RadHorizontalAlignment value)
        {
            ForEachCell(cell => cell.HorizontalAlignment = value);
        }

        private void ForEachCell(System.Action<CellData> set)
        {
            for (int row = _fromRow; row <= _toRow; row++)
            {
                for (int column = _fromColumn; column <= _toColumn; column++)
                {
                    set(_worksheet.GetOrAddCell(row, column));
                }
            }
        }
    }

    /// <summary>
    /// A number format, as a format code such as "0.00".
    /// </summary>
    public class CellValueFormat
    {
        public CellValueFormat(string formatString)
        {
            FormatString = formatString;
        }

        internal string FormatString { get; }
    }

    public enum RadHorizontalAlignment
    {
        Center,
    }

    /// <summary>
    /// What a cell holds: its value (a string or a double, null when none was set), number
    /// format, boldness and horizontal alignment.
    /// </summary>
    internal class CellData
    {
        public object Value { get; set; }

        public CellValueFormat Format { get; set; }

        public bool IsBold { get; set; }

        public RadHorizontalAlignment? HorizontalAlignment { get; set; }
    }
}
