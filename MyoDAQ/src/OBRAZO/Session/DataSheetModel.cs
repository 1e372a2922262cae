using System.Collections.Generic;

namespace OBRAZO.Session
{
    /// <summary>
    /// The session's data sheet, saved as DataSheet.json: one entry per device and selection.
    /// </summary>
    public class DataSheetModel
    {
        public List<DataSheetModelEntries> Entries { get; set; } = new List<DataSheetModelEntries>();
    }
}
