/*
 * Vertical form of AxisLineWithText: passes false to the base constructor and exposes Position as
 * X and Label as Text.
 */
namespace ScottPlot.Plottable
{
    public class VLineWithText : AxisLineWithText
    {
        public double X { get => Position; set => Position = value; }

        public override string ToString() => $"Vertical line with text \"{Text}\" at X={X}";
        public string Text { get => Label; set => Label = value; }
        public VLineWithText() : base(false)
        {

        }
    }
}
