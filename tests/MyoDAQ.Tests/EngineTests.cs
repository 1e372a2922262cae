/*
 * Drives the program's engine end to end. Connect wires a Shared to a fresh DeviceComm and starts
 * the engine, Poll fetches whatever the engine has queued as one Main message, and ReadDb reads
 * samples back from a channel's .db file. The tests record for a fixed time and check the polled
 * samples against the session file and against Shared's count. They also save and reload a .dmq
 * session and read command replies as Status values. Every test begins with Connect, which empties
 * the session folder, so none depends on files an earlier test left.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Dahomey.Cbor.ObjectModel;
using OBRAZO.Config;
using OBRAZO.Session;
using PELRETO.Flatbuffers;
using Xunit;

namespace MyoDAQ.Tests
{
    /// <summary>
    /// The program's commands through DeviceComm and Shared's command methods, against the engine
    /// stand-in. The engine and Shared's folders are process-wide, so all of it is in this class,
    /// whose tests run one after another; the data folder is moved to a temporary one.
    /// </summary>
    public class EngineTests
    {
        /// <summary>
        /// A new folder name for each run, so two runs never share data.
        /// </summary>
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "MyoDAQ.Tests." + Guid.NewGuid());

        static EngineTests()
        {
            // The folder must exist, or the program's data folder is not looked up in it.
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Root);
        }

        /// <summary>
        /// Shared joined to a DeviceComm as its Init joins them, with the engine started on an
        /// empty session folder.
        /// </summary>
        private static Shared Connect(out DeviceComm comm)
        {
            comm = new DeviceComm();
            var shared = new Shared();
            // The field is private, so it is set by reflection. If its name changes, GetField
            // returns null and SetValue throws a NullReferenceException.
            typeof(Shared).GetField("_deviceComm", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(shared, comm);
            // The session folder lives under the shared data folder, so it is emptied here and
            // each test starts with no recorded files.
            if (Directory.Exists(shared.SessionDir))
            {
                Directory.Delete(shared.SessionDir, true);
            }
            comm.Init();
            // The engine is given Shared's own folders and session file name, so the files it
            // writes are the ones Shared later saves, loads and counts.
            comm.InitPELRETO(shared.LocalDataDir, shared.TempDir, shared.SessionDir, shared.SessionFileName, 3, shared.AppName, "", 4, new List<string>());
            return shared;
        }

        /// <summary>
        /// One poll, as Shared's timer sends it; the Main message it delivers, or null.
        /// </summary>
        private static MainT Poll(DeviceComm comm)
        {
            MainT main = null;
            // main is read as soon as SendCommand returns, so a reply delivered after that is not
            // seen and the result stays null.
            comm.SendCommand(new CborObject { { "cmd", "GetMessages" } }, d =>
            {
                // Only a non-empty payload of type 5 is read as a Main message.
                if (d.PayloadType == 5 && d.PayloadSize > 0)
                {
                    var bytes = new byte[d.PayloadSize];
                    // Payload is unmanaged memory, so it is copied into a byte array before the
                    // FlatBuffers object is built from it.
                    Marshal.Copy(d.Payload, bytes, 0, bytes.Length);
                    main = MainT.DeserializeFromBinary(bytes);
                }
            });
            return main;
        }

        private static unsafe double[] ReadDb(string file, ulong count)
        {
            double[] values = null;
            using (var s = new SessionValuesFromFile())
            {
                s.Open(file, true, false);
                // ToArray copies the samples out of the pointer's memory before the file is
                // disposed. If the callback runs more than once, only the last block is kept; if
                // it never runs, the result is null.
                s.Read(0, count, (index, sample, n) => values = new ReadOnlySpan<double>(sample, (int)n).ToArray());
            }
            return values;
        }

        [Fact]
        public void RecordingGoesToTheSessionFilesAndIsCounted()
        {
            var shared = Connect(out var comm);

            var first = Poll(comm);
            // The first poll after connecting starts with the Connected entry, and the device
            // information with its four channels comes in the same message.
            Assert.Equal(DataType.Connected, first.Data[0].Type);
            var info = first.Data.Select(x => x.Data_.Asdevice_info()).First(x => x != null);
            Assert.Equal(4, info.Channels.Count);

            shared.SetViewingMode(false);
            shared.SetSampleRate(1000);
            // The count is reset before recording, so the count read afterwards covers only this
            // recording.
            shared.SetNumberOfSamples(0);
            shared.SetDataMode(DataMode.Record);
            // This gives about 200 samples at 1000 a second; the test asks for at least 100 to
            // allow for timing.
            Thread.Sleep(200);
            var recorded = Poll(comm);
            shared.SetDataMode(DataMode.None);
            Assert.True(shared.WriteAllFiles().IsOk);

            // Single requires the poll to carry exactly one force-values telegram.
            var telegram = recorded.Data.Select(x => x.Data_.Asforce_values_channels()).Single(x => x != null);
            var channel2 = telegram.Channels[1].ForceMn;
            Assert.True(channel2.Count >= 100);
            Assert.Equal((ulong)channel2.Count, recorded.NumberOfSamples);
            Assert.Equal(recorded.NumberOfSamples, shared.GetNumberOfSamples());

            // File number 2 holds Channels[1], so file numbers count channels from 1, as in
            // SessionData_<device id>_0002.db.
            var file = Path.Combine(shared.SessionDir, string.Format("SessionData_{0}_{1:D4}.db", info.DeviceId, 2));
            Assert.Equal(channel2, ReadDb(file, (ulong)channel2.Count));

            // Not collecting, nothing more is recorded.
            Thread.Sleep(50);
            Poll(comm);
            Assert.Equal(recorded.NumberOfSamples, shared.GetNumberOfSamples());
        }

        [Fact]
        public void ASavedSessionOpensAgainFromItsDmqFile()
        {
            var shared = Connect(out var comm);
            var id = Poll(comm).Data[0].Deviceid;
            shared.SetViewingMode(false);
            shared.SetSampleRate(500);
            shared.SetDataMode(DataMode.Record);
            // This gives about 50 samples at 500 a second.
            Thread.Sleep(100);
            Poll(comm);
            shared.SetDataMode(DataMode.None);
            var count = shared.GetNumberOfSamples();
            var file = Path.Combine(shared.SessionDir, string.Format("SessionData_{0}_{1:D4}.db", id, 4));
            var values = ReadDb(file, count);
            // A data sheet file in the session folder must go into the .dmq and come back out of
            // it.
            File.WriteAllText(Path.Combine(shared.SessionDir, "DataSheet.json"), "{}");

            var dmq = Path.Combine(Root, "Experiment.dmq");
            // Saving into a folder that does not exist is reported as false.
            Assert.False(shared.SaveToFile(Path.Combine(Root, "missing", "Experiment.dmq")));
            Assert.True(shared.SaveToFile(dmq));
            // The session files and the count are cleared, so whatever is checked next can only
            // have come from the .dmq.
            Directory.EnumerateFiles(shared.SessionDir).ToList().ForEach(File.Delete);
            shared.SetNumberOfSamples(0);
            shared.LoadFromFile(dmq);

            Assert.Equal(values, ReadDb(file, count));
            Assert.Equal("{}", File.ReadAllText(Path.Combine(shared.SessionDir, "DataSheet.json")));
            Assert.Equal(count, shared.GetNumberOfSamples());
        }

        [Fact]
        public void RepliesReadAsStatusAndByTheGetters()
        {
            var shared = Connect(out var comm);

            var ok = shared.SetNumberOfSamples(1234);
            // A success reply reads as code −1 with an empty message.
            Assert.Equal((true, -1, ""), (ok.IsOk, ok.Code, ok.Message));
            Assert.Equal(1234UL, shared.GetNumberOfSamples());

            // A LoadFromFile command whose source file is missing must come back as a failure
            // status.
            var failed = new Status(comm.SendCommandCbor(new CborObject
            {
                { "cmd", "LoadFromFile" },
                { "params", new CborObject { { "destination_directory", shared.SessionDir }, { "source_file", Path.Combine(Root, "missing.dmq") } } },
            }));
            Assert.False(failed.IsOk);

            // A response with no rc field reads as a failure, with both codes −1 and no message.
            var withoutRc = new Status(new CborObject { { "response", new CborObject() } });
            Assert.Equal((false, -1, -1, ""), (withoutRc.IsOk, withoutRc.Code, withoutRc.RawCode, withoutRc.Message));
        }
    }
}
