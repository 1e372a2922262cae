// Plain stand-in for ScottPlot 4's plottable interface (ScottPlot 4 is not served here).
namespace ScottPlot.Plottable
{
    /// <summary>
    /// Something a Plot holds: an annotation, a line, a span or a signal.
    /// </summary>
    public interface IPlottable
    {
        bool IsVisible { get; set; }
    }

    /// <summary>
    /// A plottable with data values, which Plot.AxisAutoY fits the Y axis to.
    /// </summary>
    internal interface IHasYRange
    {
        (double Min, double Max) GetYRange();
    }
}
