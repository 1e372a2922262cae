// Plain stand-in for a ScottPlot 4 axis (ScottPlot 4 is not served here): it keeps what is set on
// it; nothing draws it.
using System;
using System.Drawing;

namespace ScottPlot.Renderable
{
    /// <summary>
    /// One of the four axes of a plot.
    /// </summary>
    public class Axis
    {
        public bool IsVisible { get; set; } = true;
        public string LabelText { get; private set; }
        public bool LineIsVisible { get; private set; } = true;
        public bool TicksAreVisible { get; private set; } = true;
        public bool MajorGridIsVisible { get; private set; }
        public double MajorGridLineWidth { get; private set; } = 1;
        public LineStyle MajorGridLineStyle { get; private set; } = LineStyle.Solid;
        public bool MinorGridIsVisible { get; private set; }
        public Func<double, string> TickLabelFormatter { get; private set; }
        public (double Min, double Max) SizeLimit { get; private set; }
        public Color LabelColor { get; internal set; } = Color.Black;
        public Color TickLabelColor { get; internal set; } = Color.Black;
        public Color GridLineColor { get; internal set; } = Color.LightGray;

        public void Label(string label)
        {
            LabelText = label;
        }

        public void Line(bool visible)
        {
            LineIsVisible = visible;
        }

        public void Ticks(bool visible)
        {
            TicksAreVisible = visible;
        }

        /// <summary>
        /// Sets what is given and keeps the rest.
        /// </summary>
        public void MajorGrid(bool? enable = null, double? lineWidth = null, LineStyle? lineStyle = null)
        {
            MajorGridIsVisible = enable ?? MajorGridIsVisible;
            MajorGridLineWidth = lineWidth ?? MajorGridLineWidth;
            MajorGridLineStyle = lineStyle ?? MajorGridLineStyle;
        }

        public void MinorGrid(bool enable)
        {
            MinorGridIsVisible = enable;
        }

        public void TickLabelFormat(Func<double, string> formatter)
        {
            TickLabelFormatter = formatter;
        }

        /// <summary>
        /// The size in pixels the axis takes beside the data area.
        /// </summary>
        public void SetSizeLimit(double min, double max)
        {
            SizeLimit = (min, max);
        }
    }
}
