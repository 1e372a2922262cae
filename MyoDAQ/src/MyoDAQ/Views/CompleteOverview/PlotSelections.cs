/*
 * Pairs a horizontal span on the plot with its session selection.
 */
using OBRAZO.Session;
using ScottPlot.Plottable;
namespace MyoDAQ.Views.CompleteOverview
{
    internal class PlotSelections
    {
        public HSpan span;
        public SessionSelections selection;
    }
}
