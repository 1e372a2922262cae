// Plain stand-in for the ScottPlot 4 value types MyoDAQ calls (ScottPlot 4 is not served here).
namespace ScottPlot
{
    /// <summary>
    /// The X and Y ranges shown by a plot.
    /// </summary>
    public readonly struct AxisLimits
    {
        public AxisLimits(double xMin, double xMax, double yMin, double yMax)
        {
            XMin = xMin;
            XMax = xMax;
            YMin = yMin;
            YMax = yMax;
        }

        public double XMin { get; }
        public double XMax { get; }
        public double YMin { get; }
        public double YMax { get; }
    }

    public enum RenderType
    {
        HighQuality
    }

    public enum Alignment
    {
        MiddleCenter
    }

    public enum LineStyle
    {
        Solid,
        Dash
    }
}
