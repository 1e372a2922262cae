/*
 * Tests the session value pipeline from stored samples to screen points. SessionValuesFromFile
 * maps a file of raw doubles and hands ranges of samples to a callback. SessionDataValue runs a
 * raw value through unit conversion, a filter and a tension calculation, in that order.
 * TraceDataValues is used as CreateNewBuffer, then Add, then Finalize, and Finalize returns
 * BufferSize screen points. The Latest object collects incoming telegrams in temporary buffers and
 * makes them visible only on DoneUpdating.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using OBRAZO.CommUpdate.Latest;
using OBRAZO.Filters;
using OBRAZO.Session;
using OBRAZO.Utils;
using PELRETO.Flatbuffers;
using Xunit;

namespace MyoDAQ.Tests
{
    public class ValuesTests
    {
        [Fact]
        public unsafe void ASessionFileIsReadAsDoublesFromStartToEnd()
        {
            // The file holds bare doubles with no header; the numbered name follows the pattern of
            // a session data file.
            var file = Path.Combine(Directory.CreateTempSubdirectory("MyoDAQ.Tests.").FullName, "SessionData_7_0001.db");
            double[] samples = Enumerable.Range(0, 100).Select(i => i * 0.5).ToArray();
            // AsBytes writes the doubles in the machine's own byte order, which is the form the
            // reader maps.
            File.WriteAllBytes(file, MemoryMarshal.AsBytes(samples.AsSpan()).ToArray());

            double[] read = null;
            using (var s = new SessionValuesFromFile())
            {
                s.Open(file, true, false);
                // Length counts bytes and SampleCount counts doubles: 100 samples times 8 bytes is
                // 800.
                Assert.Equal((800UL, 100UL), (s.Length, s.SampleCount));
                // The callback gets a pointer and a count; a request for 10 to 20 yields samples
                // 10 through 19, so the end is exclusive.
                s.Read(10, 20, (index, sample, count) => read = new ReadOnlySpan<double>(sample, (int)count).ToArray());
                Assert.Equal(samples.Skip(10).Take(10), read);

                // The end is held to the samples present.
                s.Read(95, 500, (index, sample, count) => read = new ReadOnlySpan<double>(sample, (int)count).ToArray());
                // A request for 95 to 500 is cut to the five samples 95 through 99.
                Assert.Equal(samples.Skip(95), read);
            }

            // Opened only for writing, nothing is mapped and nothing is read.
            read = null;
            using (var s = new SessionValuesFromFile())
            {
                // The second argument turns reading off and the third turns writing on.
                s.Open(file, false, true);
                s.Read(0, 10, (index, sample, count) => read = new double[0]);
                Assert.False(s.IsValid);
            }
            Assert.Null(read);
        }

        [Fact]
        public void ARawValueIsConvertedThenFilteredThenCalculated()
        {
            // A HighRange filter with a limit of 15 caps the value after it has been converted to
            // grams.
            var range = new FiltersInUse { Filters = new[] { Factory.Create(FilterTypes.HighRange, new[] { new FilterParam(FilterParams.Types.HighRange, 15) }, null) } };
            var value = SessionDataValue.Create(new ConvertUnit(UnitConversionTypes.Mn, UnitConversionTypes.Gram), new TraceValueCalculationTension { Length = 2 }, range);

            // 98.0665 mN is 10 g, and a tension Length of 2 halves it to 5.
            Assert.Equal(5, value.Convert(98.0665), 9);
            // 196.133 mN is 20 g, held to the filter's 15 g before it is divided by the length.
            Assert.Equal(7.5, value.Convert(196.133), 9);
            // A value that is not finite keeps the last good one.
            Assert.Equal(7.5, value.Convert(double.NaN), 9);
        }

        [Fact]
        public void TraceValuesKeepPeaksAndReplaceInvalidSamples()
        {
            var values = new TraceDataValues { Filter = new FiltersInUse() };
            // 30 s at 1000 Hz is twice the screen's points, so two samples make one point.
            values.CreateNewBuffer(30, 1000);
            // Samples alternate between 1 and -5; index 1001 becomes NaN and index 2001 becomes
            // 50000, which lies outside the valid bound.
            var samples = Enumerable.Range(0, 30_000).Select(i => i % 2 == 0 ? 1.0 : -5.0).ToArray();
            samples[1001] = double.NaN;
            samples[2001] = 50_000;
            values.Add(samples, new TraceValueCalculationNone(), 0);

            // Each screen point comes from two samples, and the one with the larger magnitude
            // wins, so a pair of 1 and -5 gives -5.
            var screen = values.Finalize(new TraceValueCalculationNone());

            Assert.Equal(TraceDataValues.BufferSize, screen.Length);
            // In the two pairs whose -5 was replaced by a NaN or an out-of-range value, the sample
            // that takes its place is 1, so exactly two points read 1.
            Assert.Equal(TraceDataValues.BufferSize - 2, screen.Count(v => v == -5));
            Assert.All(screen, v => Assert.True(v == -5 || v == 1));

            // After a clear with no new samples, the screen is a flat zero line.
            values.ClearBuffer();
            Assert.All(values.Finalize(new TraceValueCalculationNone()), v => Assert.Equal(0, v));
        }

        [Fact]
        public void LatestPublishesItsBuffersOnDoneUpdating()
        {
            var latest = new Latest630840();
            var changed = new List<string>();
            latest.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // Values go into the temporary buffers only; the published properties stay unchanged
            // until DoneUpdating.
            latest.GetTempForceValues().Add(new ForceValueChannelsT { Channels = new List<ForceValueChannelT> { new() { ForceMn = new List<double> { 1, 2 } } } });
            // Two channel updates in one batch: channel 3 gets 7 and then 8 appended, and the
            // entry with id 0 is dropped.
            latest.SetTempChannelValues(new ChannelValuesUpdateT { Value = new List<ChannelValuesT>
            {
                new() { ChannelId = 3, Values = new List<ChannelValueT> { new() { V1 = 7 } } },
                new() { ChannelId = 0, Values = new List<ChannelValueT> { new() { V1 = 9 } } },
            } });
            latest.SetTempChannelValues(new ChannelValuesUpdateT { Value = new List<ChannelValuesT> { new() { ChannelId = 3, Values = new List<ChannelValueT> { new() { V1 = 8 } } } } });
            Assert.Null(latest.ForceValueChannels);

            latest.DoneUpdating();

            // Only the buffers that got data raise a notification, force values first and channel
            // values second.
            Assert.Equal(new[] { "ForceValueChannels", "ChannelValues" }, changed);
            Assert.Equal(new[] { 1.0, 2 }, latest.ForceValueChannels.Single().Channels[0].ForceMn);
            // Channel ids count from 1: channel 3 is the third entry, and id 0 is dropped.
            Assert.Equal(3, latest.ChannelValues.Value.Count);
            Assert.Equal(new[] { 7.0, 8 }, latest.ChannelValues.Value[2].Values.Select(x => x.V1));
            // Channels 1 and 2 received nothing, so their entries hold null Values.
            Assert.Null(latest.ChannelValues.Value[0].Values);

            // The next batch starts empty; what got nothing keeps its last value and stays quiet.
            changed.Clear();
            latest.GetTempTemp().Add(new TempTelegramT());
            latest.DoneUpdating();
            // Only Temp got data in this batch, so only Temp raises a notification.
            Assert.Equal(new[] { "Temp" }, changed);
            // Force values were not touched, so they keep the single batch published before.
            Assert.Single(latest.ForceValueChannels);
        }

        [Fact]
        public void LiveTraceValuesScrollInFromTheRightUpToTheNewest()
        {
            var values = new TraceDataValues { Filter = new FiltersInUse() };
            // 15 s at 1000 Hz is one sample per screen point.
            values.CreateNewBuffer(15, 1000);

            values.Add(new[] { 1.0, 2, 3 }, new TraceValueCalculationNone(), 0);
            var screen = values.Finalize(new TraceValueCalculationNone());
            // New samples land at the right end; the point just left of the first sample also
            // reads 1.
            Assert.Equal(new[] { 1.0, 1, 2, 3 }, screen.Skip(TraceDataValues.BufferSize - 4));

            values.Add(new[] { 4.0, 5 }, new TraceValueCalculationNone(), 0);
            screen = values.Finalize(new TraceValueCalculationNone());
            // The second batch is added after the first and the older points shift left, so all
            // five samples stay in order at the right.
            Assert.Equal(new[] { 1.0, 1, 2, 3, 4, 5 }, screen.Skip(TraceDataValues.BufferSize - 6));
        }

        [Fact]
        public void ViewedTraceValuesRepeatTheNewestPastAFullWindow()
        {
            var values = new TraceDataValues { Filter = new FiltersInUse(), StartOnRight = false };
            // A window of 3 samples; the points after it repeat its newest value.
            values.CreateNewBuffer(1, 3);

            values.Add(new[] { 1.0, 2, 3, 4 }, new TraceValueCalculationNone(), 0);
            values.Finalize(new TraceValueCalculationNone());
            values.Add(new[] { 5.0, 6, 7, 8 }, new TraceValueCalculationNone(), 0);
            // After the second batch the screen starts with 5, 6 and 7, and the next points repeat
            // 7, the newest value within the window.
            Assert.Equal(new[] { 5.0, 6, 7, 7, 7 }, values.Finalize(new TraceValueCalculationNone()).Take(5));
        }
    }
}
