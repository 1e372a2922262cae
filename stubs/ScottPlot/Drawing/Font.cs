// Plain stand-in for ScottPlot 4's font settings (ScottPlot 4 is not served here).
using System.Drawing;

namespace ScottPlot.Drawing
{
    /// <summary>
    /// The font of a text on a plot.
    /// </summary>
    public class Font
    {
        public string Name { get; set; }
        public double Size { get; set; } = 12;
        public Color Color { get; set; } = Color.Black;
        public bool Bold { get; set; }
        public double Rotation { get; set; }
    }
}
