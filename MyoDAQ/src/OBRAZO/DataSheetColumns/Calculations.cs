using System;

namespace OBRAZO.DataSheetColumns
{
    /// <summary>
    /// Shared part of the data sheet statistics: the sample count, and the result as text with two
    /// decimals (four for the slope), as the data sheet export formats them. A statistic of too
    /// few samples is NaN.
    /// </summary>
    public abstract class Calculation : ICalculations
    {
        protected long _count;

        public abstract AvailableDataSheetCalculations Id();

        public virtual String Name() => Id().ToString();

        public virtual void Start(int numberOfSamples)
        {
            _count = 0;
        }

        /// <summary>
        /// Sample i of values lies at startTime + i * timeIncrement.
        /// </summary>
        public void Update(double startTime, double timeIncrement, ReadOnlySpan<double> values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                _count++;
                Add(startTime + i * timeIncrement, values[i]);
            }
        }

        protected abstract void Add(double time, double value);

        public abstract double Finish();

        public virtual String FinishAsString() => Finish().ToString("F2");
    }

    public class MinCalculation : Calculation
    {
        private double _min;

        public override AvailableDataSheetCalculations Id() => AvailableDataSheetCalculations.Min;

        public override void Start(int numberOfSamples)
        {
            base.Start(numberOfSamples);
            _min = double.PositiveInfinity;
        }

        protected override void Add(double time, double value) => _min = Math.Min(_min, value);

        public override double Finish() => _count > 0 ? _min : double.NaN;
    }

    public class MaxCalculation : Calculation
    {
        private double _max;

        public override AvailableDataSheetCalculations Id() => AvailableDataSheetCalculations.Max;

        public override void Start(int numberOfSamples)
        {
            base.Start(numberOfSamples);
            _max = double.NegativeInfinity;
        }

        protected override void Add(double time, double value) => _max = Math.Max(_max, value);

        public override double Finish() => _count > 0 ? _max : double.NaN;
    }

    /// <summary>
    /// Running mean and sum of squared deviations (Welford), for Mean and StandardDeviation.
    /// </summary>
    public class MeanCalculation : Calculation
    {
        protected double _mean;
        protected double _m2;

        public override AvailableDataSheetCalculations Id() => AvailableDataSheetCalculations.Mean;

        public override void Start(int numberOfSamples)
        {
            base.Start(numberOfSamples);
            _mean = 0;
            _m2 = 0;
        }

        protected override void Add(double time, double value)
        {
            var d = value - _mean;
            _mean += d / _count;
            _m2 += d * (value - _mean);
        }

        public override double Finish() => _count > 0 ? _mean : double.NaN;
    }

    /// <summary>
    /// The sample standard deviation (divided by n - 1), as a spreadsheet's STDEV gives it.
    /// </summary>
    public class StandardDeviationCalculation : MeanCalculation
    {
        public override AvailableDataSheetCalculations Id() => AvailableDataSheetCalculations.StandardDeviation;

        public override double Finish() => _count > 1 ? Math.Sqrt(_m2 / (_count - 1)) : double.NaN;
    }

    /// <summary>
    /// Least-squares slope of value over time (value units per second when time is in seconds),
    /// from running means and co-moments.
    /// </summary>
    public class SlopeCalculation : Calculation
    {
        private double _meanTime;
        private double _meanValue;
        private double _timeValue;
        private double _timeTime;

        public override AvailableDataSheetCalculations Id() => AvailableDataSheetCalculations.Slope;

        public override void Start(int numberOfSamples)
        {
            base.Start(numberOfSamples);
            _meanTime = 0;
            _meanValue = 0;
            _timeValue = 0;
            _timeTime = 0;
        }

        protected override void Add(double time, double value)
        {
            var dt = time - _meanTime;
            _meanTime += dt / _count;
            _meanValue += (value - _meanValue) / _count;
            _timeValue += dt * (value - _meanValue);
            _timeTime += dt * (time - _meanTime);
        }

        public override double Finish() => _count > 1 ? _timeValue / _timeTime : double.NaN;

        public override String FinishAsString() => Finish().ToString("F4");
    }
}
