/*
 * Holds the user settings that Newtonsoft.Json reads and writes, a parser for the "rc" and
 * "status" parts of command replies, and the command path to the native PELRETO interface.
 * DeviceComm serializes a CborObject to CBOR bytes, pins them together with an optional payload,
 * and hands the pointers, sizes and a response callback to PELRETOInterface.Call. SendCommandCbor
 * builds on this by decoding a CBOR reply inside that callback. InitPELRETO sends one "Init"
 * command with directories, logging, product details and the device list. Init creates the native
 * interface and Close destroys it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;

namespace OBRAZO
{
    namespace Config
    { 
        public class UserConfig
        {
            public enum Themes : byte
            {
                Light = 1,
                Dark = 2,
                System = 3
            };

            [Newtonsoft.Json.JsonProperty("License")]  // This is needed here. Otherwise it is missing the naming, when reading from disk.
            public string OldLicense { get; set; } = string.Empty;
            
            /// <summary>
            /// This property is never written to or read from JSON. The stored licence code lives
            /// in OldLicense under the key "License".
            /// </summary>
            [Newtonsoft.Json.JsonIgnore] 
            public string License { get; set; } = string.Empty;
            public bool CheckServerAtStartup { get; set; } = true;
            /// <summary>
            /// The values are stored as bytes 1 to 3. TraceColors treats every value other than
            /// Light as a dark background.
            /// </summary>
            public Themes CurrentTheme { get; set; } = Themes.Light;
            public UInt16 LogLevel { get; set; } = 3;

            /// <summary>
            /// False by default. True when the program runs in viewing mode.
            /// </summary>
            public bool IsViewingMode { get; set; } = false;

            /// <summary>
            /// Newtonsoft runs this constructor first and then sets properties from the file, so
            /// these values apply only when the JSON lacks the keys.
            /// </summary>
            public UserConfig()
            {
                Window = 60;
                SampleRate = 1000;
            }

            public UInt32 Window { get; set; }
            public UInt32 SampleRate { get; set; }
        }

        public class Status
        {
            /// <summary>
            /// These defaults (not ok, code -1, rawcode -1, empty message) stay in place when s is
            /// null or a key is absent.
            /// </summary>
            private bool _ok = false;
            private int _code = -1;
            private int _rawcode = -1;
            private string _message = string.Empty;

            public Status(Dahomey.Cbor.ObjectModel.CborObject s)
            {
                if (s != null)
                {
                    try
                    {
                        // If "rc" is missing, parsing ends in the catch below and every field
                        // keeps its default.
                        this._ok = s["rc"].Value<bool>();

                        // Check/Assign others
                        Dahomey.Cbor.ObjectModel.CborObject stat = s["status"] as Dahomey.Cbor.ObjectModel.CborObject;
                        // "status" is optional, and the as cast yields null when it is absent or
                        // is not a map.
                        if (stat != null)
                        {
                            // Each sub-key is read only if present. For example,
                            // {"rc":false,"status":{"code":5}} gives IsOk false, Code 5, RawCode
                            // -1 and an empty Message.
                            if (stat.ContainsKey("code")) this._code = stat["code"].Value<int>();
                            if (stat.ContainsKey("rawcode")) this._rawcode = stat["rawcode"].Value<int>();
                            if (stat.ContainsKey("message")) this._message = stat["message"].Value<string>();
                        }
                    }
                    catch (KeyNotFoundException)
                    {
                        // This should not happen, unless the return message was not consistent with itself.
                    }
                }
            }

            public bool IsOk { get { return _ok; } }
            public int Code { get { return _code; } }
            public int RawCode { get { return _rawcode; } }
            public string Message { get { return _message; } }
        }

        public abstract class IDeviceCommCall
        {
            public abstract void Call(PELRETO.DATA inp, PELRETO.ResponseFunction func);
            public abstract void SendCommand(Dahomey.Cbor.ObjectModel.CborObject cmd, PELRETO.ResponseFunction func = null, bool deviceid = true, byte[] payload = null, PELRETO.DATA_TYPES payloadType = PELRETO.DATA_TYPES.NONE);
            public abstract Dahomey.Cbor.ObjectModel.CborObject SendCommandCbor(Dahomey.Cbor.ObjectModel.CborObject cmd, bool deviceid = true, byte[] payload = null, PELRETO.DATA_TYPES payloadType = PELRETO.DATA_TYPES.NONE);
        }

        public abstract class IDeviceCommStartup : IDeviceCommCall
        {
            public abstract void InitPELRETO(string configDir, string tempDir, string sessionDir, string sessionDatabaseFileName, int loglevel, string name, string automaticUpdate, int maximumNumberOfDevices, List<string> devices);
            public abstract void Close();
        }

        /// <summary>
        /// Sends CBOR-encoded commands to the native PELRETO interface and passes replies to callbacks.
        /// </summary>
        public class DeviceComm : IDeviceCommStartup
        {
            delegate void xResponseFunction(Dahomey.Cbor.ObjectModel.CborObject rc);

            /// <summary>
            /// Creates the native interface, which Close later destroys.
            /// </summary>
            public void Init()
            {
                PELRETO.PELRETOInterface.CreateInterface();
            }

            public override void Close()
            {
                PELRETO.PELRETOInterface.DestroyInterface();
            }

            /// <summary>
            /// Passes a DATA block the caller built straight through, with no CBOR serialization.
            /// </summary>
            public override void Call(PELRETO.DATA inp, PELRETO.ResponseFunction func)
            {
                PELRETO.PELRETOInterface.Call(inp, func);
            }

            public override void InitPELRETO(string configDir, string tempDir, string sessionDir, string sessionDatabaseFileName, int loglevel, string name, string automaticUpdate, int maximumNumberOfDevices, List<string> devices)
            {
                System.Reflection.AssemblyInformationalVersionAttribute? informationalVersionAttribute = System.Reflection.Assembly.GetExecutingAssembly()?.GetCustomAttribute<System.Reflection.AssemblyInformationalVersionAttribute>();
                
                // Reads the executing assembly's informational version and falls back to "1.0.0"
                // when the attribute is absent.
                string assemblyVersion = informationalVersionAttribute?.InformationalVersion ?? "1.0.0"; // Default version if not found

                // The idle sample rate is fixed at 100 here rather than taken from
                // UserConfig.SampleRate, and the device names are sent as a CBOR array of strings.
                Dahomey.Cbor.ObjectModel.CborObject cmd = new Dahomey.Cbor.ObjectModel.CborObject
                {
                    { "cmd", "Init" },
                    { "params", new Dahomey.Cbor.ObjectModel.CborObject {
                        { "config_dir", configDir },
                        { "session_dir", sessionDir },
                        { "session_database_filename", sessionDatabaseFileName },
                        { "logDir", tempDir },
                        { "logLevel", loglevel },
                        { "idle_sample_rate", 100 },
                        { "maximum_number_of_connected_devices", maximumNumberOfDevices },
                        {
                            "product", new Dahomey.Cbor.ObjectModel.CborObject {
                                { "name", name },
                                { "type", (UInt16)256 },
                                { "version", assemblyVersion },
                                { "automatic_update", automaticUpdate }
                            }
                        },
                        {
                            "license", new Dahomey.Cbor.ObjectModel.CborObject {
                                { "product_type", (byte)0 },
                            }
                        },
                        { 
                            "devices", Dahomey.Cbor.ObjectModel.CborArray.FromCollection(devices)
                        }
                    }}
                };

                // No callback is passed, so any reply to Init is not read.
                SendCommand(cmd, null, false);
            }

            /// <summary>
            /// Passes a serialized command and an optional payload to the PELRETO interface.
            /// </summary>
            private unsafe void xSendCommand(byte[] buffer, PELRETO.ResponseFunction responseFunction, byte[] payload = null, PELRETO.DATA_TYPES payloadType = PELRETO.DATA_TYPES.NONE)
            {
                // Pinning stops the garbage collector from moving the arrays, and the pointers
                // stay valid only until these fixed blocks end, that is, until Call returns.
                fixed (byte* b = buffer)
                {
                    // Fixing a null array yields a null pointer, so with no payload the interface
                    // gets Payload 0 and PayloadSize 0.
                    fixed (byte* p = payload)
                    {
                        PELRETO.DATA data = new PELRETO.DATA
                        {
                            Data = (IntPtr)b,
                            Size = (UInt64)buffer.Length,
                            Type = (UInt16)PELRETO.DATA_TYPES.CBOR,
                            Payload = (IntPtr)p,
                            PayloadSize = (UInt64)(payload != null ? payload.Length : 0),
                            PayloadType = (UInt16)payloadType
                        };

                        PELRETO.PELRETOInterface.Call(data, responseFunction);
                    }
                }
            }

            public override void SendCommand(Dahomey.Cbor.ObjectModel.CborObject cmd, PELRETO.ResponseFunction func = null, bool deviceid = true, byte[] payload = null, PELRETO.DATA_TYPES payloadType = PELRETO.DATA_TYPES.NONE)
            {
                byte[] buffer = ToByteArray(cmd);
                                
                xSendCommand(buffer, func, payload, payloadType);
            }

            /// <summary>
            /// The result is read as soon as SendCommand returns, so only a callback that ran
            /// during that call fills it. It is null otherwise, and also when the reply is not CBOR
            /// or is empty.
            /// </summary>
            public override unsafe Dahomey.Cbor.ObjectModel.CborObject? SendCommandCbor(Dahomey.Cbor.ObjectModel.CborObject cmd, bool deviceid = true, byte[] payload = null, PELRETO.DATA_TYPES payloadType = PELRETO.DATA_TYPES.NONE)
            {
                Dahomey.Cbor.ObjectModel.CborObject? ret = null;

                SendCommand(cmd, (PELRETO.DATA d) =>
                {
                    // Take the data pointer in use.
                    if (d.Type == (UInt16)PELRETO.DATA_TYPES.CBOR && d.Size > 0)
                    {
                        // The span covers native memory that is only valid inside the callback,
                        // and Deserialize builds managed objects from it before the callback
                        // returns.
                        byte* b = (byte*)d.Data.ToPointer();
                        ReadOnlySpan<byte> x = new ReadOnlySpan<byte>(b, (int)d.Size);
                        ret = Dahomey.Cbor.Cbor.Deserialize<Dahomey.Cbor.ObjectModel.CborObject>(x);
                    }

                }, deviceid, payload, payloadType);

                return ret;
            }

            /// <summary>
            /// Serializes a value to CBOR.
            /// </summary>
            /// <typeparam name="T">The type of the value.</typeparam>
            /// <param name="o">The CborObject value to convert to byte[]</param>
            /// <returns>The byte[] of the serialized CborObject.</returns>
            private byte[] ToByteArray<T>(T o)
            {
                byte[] byteData = null;

                using (MemoryStream buffer = new MemoryStream())
                {
                    // Cbor.Serialize writes into the buffer writer, whose contents are then copied
                    // into a MemoryStream so that ToArray gives an array of just the written
                    // bytes.
                    ConsoleApp1.ArrayBufferWriter w = new ConsoleApp1.ArrayBufferWriter(256);
                  
                    Dahomey.Cbor.Cbor.Serialize(o, w);

                    w.CopyTo(buffer);

                    byteData = buffer.ToArray();
                }

                return byteData;
            }
        }
    }
}
