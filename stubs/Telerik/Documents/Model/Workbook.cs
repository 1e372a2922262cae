// Working replacement of Telerik Documents Spreadsheet for MyoDAQ's export (ExportDataSheet):
// the workbook and its worksheets, with only the members ExportDataSheet calls.
using System.Collections.Generic;

namespace Telerik.Windows.Documents.Spreadsheet.Model
{
    /// <summary>
    /// A workbook: its worksheets in the order they were added.
    /// </summary>
    public class Workbook
    {
        public WorksheetCollection Worksheets { get; } = new WorksheetCollection();

        public WorkbookHistory History { get; } = new WorkbookHistory();

        /// <summary>
        /// Nothing is laid out here, so there is no layout update to hold back.
        /// </summary>
        public void SuspendLayoutUpdate()
        {
        }

        public void ResumeLayoutUpdate()
        {
        }
    }

    /// <summary>
    /// The worksheets of a workbook; each one added is named Sheet1, Sheet2 and so on.
    /// </summary>
    public class WorksheetCollection
    {
        internal List<Worksheet> Items { get; } = new List<Worksheet>();

        public Worksheet Add()
        {
            var worksheet = new Worksheet("Sheet" + (Items.Count + 1));
            Items.Add(worksheet);
            return worksheet;
        }
    }

    /// <summary>
    /// No undo history is kept; the switch only holds what is set on it.
    /// </summary>
    public class WorkbookHistory
    {
        public bool IsEnabled { get; set; } = true;
    }
}
