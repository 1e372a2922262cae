/*
 * Checks the selection statistics: min, max, mean, standard deviation and slope. Each calculation
 * is fed by Start with the sample count, then by two Update calls, and Finish or FinishAsString
 * gives its result. The tests cover one known data set, the Ids, the NaN given for too few
 * samples, and that Start clears an earlier run.
 */
using System;
using OBRAZO.DataSheetColumns;
using Xunit;

namespace MyoDAQ.Tests
{
    public class CalculationsTests
    {
        /// <summary>
        /// With eight values, the first Update gets four samples from time 10 and the second gets
        /// the other four from 10 + 4 × 0.5 = 12, at 0.5 between samples. An odd count puts the
        /// extra sample in the second part.
        /// </summary>
        private static ICalculations Run(ICalculations c, params double[] values)
        {
            c.Start(values.Length);
            // In two parts, the second one starting where the first ended, as a selection is read.
            c.Update(10, 0.5, values.AsSpan(0, values.Length / 2));
            c.Update(10 + values.Length / 2 * 0.5, 0.5, values.AsSpan(values.Length / 2));
            return c;
        }

        [Fact]
        public void TheStatisticsOfASelection()
        {
            double[] v = { 2, 4, 4, 4, 5, 5, 7, 9 };

            Assert.Equal((AvailableDataSheetCalculations.Min, 2.0), (new MinCalculation().Id(), Run(new MinCalculation(), v).Finish()));
            Assert.Equal((AvailableDataSheetCalculations.Max, 9.0), (new MaxCalculation().Id(), Run(new MaxCalculation(), v).Finish()));
            Assert.Equal(5.0, Run(new MeanCalculation(), v).Finish(), 12);
            // Sample standard deviation: the squared deviations from the mean 5 add up to
            // 9+1+1+1+0+0+4+16 = 32, which is divided by n − 1 = 7.
            Assert.Equal(Math.Sqrt(32.0 / 7), Run(new StandardDeviationCalculation(), v).Finish(), 12);
            // Least squares over time: 34 / 42 per sample, at two samples a second.
            Assert.Equal(2 * 34.0 / 42, Run(new SlopeCalculation(), v).Finish(), 12);

            // The strings are rounded: √(32/7) ≈ 2.138 to two decimals, and 2 × 34/42 ≈ 1.61905 to
            // four.
            Assert.Equal(("2.14", "1.6190"), (Run(new StandardDeviationCalculation(), v).FinishAsString(), Run(new SlopeCalculation(), v).FinishAsString()));
        }

        [Fact]
        public void TooFewSamplesGiveNoNumber()
        {
            // With no values, both Update calls get empty spans.
            Assert.True(double.IsNaN(Run(new MeanCalculation()).Finish()));
            Assert.True(double.IsNaN(Run(new MinCalculation()).Finish()));
            // One sample is enough for a mean, but not for a spread or a slope.
            Assert.True(double.IsNaN(Run(new StandardDeviationCalculation(), 3).Finish()));
            Assert.True(double.IsNaN(Run(new SlopeCalculation(), 3).Finish()));

            // Start begins again.
            var max = Run(new MaxCalculation(), 100, 200);
            // If the first run were kept, the maximum would still be 200.
            Assert.Equal(-1, Run(max, -1, -2).Finish());
        }
    }
}
