// Plain stand-in for ScottPlot 4's style interface (ScottPlot 4 is not served here).
using System.Drawing;

namespace ScottPlot.Styles
{
    /// <summary>
    /// The colours a style gives a plot; Plot.Style does not read them, as nothing is drawn here.
    /// </summary>
    public interface IStyle
    {
        Color FigureBackgroundColor { get; }
        Color DataBackgroundColor { get; }
        Color GridLineColor { get; }
        Color AxisLabelColor { get; }
        Color TickLabelColor { get; }
    }
}
