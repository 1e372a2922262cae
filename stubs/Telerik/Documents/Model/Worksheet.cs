// Working replacement of Telerik Documents Spreadsheet for MyoDAQ's export (ExportDataSheet):
// a worksheet keeps its cells, merged ranges and column widths.
using System.Collections.Generic;

namespace Telerik.Windows.Documents.Spreadsheet.Model
{
    /// <summary>
    /// A worksheet: the cells written to it (by row and column, both from 0), the merged ranges
    /// and the column widths set.
    /// </summary>
    public class Worksheet
    {
        internal Worksheet(string name)
        {
            Name = name;
            Cells = new Cells(this);
            Columns = new Columns(this);
        }

        internal string Name { get; }

        public Cells Cells { get; }

        public Columns Columns { get; }

        internal Dictionary<(int Row, int Column), CellData> CellData { get; } = new Dictionary<(int Row, int Column), CellData>();

        internal List<(int FromRow, int FromColumn, int ToRow, int ToColumn)> MergedRanges { get; } = new List<(int, int, int, int)>();

        internal SortedDictionary<int, ColumnWidth> ColumnWidths { get; } = new SortedDictionary<int, ColumnWidth>();

        internal CellData GetOrAddCell(int row, int column)
        {
            if (!CellData.TryGetValue((row, column), out var cell))
            {
                cell = new CellData();
                CellData.Add((row, column), cell);
            }
            return cell;
        }

        /// <summary>
        /// The last row and column that hold a value (-1, -1 when none does).
        /// </summary>
        internal (int LastRow, int LastColumn) GetUsedEnd()
        {
            int lastRow = -1;
            int lastColumn = -1;
            foreach (var pair in CellData)
            {
                if (pair.Value.Value != null)
                {
                    if (pair.Key.Row > lastRow)
                    {
                        lastRow = pair.Key.Row;
                    }
                    if (pair.Key.Column > lastColumn)
                    {
                        lastColumn = pair.Key.Column;
                    }
                }
            }
            return (lastRow, lastColumn);
        }
    }

    /// <summary>
    /// The cells of a worksheet, addressed as one cell or as a rectangle.
    /// </summary>
    public class Cells
    {
        private readonly Worksheet _worksheet;

        internal Cells(Worksheet worksheet)
        {
            _worksheet = worksheet;
        }

        public CellSelection this[CellIndex index]
        {
            get { return new CellSelection(_worksheet, index.RowIndex, index.ColumnIndex, index.RowIndex, index.ColumnIndex); }
        }

        public CellSelection this[int fromRowIndex, int fromColumnIndex, int toRowIndex, int toColumnIndex]
        {
            get { return new CellSelection(_worksheet, fromRowIndex, fromColumnIndex, toRowIndex, toColumnIndex); }
        }
    }

    /// <summary>
    /// The columns of a worksheet, addressed by index from 0.
    /// </summary>
    public class Columns
    {
        private readonly Worksheet _worksheet;

        internal Columns(Worksheet worksheet)
        {
            _worksheet = worksheet;
        }

        public ColumnSelection this[int index]
        {
            get { return new ColumnSelection(_worksheet, index); }
        }
    }

    public class ColumnSelection
    {
        private readonly Worksheet _worksheet;
        private readonly int _index;

        internal ColumnSelection(Worksheet worksheet, int index)
        {
            _worksheet = worksheet;
            _index = index;
        }

        public void SetWidth(ColumnWidth width)
        {
            _worksheet.ColumnWidths[_index] = width;
        }
    }

    /// <summary>
    /// A column width in device-independent pixels; isCustom tells that it was set by hand.
    /// </summary>
    public class ColumnWidth
    {
        public ColumnWidth(double value, bool isCustom)
        {
            Value = value;
            IsCustom = isCustom;
        }

        internal double Value { get; }

        internal bool IsCustom { get; }
    }

    /// <summary>
    /// The position of a cell: row and column, both from 0.
    /// </summary>
    public class CellIndex
    {
        public CellIndex(int rowIndex, int columnIndex)
        {
            RowIndex = rowIndex;
            ColumnIndex = columnIndex;
        }

        internal int RowIndex { get; }

        internal int ColumnIndex { get; }
    }
}
