// Plain stand-in for ScottPlot 4's constant signal plot (ScottPlot 4 is not served here): it keeps
// its values and placement and finds the value nearest an X; nothing draws it.
using System;
using System.Linq;
using System.Numerics;

namespace ScottPlot.Plottable
{
    /// <summary>
    /// Evenly spaced values: value i lies at X = OffsetX + i / SampleRate.
    /// </summary>
    public class SignalPlotConst<T> : IPlottable, IHasYRange where T : struct, INumberBase<T>
    {
        public SignalPlotConst(T[] ys)
        {
            Ys = ys;
        }

        public bool IsVisible { get; set; } = true;
        public T[] Ys { get; private set; }
        public double SampleRate { get; set; } = 1;
        public double OffsetX { get; set; }

        /// <summary>
        /// Replaces the values.
        /// </summary>
        public void Update(T[] newData)
        {
            Ys = newData;
        }

        /// <summary>
        /// The value whose X is nearest x (the first or last one for an x outside the signal).
        /// </summary>
        public (double x, double y, int index) GetPointNearestX(double x)
        {
            int index = Math.Clamp((int)Math.Round((x - OffsetX) * SampleRate), 0, Ys.Length - 1);
            return (OffsetX + index / SampleRate, double.CreateTruncating(Ys[index]), index);
        }

        (double Min, double Max) IHasYRange.GetYRange()
        {
            double[] values = Ys.Select(y => double.CreateTruncating(y)).ToArray();
            return (values.Min(), values.Max());
        }
    }
}
