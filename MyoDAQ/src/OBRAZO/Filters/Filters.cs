using System;
using System.Linq;

namespace OBRAZO.Filters
{
    /// <summary>
    /// Keeps the type and the params a filter was made with. Params is that same array, which the
    /// trace also stores; UpdateParam changes only the running filter, not the stored params.
    /// </summary>
    public abstract class FilterBase : IFilter
    {
        protected FilterBase(FilterTypes filterType, FilterParam[] p)
        {
            FilterType = filterType;
            Params = p;
        }

        public FilterTypes FilterType { get; }

        public String Name => FilterType.ToString();

        public FilterParam[] Params { get; }

        public abstract Double Process(Double input);

        public virtual void Reset()
        {
        }

        public abstract void UpdateParam(FilterParams.Types t, Double v);

        /// <summary>
        /// The value of the param of type t, or d when the filter was made without one.
        /// </summary>
        protected Double Param(FilterParams.Types t, Double d)
        {
            return Params?.FirstOrDefault(x => x.ParameterType == t)?.Value ?? d;
        }
    }

    /// <summary>
    /// Passes every sample on unchanged.
    /// </summary>
    public class PassThrough : FilterBase
    {
        public PassThrough(FilterParam[] p) : base(FilterTypes.PassThrough, p)
        {
        }

        public override Double Process(Double input) => input;

        public override void UpdateParam(FilterParams.Types t, Double v)
        {
        }
    }

    /// <summary>
    /// Second-order low-pass (the audio EQ cookbook biquad) from Frequency (cut-off, Hz),
    /// SampleRate (Hz) and Q, run in transposed direct form II. A missing param takes 50 Hz, 500 Hz
    /// or Q 0.707.
    /// </summary>
    public class LowPassBiQuad : FilterBase
    {
        private Double _frequency;
        private Double _sampleRate;
        private Double _q;
        private Double _b0, _b1, _b2, _a1, _a2;
        private Double _z1, _z2;

        public LowPassBiQuad(FilterParam[] p) : base(FilterTypes.LowPassBiQuad, p)
        {
            _frequency = Param(FilterParams.Types.Frequency, 50);
            _sampleRate = Param(FilterParams.Types.SampleRate, 500);
            _q = Param(FilterParams.Types.Q, 0.707);
            Calculate();
        }

        public override Double Process(Double input)
        {
            var output = _b0 * input + _z1;
            _z1 = _b1 * input - _a1 * output + _z2;
            _z2 = _b2 * input - _a2 * output;
            return output;
        }

        public override void Reset()
        {
            _z1 = 0;
            _z2 = 0;
        }

        public override void UpdateParam(FilterParams.Types t, Double v)
        {
            switch (t)
            {
                case FilterParams.Types.Frequency:
                    _frequency = v;
                    break;
                case FilterParams.Types.SampleRate:
                    _sampleRate = v;
                    break;
                case FilterParams.Types.Q:
                    _q = v;
                    break;
                default:
                    return;
            }

            Calculate();
        }

        private void Calculate()
        {
            var w0 = 2 * Math.PI * _frequency / _sampleRate;
            var cos = Math.Cos(w0);
            var alpha = Math.Sin(w0) / (2 * _q);
            var a0 = 1 + alpha;

            _b1 = (1 - cos) / a0;
            _b0 = _b1 / 2;
            _b2 = _b0;
            _a1 = -2 * cos / a0;
            _a2 = (1 - alpha) / a0;
        }
    }

    /// <summary>
    /// Holds samples within the channel's range: LowRange raises a sample below the LowRange param
    /// to it, HighRange lowers one above the HighRange param to it, LowHighRange does both. A
    /// missing limit does not limit.
    /// </summary>
    public class RangeFilter : FilterBase
    {
        private Double _low = Double.NegativeInfinity;
        private Double _high = Double.PositiveInfinity;

        public RangeFilter(FilterTypes filterType, FilterParam[] p) : base(filterType, p)
        {
            if (filterType != FilterTypes.HighRange)
            {
                _low = Param(FilterParams.Types.LowRange, _low);
            }

            if (filterType != FilterTypes.LowRange)
            {
                _high = Param(FilterParams.Types.HighRange, _high);
            }
        }

        public override Double Process(Double input) => Math.Min(Math.Max(input, _low), _high);

        public override void UpdateParam(FilterParams.Types t, Double v)
        {
            if (t == FilterParams.Types.LowRange && FilterType != FilterTypes.HighRange)
            {
                _low = v;
            }
            else if (t == FilterParams.Types.HighRange && FilterType != FilterTypes.LowRange)
            {
                _high = v;
            }
        }
    }
}
