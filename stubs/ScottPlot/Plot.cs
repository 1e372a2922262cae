// Plain stand-in for ScottPlot 4's Plot (ScottPlot 4 is not served here): keeps its plottables,
// axes and axis limits; nothing is rendered.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Numerics;
using ScottPlot.Plottable;
using ScottPlot.Renderable;
using ScottPlot.Styles;

namespace ScottPlot
{
    /// <summary>
    /// The plot of a WpfPlot. Plottables may be added and removed on the UI thread while a
    /// background task calls AxisAutoY, so the list is locked.
    /// </summary>
    public class Plot
    {
        private readonly List<IPlottable> _plottables = new List<IPlottable>();
        private AxisLimits _limits = new AxisLimits(0, 1, 0, 1);

        public Axis XAxis { get; } = new Axis();
        public Axis XAxis2 { get; } = new Axis();
        public Axis YAxis { get; } = new Axis();
        public Axis YAxis2 { get; } = new Axis();

        public void Add(IPlottable plottable)
        {
            lock (_plottables)
            {
                _plottables.Add(plottable);
            }
        }

        public void Remove(IPlottable plottable)
        {
            lock (_plottables)
            {
                _plottables.Remove(plottable);
            }
        }

        /// <summary>
        /// Nothing draws the annotation, so its label and alignment are not kept.
        /// </summary>
        public Annotation AddAnnotation(string label, Alignment alignment)
        {
            Annotation annotation = new Annotation();
            Add(annotation);
            return annotation;
        }

        public HSpan AddHorizontalSpan(double x1, double x2)
        {
            HSpan span = new HSpan() { X1 = x1, X2 = x2 };
            Add(span);
            return span;
        }

        /// <summary>
        /// Adds a signal of evenly spaced values, sampleRate values per X unit; nothing draws it, so
        /// its colour is not kept.
        /// </summary>
        public SignalPlotConst<T> AddSignalConst<T>(T[] ys, double sampleRate = 1, Color? color = null) where T : struct, INumberBase<T>
        {
            SignalPlotConst<T> signal = new SignalPlotConst<T>(ys) { SampleRate = sampleRate };
            Add(signal);
            return signal;
        }

        /// <summary>
        /// Nothing is drawn here, so the style's colours are not taken.
        /// </summary>
        public void Style(IStyle style)
        {
        }

        public void Layout(double left, double right, double padding)
        {
        }

        public AxisLimits GetAxisLimits() => _limits;

        public void SetAxisLimitsX(double xMin, double xMax)
        {
            _limits = new AxisLimits(xMin, xMax, _limits.YMin, _limits.YMax);
        }

        public void SetAxisLimitsY(double yMin, double yMax)
        {
            _limits = new AxisLimits(_limits.XMin, _limits.XMax, yMin, yMax);
        }

        /// <summary>
        /// Sets the Y limits to the lowest and highest value of the visible signals; without a
        /// visible signal the limits stay.
        /// </summary>
        public void AxisAutoY()
        {
            (double Min, double Max)[] ranges;
            lock (_plottables)
            {
                ranges = _plottables.Where(p => p.IsVisible).OfType<IHasYRange>().Select(p => p.GetYRange()).ToArray();
            }
            if (ranges.Length > 0)
            {
                SetAxisLimitsY(ranges.Min(r => r.Min), ranges.Max(r => r.Max));
            }
        }

        /// <summary>
        /// Holds rendering back while axes are set; nothing is rendered in this stand-in.
        /// </summary>
        public void RenderLock()
        {
        }

        public void RenderUnlock()
        {
        }
    }
}
