// Plain stand-in for ScottPlot 4's axis line (ScottPlot 4 is not served here): it keeps what is
// set on it; nothing draws it. The program's AxisLineWithText derives from it.
using System;
using System.Drawing;

namespace ScottPlot.Plottable
{
    /// <summary>
    /// A horizontal or vertical line across the data area at Position, with a label.
    /// </summary>
    public class AxisLine : IPlottable
    {
        public AxisLine(bool isHorizontal)
        {
        }

        public bool IsVisible { get; set; } = true;

        /// <summary>
        /// Y of a horizontal line, X of a vertical one.
        /// </summary>
        public double Position { get; set; }

        public string Label { get; set; }
        public Color Color { get; set; } = Color.Black;
        public double LineWidth { get; set; } = 1;
        public LineStyle LineStyle { get; set; } = LineStyle.Solid;
        public bool DragEnabled { get; set; }

        /// <summary>
        /// The font of the text that shows the position beside the line.
        /// </summary>
        public Drawing.Font PositionLabelFont { get; } = new Drawing.Font();

        /// <summary>
        /// Raised when the user drags the line; nothing is dragged in this stand-in, so it is never
        /// raised and handlers are not kept.
        /// </summary>
        public event EventHandler Dragged { add { } remove { } }
    }
}
