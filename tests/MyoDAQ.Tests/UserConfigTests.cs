/*
 * Tests how SerializedData loads and saves the user config. Load writes the given JSON into a new
 * temporary folder and loads it from there. The tests then check how the license key is mapped,
 * that a change is written only after the delay, and that a failed write keeps the data dirty
 * until a later change succeeds.
 */
using System;
using System.IO;
using System.Threading;
using Newtonsoft.Json.Linq;
using OBRAZO.Config;
using OBRAZO.Utils;
using Xunit;

namespace MyoDAQ.Tests
{
    public class UserConfigTests
    {
        /// <summary>
        /// Each call makes its own temporary subdirectory, so tests never share a config file.
        /// </summary>
        private static SerializedData<UserConfig> Load(string json)
        {
            var dir = Directory.CreateTempSubdirectory("MyoDAQ.Tests.").FullName;
            File.WriteAllText(Path.Combine(dir, "UserConfig.json"), json);
            var config = new SerializedData<UserConfig> { DataDir = dir, FileName = "UserConfig.json", SerializationIsEnabled = true };
            config.Load();
            return config;
        }

        [Fact]
        public void TheLicenseKeyIsReadIntoOldLicenseAndLicenseIsNeverWritten()
        {
            var config = Load("{\"License\":\"ABC-123\",\"Window\":30}");
            // Keys missing from the JSON keep their defaults; SampleRate reads 1000, and the
            // License property stays empty because the key goes to OldLicense.
            Assert.Equal(("ABC-123", "", 30U, 1000U), (config.Data.OldLicense, config.Data.License, config.Data.Window, config.Data.SampleRate));

            config.Data.License = "NEW-456";
            // SaveNow(true) writes at once instead of waiting for the delay.
            config.SaveNow(true);

            var file = JObject.Parse(File.ReadAllText(Path.Combine(config.DataDir, config.FileName)));
            // The License key in the file still holds the value read at load, so a value set on
            // License is never written.
            Assert.Equal("ABC-123", (string)file["License"]);
            Assert.DoesNotContain("NEW-456", file.ToString());
        }

        [Fact]
        public void AChangeReachesTheFileAfterTheDelay()
        {
            var config = Load("{}");
            var path = Path.Combine(config.DataDir, config.FileName);
            config.DelayMilliSecondsBeforeWrite = 300;

            config.Data.SampleRate = 500;
            config.SetDirty();
            // Before the delay has passed, the file still holds the JSON written by Load.
            Assert.Equal("{}", File.ReadAllText(path));

            // Dirty clears once the write is done; the test waits at most 5 seconds for that.
            Assert.True(SpinWait.SpinUntil(() => !config.Dirty, 5000));
            Assert.Equal(500, (int)JObject.Parse(File.ReadAllText(path))["SampleRate"]);
        }

        [Fact]
        public void AChangeThatFailsToBeWrittenStaysUnsaved()
        {
            var config = Load("{}");
            // The folder does not exist, so the immediate write must fail.
            config.DataDir = Path.Combine(config.DataDir, "missing");
            // A one-minute delay keeps any timed retry out of the test, so only the immediate save
            // is tried.
            config.DelayMilliSecondsBeforeWrite = 60_000;

            config.Data.SampleRate = 500;
            config.SetDirty(saveNow: true);
            Assert.True(config.Dirty);

            // The next change writes it once the folder is there.
            Directory.CreateDirectory(config.DataDir);
            config.DelayMilliSecondsBeforeWrite = 10;
            // A new SetDirty schedules the write again, now with a 10 ms delay.
            config.SetDirty();
            Assert.True(SpinWait.SpinUntil(() => !config.Dirty, 5000));
            Assert.Equal(500, (int)JObject.Parse(File.ReadAllText(Path.Combine(config.DataDir, config.FileName)))["SampleRate"]);
        }
    }
}
