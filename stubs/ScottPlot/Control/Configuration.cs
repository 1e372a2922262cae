// Plain stand-in for ScottPlot 4's control configuration (ScottPlot.WPF is not served here): it
// keeps the flags set on it; the stand-in control has no mouse interaction that reads them.
namespace ScottPlot.Control
{
    /// <summary>
    /// How a WpfPlot reacts to the mouse.
    /// </summary>
    public class Configuration
    {
        public bool ScrollWheelZoom { get; set; } = true;
        public bool LockHorizontalAxis { get; set; }
        public bool LockVerticalAxis { get; set; }
        public bool MiddleClickAutoAxis { get; set; } = true;
        public bool DoubleClickBenchmark { get; set; } = true;
        public bool RightClickDragZoom { get; set; } = true;
        public bool Pan { get; set; } = true;
        public bool Zoom { get; set; } = true;
        public bool AxesChangedEventEnabled { get; set; } = true;
        public QualityMode Quality { get; set; } = QualityMode.LowWhileDragging;
    }

    public enum QualityMode
    {
        LowWhileDragging
    }
}
