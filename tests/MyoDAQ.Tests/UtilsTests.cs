/*
 * Checks the helper functions: conversions between millinewton and gram, unit display strings,
 * duration formatting in three styles, and the bounds a number must lie within to count as valid.
 */
using System;
using OBRAZO;
using OBRAZO.Utils;
using PELRETO.Flatbuffers;
using Xunit;

namespace MyoDAQ.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void ConvertUnitConvertsBetweenMilliNewtonAndGram()
        {
            // With a single unit the conversion runs from mN to that unit: 98.0665 mN is 10 g,
            // since one gram weighs 9.80665 mN; the third argument compares to 9 decimal places.
            Assert.Equal(10, new ConvertUnit(ForceUnit.Gram).Convert(98.0665), 9);
            Assert.Equal(98.0665, new ConvertUnit(UnitConversionTypes.Gram, UnitConversionTypes.Mn).Convert(10), 9);
            // From mN to mN the value is returned unchanged.
            Assert.Equal(98.0665, new ConvertUnit(ForceUnit.Mn).Convert(98.0665));
            // A pair it does not know leaves the value as it is.
            Assert.Equal(37.5, new ConvertUnit(UnitConversionTypes.DegreesCelcius, UnitConversionTypes.Gram).Convert(37.5));
            // A unit with no display string, MicroVolt here, gives an empty string.
            Assert.Equal(("mN", "g", "°C", ""), (ForceUnitStrings.Unit(ForceUnit.Mn), ForceUnitStrings.Unit(ForceUnit.Gram),
                ForceUnitStrings.Unit(ForceUnit.DegreesCelcius), ForceUnitStrings.Unit(ForceUnit.MicroVolt)));
        }

        /// <summary>
        /// Under 1 s the value shows in ms; whole seconds show as "7 s"; seconds with a remainder
        /// show three ms digits; past a minute it is m:ss.fff; past an hour h:mm:ss, with ms only
        /// when they are not zero.
        /// </summary>
        [Theory]
        [InlineData(250, "250 ms")]
        [InlineData(7000, "7 s")]
        [InlineData(1050, "1.050 s")]
        [InlineData(125_004, "2:05.004")]
        [InlineData(3_600_000, "1:00:00")]
        [InlineData(3_723_400, "1:02:03.400")]
        public void DurationsReadAsTimes(ulong milliseconds, string text)
        {
            Assert.Equal(text, Stuff.DurationToString(milliseconds));
        }

        [Fact]
        public void DurationsWithoutMillisecondsOrUnit()
        {
            // Less than a second gives an empty string, and fractions are dropped, so 59.5 s shows
            // as "59 s".
            Assert.Equal(("", "59 s", "1:05", "2:00:01"), (Stuff.DurationToStringWithoutMilliseconds(TimeSpan.FromMilliseconds(900)),
                Stuff.DurationToStringWithoutMilliseconds(TimeSpan.FromSeconds(59.5)), Stuff.DurationToStringWithoutMilliseconds(TimeSpan.FromSeconds(65)),
                Stuff.DurationToStringWithoutMilliseconds(TimeSpan.FromSeconds(7201))));
            // Without a unit, zero shows as "0" and 1500 ms as "1.500".
            Assert.Equal(("0", "1.500", "1:05", "1:00:00.250"), (Stuff.DurationToStringWithoutUnit(TimeSpan.Zero),
                Stuff.DurationToStringWithoutUnit(TimeSpan.FromMilliseconds(1500)), Stuff.DurationToStringWithoutUnit(TimeSpan.FromSeconds(65)),
                Stuff.DurationToStringWithoutUnit(TimeSpan.FromMilliseconds(3_600_250))));
        }

        [Fact]
        public void ValidNumbersLieStrictlyBetweenTheBounds()
        {
            Assert.True(Stuff.IsValidNumber(0));
            // The bound values -100000 and 10000 are themselves rejected, while 0 is accepted.
            Assert.False(Stuff.IsValidNumber(-100_000));
            Assert.False(Stuff.IsValidNumber(10_000));
            // NaN fails the bound checks, so it is never valid.
            Assert.False(Stuff.IsValidNumber(double.NaN));
        }
    }
}
