/*
 * Holds a text together with a device id and a selection id.
 */
using System;

namespace OBRAZO.Session
{
    public class DataSheetModelEntries
    {
        public string Text { get; set; } = "";
        public UInt64 DeviceId { get; set; }
        public UInt64 SelectionId { get; set; }
    }
}
