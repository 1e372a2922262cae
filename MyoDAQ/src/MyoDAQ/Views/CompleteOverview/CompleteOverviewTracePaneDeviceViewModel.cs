using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using OBRAZO;
using OBRAZO.CommUpdate.Latest;
using OBRAZO.Config;
using OBRAZO.Session;
using ScottPlot;
using ScottPlot.Plottable;
using Color = System.Drawing.Color;

namespace MyoDAQ.Views.CompleteOverview
{
    /// <summary>
    /// One row of the overview: a device channel's trace data with the plot that shows it, its
    /// selections and markers, and the Y range shown. It owns the trace data and disposes it.
    /// </summary>
    public class CompleteOverviewTracePaneDeviceViewModel : NotifyPropertyChanged
    {
        private bool _autoRange = true;
        private HSpan _scrollOffsetSpan;
        private HSpan _scrollOffsetAtEndSpan;
        private SessionView _asv = Shared.Instance().ActiveSessionView;

        public CompleteOverviewTracePaneDeviceViewModel(TraceData traceData)
        {
            TraceData = traceData;
            TraceData.PropertyChanged += TraceData_PropertyChanged;
        }

        public TraceData TraceData { get; }

        public TraceType TraceType => TraceData.Type;

        /// <summary>
        /// The device's name.
        /// </summary>
        public string Name => TraceData.Device.Name;

        public string Unit => TraceData.ForceUnitString;

        /// <summary>
        /// One-based, like the trace's channel.
        /// </summary>
        public int Channel => TraceData.Channel;

        public bool IsChecked { get; set; } = true;

        public WpfPlot Plot { get; set; }

        public SignalPlotConst<double> SignalPlot { get; set; }

        public Color SignalPlotColor { get; set; }

        public Annotation PressStartBeforeDataCollectionAnnotation { get; set; }

        /// <summary>
        /// A change sets AutoRangeChanged, so the next render fits the Y axis once.
        /// </summary>
        public bool AutoRange
        {
            get { return _autoRange; }
            set
            {
                if (_autoRange != value)
                {
                    _autoRange = value;
                    AutoRangeChanged = true;
                    OnNotifyPropertyChanged();
                }
            }
        }

        public bool AutoRangeChanged { get; set; }

        /// <summary>
        /// The row's panel in the overview.
        /// </summary>
        public DockPanel ElementDockPanel { get; set; }

        internal List<PlotSelections> ListOfHorizontalSpans { get; } = new List<PlotSelections>();

        internal List<PlotMarkers> ListOfMarkers { get; } = new List<PlotMarkers>();

        public SharedPlotXAxis PlotXAxis { get; set; }

        public double XStart => TraceData.XStart;

        public double XEnd => TraceData.XEnd;

        public double YStart { get; set; }

        public double YEnd { get; set; }

        /// <summary>
        /// Shades the part of the window that lies before time 0, which the trace's scroll offset
        /// brings into view; from then on it follows the trace's start.
        /// </summary>
        public void UpdateScrollOffsetSpan()
        {
            _scrollOffsetSpan ??= Plot.Plot.AddHorizontalSpan(0, 0);
            SetSpan(_scrollOffsetSpan, XStart, Math.Min(0, XEnd));
        }

        /// <summary>
        /// Shades the part of the window that lies after the end of the recorded session.
        /// </summary>
        public void UpdateScrollOffsetAtEndSpan()
        {
            _scrollOffsetAtEndSpan ??= Plot.Plot.AddHorizontalSpan(0, 0);
            SetSpan(_scrollOffsetAtEndSpan, Math.Max(XStart, _asv.ElapsedTimeSeconds), XEnd);
        }

        /// <summary>
        /// An empty range hides the span.
        /// </summary>
        private static void SetSpan(HSpan span, double x1, double x2)
        {
            span.IsVisible = x1 < x2;
            if (span.IsVisible)
            {
                span.X1 = x1;
                span.X2 = x2;
            }
        }

        private void TraceData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "XStart" || e.PropertyName == "_scrollOffset_")
            {
                if (_scrollOffsetSpan != null)
                {
                    UpdateScrollOffsetSpan();
                }

                if (_scrollOffsetAtEndSpan != null)
                {
                    UpdateScrollOffsetAtEndSpan();
                }
            }
        }

        protected override void DoDispose(bool isDisposing)
        {
            if (isDisposing)
            {
                TraceData.PropertyChanged -= TraceData_PropertyChanged;
                TraceData.Dispose();
            }
            base.DoDispose(isDisposing);
        }
    }
}
