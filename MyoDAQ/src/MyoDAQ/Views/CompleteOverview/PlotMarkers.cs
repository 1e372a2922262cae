/*
 * Pairs a vertical text line on the plot with its session marker.
 */
using OBRAZO.Session;
using ScottPlot.Plottable;
namespace MyoDAQ.Views.CompleteOverview
{
    internal class PlotMarkers
    {
        public VLineWithText line;
        public Marker sessionMarker;
    }
}
