/*
 * Round-trips messages through the FlatBuffers object API and checks that every field reads back
 * unchanged. The first test builds a main message with four entries in a fixed order: a connect
 * notice, a device description with four force channels, a batch of force samples and a marker. It
 * serializes the message to bytes, deserializes it and asserts on each entry by its position. The
 * second test packs a log message by hand with a builder, then reads it back from the builder's
 * finished byte array. The two tests share no state.
 */
using System.Collections.Generic;
using Google.FlatBuffers;
using PELRETO.Flatbuffers;
using Xunit;

namespace MyoDAQ.Tests
{
    public class FlatbuffersTests
    {
        [Fact]
        public void MainMessageAsTheEngineSendsItReadsBack()
        {
            // Channels and force samples are filled in the same loop, so list index c - 1 in both
            // belongs to channel number c.
            var channels = new List<DeviceChannelT>();
            var forces = new List<ForceValueChannelT>();
            // The counter is a ushort because channel numbers are ushort, as the cast in the
            // channel assertion shows; c runs 1 to 4, which gives four channels.
            for (ushort c = 1; c <= 4; c++)
            {
                channels.Add(new DeviceChannelT
                {
                    Name = $"Channel {c}", Number = c, ChannelType = ChannelTypes.CV_FORCE, Unit = ForceUnit.Mn, UnitUi = ForceUnit.Gram,
                    Range = 1, CanChangeForceRange = true,
                    AvailableRanges = new List<DeviceChannelRangeT> { new() { Min = -200, Max = 200 }, new() { Min = -400, Max = 400 } },
                    AvailableRangesUi = new List<DeviceChannelRangeT> { new() { Min = 0, Max = 20.4 } },
                });
                // Each channel's samples are c, c + 0.5 and -c; for channel 4 that is 4, 4.5 and
                // -4, which is what the read-back check of the fourth channel expects.
                forces.Add(new ForceValueChannelT { ForceMn = new List<double> { c, c + 0.5, -c } });
            }
            // The assertions below index Data by position, so these four entries must stay in this
            // order; only the first has no union payload.
            var main = new MainT
            {
                NumberOfSamples = 1234,
                Data = new List<DataT>
                {
                    new() { Type = DataType.Connected, Deviceid = 7 },
                    new() { Type = DataType.Data, Deviceid = 7, Data_ = new TelegramDataUnion { Type = TelegramData.device_info,
                        Value = new DeviceInfoT { DeviceId = 7, DeviceName = "Sim", DeviceType = DeviceTypes.DEVICE_WIRE_630MA, Channels = channels } } },
                    new() { Type = DataType.Data, Deviceid = 7, Time = 99, Data_ = new TelegramDataUnion { Type = TelegramData.force_values_channels,
                        Value = new ForceValueChannelsT { Channels = forces } } },
                    new() { Type = DataType.Data, Deviceid = 7, Data_ = new TelegramDataUnion { Type = TelegramData.marker,
                        Value = new MarkerT { Receiver = 7, Channels = new List<uint> { 1, 3 }, NumberOfSamples = 40, Marker_ = "Drug A", CanMoveMarker = false } } },
                },
            };

            var bytes = main.SerializeToBinary();
            // Everything below reads from this copy only, so each assertion shows that a field
            // survived the byte form.
            var back = MainT.DeserializeFromBinary(bytes);

            Assert.Equal(1234UL, back.NumberOfSamples);
            Assert.Equal(4, back.Data.Count);
            Assert.Equal(DataType.Connected, back.Data[0].Type);
            Assert.Equal(7UL, back.Data[0].Deviceid);
            // The entry built with no union still reads back with a union object, and its type is
            // NONE.
            Assert.Equal(TelegramData.NONE, back.Data[0].Data_.Type);

            var info = back.Data[1].Data_.Asdevice_info();
            Assert.Equal("Sim", info.DeviceName);
            Assert.Equal(DeviceTypes.DEVICE_WIRE_630MA, info.DeviceType);
            Assert.Equal(4, info.Channels.Count);
            // Index 2 is the third channel, so its name and number read "Channel 3" and 3.
            var ch = info.Channels[2];
            Assert.Equal(("Channel 3", (ushort)3, ChannelTypes.CV_FORCE, ForceUnit.Mn, ForceUnit.Gram, (ushort)1, true),
                (ch.Name, ch.Number, ch.ChannelType, ch.Unit, ch.UnitUi, ch.Range, ch.CanChangeForceRange));
            // Both ranges must come back in the order they were added, each with its own min and
            // max.
            Assert.Equal(new[] { -200.0, 200, -400, 400 }, new[] { ch.AvailableRanges[0].Min, ch.AvailableRanges[0].Max, ch.AvailableRanges[1].Min, ch.AvailableRanges[1].Max });
            Assert.Equal(20.4, Assert.Single(ch.AvailableRangesUi).Max);

            Assert.Equal(99UL, back.Data[2].Time);
            var values = back.Data[2].Data_.Asforce_values_channels();
            Assert.Equal(4, values.Channels.Count);
            Assert.Equal(new[] { 4.0, 4.5, -4.0 }, values.Channels[3].ForceMn);
            // Asking a union for a type it does not hold returns null rather than a wrongly typed
            // object.
            Assert.Null(back.Data[2].Data_.Asdevice_info());

            var marker = back.Data[3].Data_.Asmarker();
            Assert.Equal((7UL, 40UL, "Drug A", false), (marker.Receiver, marker.NumberOfSamples, marker.Marker_, marker.CanMoveMarker));
            // The marker's channel list reads back as the same uint values in the same order.
            Assert.Equal(new uint[] { 1, 3 }, marker.Channels);
        }

        [Fact]
        public void LogMessagePackedAsTheAppPacksItReadsBack()
        {
            // Stacktrace is left null to check that an absent string reads back as null and not as
            // an empty string.
            var log = new LogMessageT { Level = LogLevels.ERR, Date = "14.12.2026 10:00:00", Source = "Dispatcher", Message = "Boom", Stacktrace = null };
            // 2048 is only the builder's starting capacity; the builder grows its buffer when more
            // space is needed.
            var fbb = new FlatBufferBuilder(2048);
            // Pack returns the table's offset, and Finish must run on it before the bytes can be
            // read as a root table.
            fbb.Finish(LogMessage.Pack(fbb, log).Value);

            // SizedByteArray returns only the finished part of the buffer, which is what
            // DeserializeFromBinary needs.
            var back = LogMessageT.DeserializeFromBinary(fbb.SizedByteArray());

            Assert.Equal((LogLevels.ERR, "14.12.2026 10:00:00", "Dispatcher", "Boom"), (back.Level, back.Date, back.Source, back.Message));
            Assert.Null(back.Stacktrace);
        }
    }
}
