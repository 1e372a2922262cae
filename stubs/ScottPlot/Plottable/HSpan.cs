// Plain stand-in for ScottPlot 4's horizontal span (ScottPlot 4 is not served here): it keeps what
// is set on it; nothing draws it.
using System;

namespace ScottPlot.Plottable
{
    /// <summary>
    /// A shaded range of X from X1 to X2 across the data area.
    /// </summary>
    public class HSpan : IPlottable
    {
        public bool IsVisible { get; set; } = true;
        public double X1 { get; set; }
        public double X2 { get; set; }
        public bool DragEnabled { get; set; }
        public bool DragFixedSize { get; set; }

        /// <summary>
        /// Raised when the user drags the span or an edge of it; nothing is dragged in this
        /// stand-in, so it is never raised and handlers are not kept.
        /// </summary>
        public event EventHandler Dragged { add { } remove { } }
    }
}
