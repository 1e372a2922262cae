// A plain stand-in for the native PELRETO acquisition engine, which commands the devices and cannot
// be had here. Managed code behind the entry point the program calls: it decodes each CBOR command,
// answers through the callback with a CBOR map {"rc", "response"}, and simulates one device, a
// 4-channel force myograph whose computed signal it records to the session's .db files.
using System;
using System.Collections.Generic;
using System.Formats.Cbor;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using PELRETO.Flatbuffers;

namespace PELRETO
{
    /// <summary>
    /// The engine's entry point. Commands are handled one at a time under a lock; the callback is
    /// called after the lock is released, with the reply pinned only while it runs.
    /// </summary>
    public static class PELRETOInterface
    {
        private static readonly object _lock = new object();
        private static readonly Dictionary<int, FileStream> _files = new Dictionary<int, FileStream>();

        private static string _sessionDir;
        private static string _fileNamePattern;
        private static string _logDir;
        private static DeviceInfoT _device;
        private static bool _connectPending;
        private static bool _deviceInfoPending;
        private static long _dataMode;
        private static bool _viewingMode = true;
        private static uint _idleSampleRate = 100;
        private static uint _sampleRate = 100;
        private static ulong _numberOfSamples;
        private static ulong _clock;
        private static ulong _lastPoll;
        private static double _carry;
        private static double _time;

        public static void CreateInterface()
        {
            // Nothing to start: the state is set up by the Init command.
        }

        public static void DestroyInterface()
        {
            lock (_lock)
            {
                CloseFiles();
            }
        }

        /// <summary>
        /// Milliseconds of a steady clock.
        /// </summary>
        public static ulong Now() => (ulong)Environment.TickCount64;

        public static unsafe void Call(DATA data, ResponseFunction func)
        {
            var cmd = (Dictionary<string, object>)Read(new CborReader(new ReadOnlySpan<byte>((byte*)data.Data, (int)data.Size).ToArray(), CborConformanceMode.Lax));
            byte[] payload = new ReadOnlySpan<byte>((byte*)data.Payload, (int)data.PayloadSize).ToArray();
            string name = (string)cmd["cmd"];
            var p = cmd.TryGetValue("params", out object o) ? (Dictionary<string, object>)o : new Dictionary<string, object>();
            var reply = new Dictionary<string, object> { ["rc"] = true };
            var response = new Dictionary<string, object>();
            byte[] main = null;

            lock (_lock)
            {
                try
                {
                    main = Handle(name, p, payload, reply, response);
                }
                catch (Exception e)
                {
                    reply["rc"] = false;
                    reply["status"] = new Dictionary<string, object> { ["message"] = e.Message };
                }
            }

            if (func == null)
            {
                return;
            }

            if (name == "GetMessages")
            {
                fixed (byte* m = main)
                {
                    func(new DATA { Payload = (IntPtr)m, PayloadSize = (ulong)(main?.Length ?? 0), PayloadType = (ushort)DATA_TYPES.FLATBUFFERS });
                }
            }
            else
            {
                reply["response"] = response;
                var w = new CborWriter();
                Write(w, reply);
                byte[] bytes = w.Encode();
                fixed (byte* b = bytes)
                {
                    func(new DATA { Type = 1, Data = (IntPtr)b, Size = (ulong)bytes.Length });
                }
            }
        }

        /// <summary>
        /// Carries out one command; returns the flatbuffer Main for GetMessages, null otherwise.
        /// </summary>
        private static byte[] Handle(string name, Dictionary<string, object> p, byte[] payload, Dictionary<string, object> reply, Dictionary<string, object> response)
        {
            switch (name)
            {
                case "Init":
                    CloseFiles();
                    _sessionDir = (string)p["session_dir"];
                    _fileNamePattern = (string)p["session_database_filename"];
                    _logDir = (string)p["logDir"];
                    _idleSampleRate = _sampleRate = (uint)U(p, "idle_sample_rate");
                    Directory.CreateDirectory(_sessionDir);
                    _numberOfSamples = SamplesIn(_sessionDir);
                    _device = SimulatedDevice();
                    _connectPending = true;
                    _lastPoll = Now();
                    // It has validated no licence, so it starts in viewing mode.
                    _viewingMode = true;
                    break;
                case "GetMessages":
                    return Messages();
                case "SetViewingMode":
                    _viewingMode = (bool)p["viewing_mode"];
                    break;
                case "SetDataMode":
                    // In viewing mode nothing is recorded: collecting is refused and the mode
                    // stays as it was.
                    if (_viewingMode && Convert.ToInt64(p["datamode"]) == (long)DataMode.DATAMODE_COLLECT)
                    {
                        throw new InvalidOperationException("Viewing mode: recording needs a licence.");
                    }
                    _dataMode = Convert.ToInt64(p["datamode"]);
                    if (_dataMode != (long)DataMode.DATAMODE_COLLECT)
                    {
                        CloseFiles();
                    }
                    // Going idle, the program builds its live session anew, so the device is
                    // announced again.
                    _connectPending |= _dataMode == (long)DataMode.DATAMODE_IDLE;
                    _lastPoll = Now();
                    _carry = 0;
                    break;
                case "SetSampleRate":
                    _sampleRate = (uint)U(p, "sample_rate");
                    break;
                case "GetSampleRate":
                    response["sample_rate"] = (ulong)_sampleRate;
                    break;
                case "SetNumberOfSamples":
                    _numberOfSamples = U(p, "samples");
                    break;
                case "GetNumberOfSamples":
                    response["number_of_samples"] = _numberOfSamples;
                    break;
                case "Clock":
                    _clock = Math.Max(_clock, U(p, "clock")) + 1;
                    response["clock"] = _clock;
                    break;
                case "WriteAllFiles":
                    _files.Values.ToList().ForEach(f => f.Flush());
                    break;
                case "SetForceRange":
                    _device.Channels[(int)U(p, "channel") - 1].Range = (ushort)U(p, "force_range_index");
                    _deviceInfoPending = true;
                    break;
                case "CalculateChecksum":
                    response["checksum"] = BitConverter.ToUInt64(SHA256.HashData(Encoding.UTF8.GetBytes((string)p["string"])), 0);
                    break;
                case "AddToLog":
                    LogMessageT m = LogMessageT.DeserializeFromBinary(payload);
                    File.AppendAllText(Path.Combine(_logDir, "PELRETO.log"), $"{m.Date} {m.Level} {m.Source}: {m.Message}{Environment.NewLine}{m.Stacktrace}{Environment.NewLine}");
                    break;
                case "SaveToFile":
                    SaveToFile((string)p["source_directory"], (string)p["destination_file"]);
                    break;
                case "LoadFromFile":
                    CloseFiles();
                    ZipFile.ExtractToDirectory((string)p["source_file"], (string)p["destination_directory"], true);
                    _numberOfSamples = SamplesIn((string)p["destination_directory"]);
                    break;
                case "ValidateLicense":
                    // A licence-server stand-in: it refuses every licence.
                    response["valid"] = false;
                    break;
                case "AutomaticSoftwareUpdateCheck":
                    // There is no update server here.
                    reply["rc"] = false;
                    break;
            }

            return null;
        }

        /// <summary>
        /// What a poll delivers: the device's arrival and its info when due, then the samples that
        /// elapsed since the last poll. Collecting, they are taken at the set sample rate, appended
        /// to the .db files and counted; idle or paused, they go out at the idle rate, unrecorded;
        /// while a stored session is viewed (stop, show) or none is open, none go out.
        /// </summary>
        private static byte[] Messages()
        {
            var main = new MainT { Data = new List<DataT>() };
            if (_connectPending)
            {
                main.Data.Add(Telegram(DataType.Connected, TelegramData.NONE, null));
            }

            if (_connectPending || _deviceInfoPending)
            {
                main.Data.Add(Telegram(DataType.Data, TelegramData.device_info, _device));
                main.Data.Add(Telegram(DataType.Data, TelegramData.forceranges, new ForceRangesT()));
            }

            _connectPending = _deviceInfoPending = false;

            bool collect = _dataMode == (long)DataMode.DATAMODE_COLLECT;
            uint rate = collect ? _sampleRate : _idleSampleRate;
            ulong now = Now();
            double due = (now - _lastPoll) * rate / 1000.0 + _carry;
            bool live = collect || _dataMode == (long)DataMode.DATAMODE_IDLE || _dataMode == (long)DataMode.DATAMODE_PAUSE;
            int n = live ? (int)due : 0;
            _carry = live ? due - n : 0;
            _lastPoll = now;

            if (n > 0)
            {
                var values = new ForceValueChannelsT { Channels = new List<ForceValueChannelT>() };
                foreach (DeviceChannelT c in _device.Channels)
                {
                    double[] v = new double[n];
                    for (int i = 0; i < n; i++)
                    {
                        // A slow sine per channel around an offset that grows with the channel number.
                        v[i] = 20 * c.Number + 10 * Math.Sin(Math.PI * (_time + (double)i / rate) + c.Number);
                    }

                    values.Channels.Add(new ForceValueChannelT { ForceMn = v.ToList() });
                    if (collect)
                    {
                        DbFile(c.Number).Write(MemoryMarshal.AsBytes(v.AsSpan()));
                    }
                }

                _time += (double)n / rate;
                if (collect)
                {
                    _numberOfSamples += (ulong)n;
                }

                main.Data.Add(Telegram(DataType.Data, TelegramData.force_values_channels, values));
            }

            main.NumberOfSamples = _numberOfSamples;
            return main.Data.Count > 0 ? main.SerializeToBinary() : null;
        }

        private static DataT Telegram(DataType type, TelegramData kind, object value)
        {
            return new DataT { Type = type, Time = Now(), MessageTime = Now(), Deviceid = _device.DeviceId, Data_ = new TelegramDataUnion { Type = kind, Value = value } };
        }

        /// <summary>
        /// One 630/840 chamber myograph with four force channels in mN, ranges ±200 to ±1600.
        /// </summary>
        private static DeviceInfoT SimulatedDevice()
        {
            int[] ranges = { 200, 400, 800, 1600 };
            var d = new DeviceInfoT
            {
                DeviceId = 840001,
                DeviceName = "Simulated 630/840",
                FriendlyName = "Simulated myograph",
                DeviceType = DeviceTypes.DEVICE_WIRE_630840,
                FwVersion = "0.0",
                ForceUnit = ForceUnit.Mn,
                CanSendContinuousData = true,
                MaxSamplesPrSecond = 1000,
                CurrentSamplesPrSecond = (ushort)_idleSampleRate,
                IdleSamplesPrSecond = (ushort)_idleSampleRate,
                NumberOfSamplesInTelegram = 10,
                Channels = new List<DeviceChannelT>()
            };

            for (ushort n = 1; n <= 4; n++)
            {
                d.Channels.Add(new DeviceChannelT
                {
                    Name = "Channel " + n,
                    Number = n,
                    ChannelType = ChannelTypes.CV_FORCE,
                    Unit = ForceUnit.Mn,
                    UnitUi = ForceUnit.Mn,
                    Range = 0,
                    AvailableRanges = ranges.Select(r => new DeviceChannelRangeT { Min = -r, Max = r }).ToList(),
                    AvailableRangesUi = ranges.Select(r => new DeviceChannelRangeT { Min = 0, Max = r }).ToList(),
                    CanChangeForceRange = true
                });
            }

            return d;
        }

        /// <summary>
        /// The channel's session database file, from the pattern Init was given, opened for
        /// appending 8-byte doubles; others may read it or delete it meanwhile.
        /// </summary>
        private static FileStream DbFile(int channel)
        {
            if (!_files.TryGetValue(channel, out FileStream f))
            {
                string fn = Path.Combine(_sessionDir, FileName(_device.DeviceId.ToString(), channel.ToString("D4")));
                f = _files[channel] = new FileStream(fn, FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete);
            }

            return f;
        }

        private static string FileName(string deviceId, string channel) => _fileNamePattern.Replace("%DeviceId%", deviceId).Replace("%Channel%", channel);

        /// <summary>
        /// The session's sample count as its files hold it: the shortest .db file, 0 without any.
        /// </summary>
        private static ulong SamplesIn(string dir)
        {
            return (ulong)Directory.EnumerateFiles(dir, FileName("*", "*")).Select(f => new FileInfo(f).Length / 8).DefaultIfEmpty(0).Min();
        }

        private static void CloseFiles()
        {
            _files.Values.ToList().ForEach(f => f.Dispose());
            _files.Clear();
        }

        /// <summary>
        /// Zips the files of the session folder into the archive, reading them while the program
        /// still has them open.
        /// </summary>
        private static void SaveToFile(string source, string destination)
        {
            CloseFiles();
            File.Delete(destination);
            using (ZipArchive zip = ZipFile.Open(destination, ZipArchiveMode.Create))
            {
                foreach (string f in Directory.EnumerateFiles(source))
                {
                    using (Stream from = File.Open(f, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete), to = zip.CreateEntry(Path.GetFileName(f)).Open())
                    {
                        from.CopyTo(to);
                    }
                }
            }
        }

        private static ulong U(Dictionary<string, object> p, string key) => Convert.ToUInt64(p[key]);

        /// <summary>
        /// A CBOR item as plain objects: maps with text keys, lists, integers, text and booleans.
        /// </summary>
        private static object Read(CborReader r)
        {
            switch (r.PeekState())
            {
                case CborReaderState.StartMap:
                    var map = new Dictionary<string, object>();
                    r.ReadStartMap();
                    while (r.PeekState() != CborReaderState.EndMap)
                    {
                        map[(string)Read(r)] = Read(r);
                    }

                    r.ReadEndMap();
                    return map;
                case CborReaderState.StartArray:
                    var list = new List<object>();
                    r.ReadStartArray();
                    while (r.PeekState() != CborReaderState.EndArray)
                    {
                        list.Add(Read(r));
                    }

                    r.ReadEndArray();
                    return list;
                case CborReaderState.UnsignedInteger:
                    return r.ReadUInt64();
                case CborReaderState.NegativeInteger:
                    return r.ReadInt64();
                case CborReaderState.TextString:
                    return r.ReadTextString();
                case CborReaderState.Boolean:
                    return r.ReadBoolean();
                case CborReaderState.Tag:
                    r.ReadTag();
                    return Read(r);
                default:
                    r.SkipValue();
                    return null;
            }
        }

        private static void Write(CborWriter w, object value)
        {
            switch (value)
            {
                case bool b:
                    w.WriteBoolean(b);
                    break;
                case ulong u:
                    w.WriteUInt64(u);
                    break;
                case string s:
                    w.WriteTextString(s);
                    break;
                case Dictionary<string, object> map:
                    w.WriteStartMap(map.Count);
                    foreach (var kv in map)
                    {
                        w.WriteTextString(kv.Key);
                        Write(w, kv.Value);
                    }

                    w.WriteEndMap();
                    break;
            }
        }
    }
}
