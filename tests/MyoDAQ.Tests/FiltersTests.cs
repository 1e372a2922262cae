/*
 * Tests the filters built by Factory. A low-pass biquad is measured by the amplitude of the sines
 * it lets through, and the range filters must clamp samples. FiltersInUse must chain filters and
 * skip empty slots, and the filter parameters kept with the trace settings must survive a JSON
 * round trip.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using OBRAZO.Filters;
using Xunit;

namespace MyoDAQ.Tests
{
    public class FiltersTests
    {
        private static FilterParam P(FilterParams.Types t, double v) => new FilterParam(t, v);

        /// <summary>
        /// The amplitude of a sine at the given frequency after the filter has settled.
        /// </summary>
        private static double Amplitude(IFilter filter, double frequency, double sampleRate)
        {
            // Runs 4000 samples of a unit sine through the filter. The first 2000 are dropped so
            // the filter's start-up response has died out, and the largest magnitude of the rest
            // is taken as the amplitude. At 2 Hz and 1000 samples a second a period is 500
            // samples, so four whole periods remain.
            var output = Enumerable.Range(0, 4000).Select(i => filter.Process(Math.Sin(2 * Math.PI * frequency * i / sampleRate))).ToArray();
            return output.Skip(2000).Max(Math.Abs);
        }

        [Fact]
        public void TheLowPassPassesALowFrequencyAndAttenuatesAHighOne()
        {
            var p = new[] { P(FilterParams.Types.Frequency, 50), P(FilterParams.Types.SampleRate, 1000), P(FilterParams.Types.Q, 0.707) };
            var lowPass = Factory.Create(FilterTypes.LowPassBiQuad, p, null);

            Assert.Equal((FilterTypes.LowPassBiQuad, p), (lowPass.FilterType, lowPass.Params));
            Assert.InRange(Amplitude(lowPass, 2, 1000), 0.99, 1.01);
            // At the cut-off with Q 0.707, a second-order low-pass gives about 0.707, the −3 dB
            // point.
            Assert.InRange(Amplitude(lowPass, 50, 1000), 0.68, 0.73);
            // 400 Hz is three octaves above the cut-off.
            Assert.InRange(Amplitude(lowPass, 400, 1000), 0, 0.03);

            // A new cut-off applies to the running filter only; the stored params stay.
            lowPass.UpdateParam(FilterParams.Types.Frequency, 5);
            // With the cut-off at 5 Hz, 50 Hz lies more than three octaves above it.
            Assert.InRange(Amplitude(lowPass, 50, 1000), 0, 0.02);
            Assert.Equal(50, p[0].Value);
        }

        [Fact]
        public void TheRangeFiltersHoldSamplesWithinTheirLimits()
        {
            var p = new[] { P(FilterParams.Types.LowRange, -200), P(FilterParams.Types.HighRange, 200) };
            var low = Factory.Create(FilterTypes.LowRange, p, null);
            var high = Factory.Create(FilterTypes.HighRange, p, null);
            var both = Factory.Create(FilterTypes.LowHighRange, p, null);

            // Each range filter clamps only its own side: the low one raises −300 to −200 and
            // passes 500, and the high one does the reverse.
            Assert.Equal((-200.0, 500.0, 10.0), (low.Process(-300), low.Process(500), low.Process(10)));
            Assert.Equal((-300.0, 200.0, 10.0), (high.Process(-300), high.Process(500), high.Process(10)));
            Assert.Equal((-200.0, 200.0, 10.0), (both.Process(-300), both.Process(500), both.Process(10)));

            both.UpdateParam(FilterParams.Types.HighRange, 400);
            Assert.Equal(400, both.Process(500));
            // The low-range filter ignores a HighRange update and still passes 500.
            low.UpdateParam(FilterParams.Types.HighRange, 0);
            Assert.Equal(500, low.Process(500));
        }

        [Fact]
        public void FiltersInUseRunTheFiltersInOrderAndSkipEmptySlots()
        {
            // None gives no filter at all; PassThrough returns each sample unchanged.
            Assert.Null(Factory.Create(FilterTypes.None, null, null));
            Assert.Equal(-3.25, Factory.Create(FilterTypes.PassThrough, null, null).Process(-3.25));

            var inUse = new FiltersInUse
            {
                Filters = new[]
                {
                    null,
                    Factory.Create(FilterTypes.HighRange, new[] { P(FilterParams.Types.HighRange, 100) }, null),
                    Factory.Create(FilterTypes.LowRange, new[] { P(FilterParams.Types.LowRange, 150) }, null),
                },
            };
            // The null slot is skipped, then the filters run in order: 120 is lowered to 100 by
            // the high limit, then raised to 150 by the low limit. 1000 ends at 150 the same way.
            Assert.Equal(150, inUse.Process(120));
            Assert.Equal(150, inUse.Process(1000));

            string changed = null;
            inUse.PropertyChanged += (s, e) => changed = e.PropertyName;
            // Notify raises PropertyChanged for Filters.
            inUse.Notify();
            Assert.Equal("Filters", changed);
        }

        [Fact]
        public void FilterParamsAreSavedAndLoadedWithTheTraceSettings()
        {
            // One inner array per trace, as stored with the trace settings.
            var json = JsonConvert.SerializeObject(new[] { new[] { P(FilterParams.Types.Frequency, 200), P(FilterParams.Types.Q, 0.707) } });
            var back = JsonConvert.DeserializeObject<FilterParam[][]>(json);

            // The parameter name comes back with the type.
            Assert.Equal((FilterParams.Types.Frequency, 200.0, "Frequency"), (back[0][0].ParameterType, back[0][0].Value, back[0][0].ParameterName));
            Assert.Equal((FilterParams.Types.Q, 0.707), (back[0][1].ParameterType, back[0][1].Value));
        }
    }
}
