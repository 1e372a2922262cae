/*
 * Acts as the application-wide singleton that owns the user configuration, the engine connection,
 * the session and its view, the license manager and the update handler. Instance creates it once
 * and runs Init, which prepares the data directories, loads the user config, starts the engine
 * and, last of all, a polling timer. Most public methods wrap one engine command: they build a
 * CBOR object with a "cmd" name and optional "params", send it through CommCall and read "rc" or
 * "response" from the reply. Config setters write into the loaded user config, mark it dirty and
 * raise change notifications. A mutex guards a soft-lock counter, and a UI-thread counter nests
 * wait-cursor requests.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using OBRAZO.LicenseActivation;
using PELRETO;
using PELRETO.Flatbuffers;
using Dahomey.Cbor;
using Dahomey.Cbor.ObjectModel;
using OBRAZO.Session;
using OBRAZO.Utils;

namespace OBRAZO.Config
{
    public class Shared : NotifyPropertyChanged
    {
        /// <summary>
        /// Nesting count of soft locks. It is read and changed only while the mutex is held, and it
        /// is kept at zero or above.
        /// </summary>
        private int _softLock = 0;
        private int _hasValidLicense = 0; // 0 = unknown, 1 = valid, 2 = invalid

        private SessionSharedData _sessionData = new ();
        private Session.Session _session = null;
        private SessionView _sessionView = null;
        private SerializedData<UserConfig> _userConfig = null;
        private bool _visibleBackstage = false;
        private bool _isClosing = false;

        /// <summary>
        /// Guards _softLock. A Mutex is owned by the thread that acquires it, so each Lock must be
        /// matched by an Unlock on the same thread, as every soft-lock method here does within one
        /// call.
        /// </summary>
        private Mutex _mutex;

        /// <summary>
        /// Created and started at the end of Init. It fires every 80 ms to fetch queued engine
        /// messages.
        /// </summary>
        private System.Timers.Timer _pollTimer = null;

        /// <summary>
        /// The single instance handed out by Instance. It is assigned before Init runs.
        /// </summary>
        private static Shared _shared = null;

        private LicenseManager _licenseManager;
        private DeviceComm _deviceComm;
        private Updates _updates;

        public CborObject CallAutomaticSoftwareUpdateCheck(string license = "", int[]? version = null, string updateType = "M", string product = "")
        {
            if (version == null)
            {
                version = FileVersionInfo.GetVersionInfo(Application.ResourceAssembly.Location).ProductVersion.Split('.').Select(x => int.Parse(x)).ToArray();
            }

            var call = CommCall;

            var @out = new CborObject();
            @out.Add("cmd", "AutomaticSoftwareUpdateCheck");
            @out.Add("params", new CborObject {
                {"product", product},
                {"version", CborArray.FromCollection(version)},
                {"extra", license},
                {"update_type", updateType}
            });

            return call.SendCommandCbor(@out);
        }

        public ulong? Clock(ulong clock = 0)
        {
            var call = CommCall;

            var @out = new CborObject();
            @out.Add("cmd", "Clock");
            @out.Add("params", new CborObject {
                {"clock", clock}
            });


            var returnValue = call.SendCommandCbor(@out);

            // Null when the engine gives no reply or when its "response" is not a CBOR object.
            ulong? clockReturn = (returnValue?["response"] as CborObject)?["clock"].Value<ulong>();
            return clockReturn;
        }
        
        public ulong GetNumberOfSamples()
        {
            var call = CommCall;

            var @out = new CborObject();
            @out.Add("cmd", "GetNumberOfSamples");

            var returned = call.SendCommandCbor(@out);
            // No reply and an rc of false both return 0, so a failure is reported the same way as
            // a real count of zero.
            if (returned == null)
            {
                return 0;
            }

            bool rc = returned["rc"].Value<bool>();
            if (!rc)
            {
                return 0;
            }

            ulong numberOfSamples = (returned["response"] as CborObject)["number_of_samples"].Value<ulong>();

            return numberOfSamples;
        }    

        /// <summary>
        /// Asks the engine to unpack filename into SessionDir. The reply is not inspected, and the
        /// method returns true once the command has been sent.
        /// </summary>
        public bool LoadFromFile(string filename)
        {
            var call = CommCall;

            var @out = new CborObject();
            @out.Add("cmd", "LoadFromFile");
            @out.Add("params", new CborObject {
                        {"destination_directory", SessionDir},
                        {"source_file", filename}
                    });


            var returned = call.SendCommandCbor(@out);
            return true;
        }

        /// <summary>
        /// Runs LoadFromFile on a pool thread. The WaitCursor created from waitCursor is disposed
        /// only after the load returns.
        /// </summary>
        public Task LoadFromFileAsync(string filename, bool waitCursor = true)
        {
            return Task.Run(() =>
            {
                using (new WaitCursor(waitCursor))
                {
                    LoadFromFile(filename);
                }
            });
        }

        /// <summary>
        /// Returns whether the engine reports the archive as written.
        /// </summary>
        public bool SaveToFile(string filename)
        {
            var call = CommCall;

            var @out = new CborObject();
            @out.Add("cmd", "SaveToFile");
            @out.Add("params", new CborObject {
                {"source_directory", SessionDir},
                {"destination_file", filename}
            });


            var returned = call.SendCommandCbor(@out);
            return new Status(returned).IsOk;
        }

        /// <summary>
        /// The bool from SaveToFile is discarded, so awaiting callers only learn that the task
        /// finished.
        /// </summary>
        public async Task SaveToFileAsync(string filename, bool waitCursor = true)
        {
            await Task.Run(() =>
            {
                using (new WaitCursor(waitCursor))
                {
                    SaveToFile(filename);
                }
            });
        }
        
        /// <summary>
        /// The enum is sent as its sbyte value.
        /// </summary>
        public void SetDataMode(PELRETO.Flatbuffers.DataMode dm)
        {
            var call = CommCall;

            var @out = new CborObject();
            @out.Add("cmd", "SetDataMode");
            @out.Add("params", new CborObject {
                {"datamode", (sbyte)dm}
            });

            call.SendCommandCbor(@out);
        }
     
        public void SetViewingMode(bool viewingMode)
        {
            var call = CommCall;

            var @out = new CborObject();
            @out.Add("cmd", "SetViewingMode");
            @out.Add("params", new CborObject {
                {"viewing_mode", viewingMode}
            });

            call.SendCommandCbor(@out);
        }

        public void SetForceRange(ulong deviceId, int channel, int forceRangeIndex)
        {
            var call = CommCall;

            var @out = new CborObject();
            @out.Add("cmd", "SetForceRange");
            @out.Add("params", new CborObject {
                {"deviceid", deviceId},
                {"channel", channel},
                {"force_range_index", forceRangeIndex}
            });

            call.SendCommandCbor(@out);
        }

        /// <summary>
        /// The engine reply, or null if there is none, is wrapped in a Status for the caller to
        /// inspect.
        /// </summary>
        public Status SetNumberOfSamples(ulong samples)
        {
            var call = CommCall;

            var @out = new CborObject();
            @out.Add("cmd", "SetNumberOfSamples");
            @out.Add("params", new CborObject {
                {"samples", samples}
            });

            return new Status(call.SendCommandCbor(@out));
        }

        public void SetSampleRate(uint sampleRate)
        {
            var call = CommCall;

            var @out = new CborObject();
            @out.Add("cmd", "SetSampleRate");
            @out.Add("params", new CborObject {
                {"sample_rate", sampleRate}
            });

            call.SendCommandCbor(@out);
        }

        public uint GetSampleRate()
        {
            var call = CommCall;

            var @out = new CborObject();
            @out.Add("cmd", "GetSampleRate");

            call.SendCommandCbor(@out);
            return 0;
        }
        
        /// <summary>
        /// Accepts a license only if the reply's "response" reports "valid" true, a product_id of 8
        /// and a product_version equal to the major part of this build's product version. For
        /// example, product version "3.1.0" gives v = 3, so a valid license reporting
        /// product_version 2 still returns false.
        /// </summary>
        public bool ValidateLicense(string license)
        {
            var result = false;

            // Goes through Instance() rather than this object, so the command always reaches the
            // singleton's engine.
            var call = Instance().CommCall;

            var @out = new CborObject();
            @out.Add("cmd", "ValidateLicense");
            @out.Add("params", new CborObject {
                {"wait_for_response", true},
                {"license", license}
            });

            var returned = call.SendCommandCbor(@out, true);
            if (returned != null && returned.ContainsKey("response") && returned["response"] is CborObject && (returned["response"] as CborObject)["valid"].Value<bool>())
            {
                
                // Int16.Parse throws if the major part is not numeric or is larger than 32767.
                int v = Int16.Parse(FileVersionInfo.GetVersionInfo(Application.ResourceAssembly.Location).ProductVersion.Split('.')[0]);
                
                int productId = 8;
                var lic = returned["response"] as CborObject;
                int productId2 = lic["product_id"].Value<int>();
                int productVersion2 = lic["product_version"].Value<int>();
                result = (productId2 == productId && productVersion2 == v);
            }

            return result;
        }

        public ulong CalculateChecksum(string txt)
        {
            var call = CommCall;

            var @out = new CborObject();
            @out.Add("cmd", "CalculateChecksum");
            @out.Add("params", new CborObject {
                {"string", txt}
            });

            var returned = call.SendCommandCbor(@out);
            // Throws instead of returning a default when there is no reply or rc is false.
            if (returned == null || !returned["rc"].Value<bool>())
            {
                throw new Exception("Could not calculate checksum");
            }

            ulong checksum = (returned["response"] as CborObject)["checksum"].Value<ulong>();
            return checksum;
        }

        public Status WriteAllFiles()
        {
            var call = CommCall;

            var @out = new CborObject();
            @out.Add("cmd", "WriteAllFiles");

            return new Status(call.SendCommandCbor(@out));
        }

        /// <summary>
        /// Only builds the mutex. Everything else is set up by Init, which Instance calls right
        /// after construction.
        /// </summary>
        public Shared()
        {
            _mutex = new Mutex();
        }

        /// <summary>
        /// Must run before any command is sent. Directories and the config have to exist before
        /// InitPELRETO receives their paths, and the session needs the engine before SetDataMode. The
        /// timer starts last, so polling never reaches an engine that isn't set up yet.
        /// </summary>
        private void Init()
        {
            int initialLogLevel;

            try
            {
                if (!Directory.Exists(LocalDataDir))
                {
                    Directory.CreateDirectory(LocalDataDir);
                }

                if (!Directory.Exists(SharedDataDir))
                {
                    Directory.CreateDirectory(SharedDataDir);
                }
            }
            catch (Exception e)
            {
                // Startup continues after the message box, and the exception is not rethrown.
                MessageBox.Show("Could not create local data directory: " + e.Message);
            }

            // Has to run before InitPELRETO is handed SessionDir, so the engine never opens a folder
            // that is about to be deleted.
            ClearSessionDirIfFileExists();

            _userConfig = new ()
                          {
                              DataDir = LocalDataDir,
                              FileName = "UserConfig.json",
                              SerializationIsEnabled = true
                          };
            // Load must come before SetTheme and before the log level is read, because both use
            // the loaded data.
            _userConfig.Load();
            (Application.Current as MyoDAQ.App).SetTheme(_userConfig.Data.CurrentTheme);

            initialLogLevel = _userConfig.Data.LogLevel;
            _updates = new Updates();
            _deviceComm = new DeviceComm();
            _deviceComm.Init();
            // SessionFileName is passed with its %DeviceId% and %Channel% placeholders unexpanded.
            _deviceComm.InitPELRETO(LocalDataDir, TempDir, SessionDir, SessionFileName, initialLogLevel, AppName, "", 4, new List<string>
                                                                                                                                                 {
                                                                                                                                                     "BB3754F5-D3AA-4AF4-9B87-6572EBD8610E",
                                                                                                                                                     "ef5dc1e8-1a7e-4320-a16d-0dbadf92970c",
                                                                                                                                                     "BEC4608D-3EE5-478B-85D3-2AD06A58DD9C",
                                                                                                                                                     "C9927DBA-F1ED-4F51-93B3-D6514DEE93BA",
                                                                                                                                                     "96BA1FE6-33DC-42FE-9D09-91B54F3454BE",
                                                                                                                                                     "3F5A92BE-ADE6-412A-947A-5EF68D03D64E",
                                                                                                                                                     "9B3241B8-3F6F-458D-8A99-A6126BA17A70",
                                                                                                                                                     "1473C720-8466-4D9A-B56F-7C01740CE130"
                                                                                                                                                 });

            _session = new Session.Session();
            _sessionView = new SessionView(_session);
            _sessionView.Init();

            _licenseManager = new LicenseManager();

            SetDataMode(_session.DataMode);

            // System.Timers.Timer raises Elapsed on thread-pool threads, so _pollTimer_Elapsed
            // runs off the UI thread.
            _pollTimer = new System.Timers.Timer(80);
            _pollTimer.Elapsed += _pollTimer_Elapsed;
            _pollTimer.Start();
        }

        public UserConfig Config => _userConfig.Data;

        public string AppName => "MyoDAQ";

        public string ShortAppName => "MyoDAQ";

        public string CompanyName => "Contoso Biometrics";

        public string VersionString => Assembly.GetExecutingAssembly().GetName().Version.ToString();

        public string AutomaticUpdateName => "MyoDAQ2";

        /// <summary>
        /// Looks for Demo.dmq in the folder of the executing assembly, not in the data directories.
        /// </summary>
        public string DemoFile => System.IO.Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "Demo.dmq");

        public bool DemoFileExists => File.Exists(DemoFile);

        /// <summary>
        /// Recomputed on each access from the per-user local application data folder, then
        /// CompanyName, then AppName.
        /// </summary>
        public string LocalDataDir => Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), CompanyName, AppName);

        /// <summary>
        /// Same layout as LocalDataDir, but rooted in the machine-wide common application data
        /// folder.
        /// </summary>
        public string SharedDataDir => Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), CompanyName, AppName);

        public string SessionDir => Path.Combine(LocalDataDir, "Session");

        /// <summary>
        /// Handed to the engine as a pattern; nothing in this class replaces the placeholders.
        /// </summary>
        public string SessionFileName => "SessionData_%DeviceId%_%Channel%.db";

        public string TempDir => Path.GetTempPath();

        public string AppDir => System.AppContext.BaseDirectory;

        public string DefaultArchiveExtension => "dmq";
        
        public string DefaultArchiveFileName => "MyoDAQ Experiment";

        /// <summary>
        /// Each config setter changes the loaded data, marks the config dirty through
        /// SetDirty(true, false) and raises a notification named after the changed setting.
        /// </summary>
        public void SetConfigTheme(UserConfig.Themes t)
        {
            _userConfig.Data.CurrentTheme = t;
            _userConfig.SetDirty(true, false);
            OnNotifyPropertyChanged("CurrentTheme");
        }       

        public void SetConfigWindow(TimeSpan w)
        {
            // The cast drops fractions, so a window of 90.7 s is stored as 90.
            _userConfig.Data.Window = (uint)w.TotalSeconds;
            _userConfig.SetDirty(true, false);
            OnNotifyPropertyChanged("Window");
        }

        public void SetConfigSampleRate(uint s)
        {
            _userConfig.Data.SampleRate = s;
            _userConfig.SetDirty(true, false);
            OnNotifyPropertyChanged("SampleRate");
        }

        public void SetConfigCheckServerAtStartup(bool value)
        {
            _userConfig.Data.CheckServerAtStartup = value;
            _userConfig.SetDirty(true, false);
            OnNotifyPropertyChanged("CheckServerAtStartup");
        }

        public Task<LicenseActivationStatus> SetConfigLicenseAsync(string license)
        {
            // Parses the license on a pool thread. On success the string is stored and
            // _hasValidLicense is reset to 0, so the next CheckForValidLicense validates again. On
            // failure the config is left as is. The status is returned in both cases.
            return Task.Run(() =>
 {
     (var lic, var sta) = LicenseFile.CreateLicense(license);
     
     if (lic != null)
     {
         _userConfig.Data.License = license;
         _userConfig.SetDirty(true, false);
         OnNotifyPropertyChanged("License");
         _hasValidLicense = 0;
     }

     return sta;
 });            
        }

        public bool GetConfigViewingMode()
        {
            return _userConfig.Data.IsViewingMode;
        }

        public void SetConfigViewingMode(bool isViewingMode)
        {
            // The config is only rewritten and notified when the mode changes, but the engine is
            // told the mode on every call.
            if (isViewingMode != _userConfig.Data.IsViewingMode)
            {
                _userConfig.Data.IsViewingMode = isViewingMode;
                _userConfig.SetDirty(true, false);
                OnNotifyPropertyChanged("IsViewingMode");
            }

            SetViewingMode(isViewingMode);
        }

        public bool IsLicenseValid()
        {
            return CheckForValidLicense();
        }
        
        public bool IsViewingMode => GetConfigViewingMode();

        /// <summary>
        /// Only a valid result is cached. States 0 and 2 both fail the != 1 test, so an invalid
        /// license is looked up again on each call until one validates. A license that is found has
        /// its code copied into the config data.
        /// </summary>
        private bool CheckForValidLicense()
        {
            if (_hasValidLicense != 1)
            {
                var l = LicenseFile.ValidateAndGetLicense();
                if (l != null)
                {
                    _hasValidLicense = 1;    
                    _userConfig.Data.License = l.LicenseCode;
                }
                else
                {
                    _hasValidLicense = 2;
                }
            }

            return _hasValidLicense == 1;
        }

        public SessionSharedData SessionData
        {
            get
            {
                return _sessionData;
            }

            set
            {
                _sessionData = value;
                OnNotifyPropertyChanged("SessionData");
            }
        }

        /// <summary>
        /// The same DeviceComm object serves as the command channel here and as the startup
        /// interface returned by CommStartup.
        /// </summary>
        public IDeviceCommCall CommCall => _deviceComm;

        public Updates Updates => _updates;

        private Session.Session ActiveSession => _session;

        public SessionView ActiveSessionView
        {
            get
            {
                return _sessionView;
            }

            set
            {
                _sessionView = value;
                OnNotifyPropertyChanged("ActiveSessionView");
            }
        }

        public ProductInformation ProductInformation
        {
            get
            {
                ProductInformation p = new ProductInformation();
                p.Name = AppName;
                p.Uuid = "b7632a2f-4829-40ad-a99d-03780f1780de";
                Version? v = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                p.Version = $"{v.Major}.{v.Minor}.{v.Build}";
                return p;
            }
        }

        public IDeviceCommStartup CommStartup()
        {
            return _deviceComm;
        }

        public static Shared Instance()
        {
            // _shared is assigned before Init, so a call to Instance made while Init is running
            // returns this partly set-up object instead of creating a second one.
            if (_shared == null)
            {
                _shared = new Shared();
                _shared.Init();
            }

            return _shared;
        }

        public void Lock()
        {
            _mutex.WaitOne();
        }

        public void Unlock()
        {
            _mutex.ReleaseMutex();
        }

        /// <summary>
        /// Removes the marker file before the folder, so a marker takes effect for one startup
        /// only. Without the marker the session folder is kept. The folder is deleted recursively.
        /// </summary>
        private void ClearSessionDirIfFileExists()
        {
            var clearSessionDirFile = Path.Combine(LocalDataDir, "CLEAR_SESSIONDIR_ON_NEXT_RUN");
            if (File.Exists(clearSessionDirFile))
            {
                File.Delete(clearSessionDirFile);

                if (Directory.Exists(SessionDir))
                {
                    Directory.Delete(SessionDir, true);
                }
            }
        }

        private void _pollTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // The poll work runs only when BeginUpdate returns true, and EndUpdate is called only
            // in that case.
            if (BeginUpdate(nameof(_pollTimer_Elapsed)))
            {
                // Exceptions from sending are swallowed, so EndUpdate below is still reached.
                try
                {
                    var c = new CborObject();
                    c.Add("cmd", "GetMessages");
                    Instance().CommCall.SendCommand(c, d =>
                    {
                        // Replies with neither a size nor a payload size are dropped. All others
                        // go to Updates.HandleMessage.
                        if (d.Size > 0 || d.PayloadSize > 0)
                        {
                            Instance().Updates.HandleMessage(d);
                        }
                    });
                }
                catch (Exception)
                {
                }

                EndUpdate(nameof(_pollTimer_Elapsed));
            }
        }


        public bool IsClosing
        {
            get => _isClosing;

            set
            {
                // Setting the current value does nothing. A change is applied and announced only
                // when BeginUpdate returns true; otherwise it is dropped.
                if (_isClosing != value)
                {
                    if (BeginUpdate(nameof(IsClosing)))
                    {
                        _isClosing = value;
                        OnNotifyPropertyChanged("IsClosing");
                        EndUpdate(nameof(IsClosing));
                    }
                }
            }
        }

        public bool IsBackstageVisible
        {
            get => _visibleBackstage;

            set
            {
                // Same rule as IsClosing: no-op on an equal value, and the change is dropped if
                // BeginUpdate returns false.
                if (_visibleBackstage != value)
                {
                    if (BeginUpdate(nameof(IsBackstageVisible)))
                    {
                        _visibleBackstage = value;
                        OnNotifyPropertyChanged("IsBackstageVisible");
                        EndUpdate(nameof(IsBackstageVisible));
                    }
                }
            }
        }

        /// <summary>
        /// Nesting depth of wait-cursor requests. It is only touched inside Dispatcher.Invoke, so
        /// every change runs on the UI thread, even when the request comes from a pool thread.
        /// </summary>
        private uint _waitCursorCounter = 0;
        public void ShowWaitCursor()
        {

            Application.Current.Dispatcher.Invoke(() =>
            {
                // Only the first request sets the cursor. For example, two Show calls raise the
                // count to 2, the first Hide leaves the Wait cursor in place and the second clears
                // it.
                if (_waitCursorCounter++ == 0)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                }
            });
        }

        public void HideWaitCursor()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // A Hide without a matching Show is ignored, which keeps the unsigned counter from
                // wrapping below zero.
                if (_waitCursorCounter > 0)
                {
                    _waitCursorCounter--;
                    if (_waitCursorCounter == 0)
                    {
                        Mouse.OverrideCursor = null;
                    }
                }
            });            
        }

        /// <summary>
        /// Soft locks nest: each Enter adds one and each Leave removes one, and the counter is
        /// changed only under the mutex.
        /// </summary>
        public void EnterSoftLock()
        {
            Lock();
            _softLock++;
            Unlock();
        }

        public void LeaveSoftLock()
        {
            Lock();
            // Extra Leave calls are clamped, so the count stays at 0 rather than going negative.
            _softLock = Math.Max(0, _softLock - 1);
            Unlock();
        }

        public bool IsSoftLocked()
        {
            Lock();
            bool b = (_softLock > 0);
            Unlock();
            return b;
        }

        /// <summary>
        /// Takes a soft lock only when none is held, so of two concurrent callers at most one
        /// succeeds. A lock already taken through EnterSoftLock also makes it return false.
        /// </summary>
        public bool TryEnterSoftLock()
        {
            bool r = false;
            Lock();
            if (_softLock == 0)
            {
                _softLock++;
                r = true;
            }

            Unlock();
            return r;
        }

    }
}
