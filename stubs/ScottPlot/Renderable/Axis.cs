// Plain stand-in for a ScottPlot 4 axis (ScottPlot 4 is not served here): it keeps only whether it
// is visible; nothing draws it.
using System;

namespace ScottPlot.Renderable
{
    /// <summary>
    /// One of the four axes of a plot.
    /// </summary>
    public class Axis
    {
        public bool IsVisible { get; set; } = true;

        public void Label(string label)
        {
        }

        public void Line(bool visible)
        {
        }

        public void Ticks(bool visible)
        {
        }

        public void MajorGrid(bool? enable = null, double? lineWidth = null, LineStyle? lineStyle = null)
        {
        }

        public void MinorGrid(bool enable)
        {
        }

        public void TickLabelFormat(Func<double, string> formatter)
        {
        }

        /// <summary>
        /// The size in pixels the axis takes beside the data area.
        /// </summary>
        public void SetSizeLimit(double min, double max)
        {
        }
    }
}
