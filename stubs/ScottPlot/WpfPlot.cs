// Plain stand-in for ScottPlot 4's WpfPlot (ScottPlot.WPF is not served here): a WPF control
// holding a Plot; no renderer is rebuilt, so nothing is drawn.
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ScottPlot.Control;

namespace ScottPlot
{
    /// <summary>
    /// WPF control holding a Plot. It draws only a transparent surface, so that it receives the
    /// mouse; a right click raises RightClicked.
    /// </summary>
    public class WpfPlot : System.Windows.Controls.Control
    {
        public WpfPlot()
        {
            RightClicked += DefaultRightClickEvent;
        }

        public Plot Plot { get; } = new Plot();

        public Configuration Configuration { get; } = new Configuration();

        /// <summary>
        /// Raised when the right mouse button is released over the control.
        /// </summary>
        public event RoutedEventHandler RightClicked;

        /// <summary>
        /// Raised when the user pans or zooms the axes; this stand-in has no such interaction, so
        /// it is never raised and handlers are not kept.
        /// </summary>
        public event RoutedEventHandler AxesChanged { add { } remove { } }

        /// <summary>
        /// The handler attached to RightClicked at construction; it shows no menu here.
        /// </summary>
        public void DefaultRightClickEvent(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The mouse position in axis units: the control's area maps linearly onto the plot's axis
        /// limits (X from left to right, Y from bottom to top).
        /// </summary>
        public (double X, double Y) GetMouseCoordinates()
        {
            Point position = Mouse.GetPosition(this);
            AxisLimits limits = Plot.GetAxisLimits();
            return (limits.XMin + position.X / ActualWidth * (limits.XMax - limits.XMin),
                    limits.YMax - position.Y / ActualHeight * (limits.YMax - limits.YMin));
        }

        /// <summary>
        /// Asks for the plot to be drawn again; nothing is drawn in this stand-in.
        /// </summary>
        public void RefreshRequest(RenderType renderType = RenderType.HighQuality)
        {
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);
            RightClicked?.Invoke(this, e);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));
        }
    }
}
