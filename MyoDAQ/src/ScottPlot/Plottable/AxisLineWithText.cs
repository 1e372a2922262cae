namespace ScottPlot.Plottable
{
    /// <summary>
    /// A horizontal or vertical line at Position whose Label is drawn beside the line, in
    /// PositionLabelFont.
    /// </summary>
    public class AxisLineWithText : AxisLine
    {
        public AxisLineWithText(bool isHorizontal) : base(isHorizontal)
        {
        }
    }
}
