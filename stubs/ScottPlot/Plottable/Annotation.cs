// Plain stand-in for ScottPlot 4's annotation (ScottPlot 4 is not served here): it keeps what is
// set on it; nothing draws it.
using System.Drawing;

namespace ScottPlot.Plottable
{
    /// <summary>
    /// A text placed on the data area.
    /// </summary>
    public class Annotation : IPlottable
    {
        public bool IsVisible { get; set; } = true;
        public Drawing.Font Font { get; } = new Drawing.Font();
        public bool Shadow { get; set; } = true;
        public Color BackgroundColor { get; set; } = Color.White;
        public double BorderWidth { get; set; } = 1;
        public Color BorderColor { get; set; } = Color.Black;
    }
}
