using System;
using System.ComponentModel;
using System.IO;
using Newtonsoft.Json;
using OBRAZO.LicenseActivation;

namespace OBRAZO
{
    namespace Config
    {
        class LicenseFile
        {
            public string License { get; set; } = string.Empty;
            public bool CheckServerAtStartup { get; set; } = true;
            public byte DefaultLogLevel = 0;

            /// <summary>
            /// Validates the licence code stored in the user config (its JSON key "License") through
            /// the engine; null when the engine does not accept it.
            /// </summary>
            public static ILicense ValidateAndGetLicense()
            {
                var code = Shared.Instance().Config.OldLicense;
                return Shared.Instance().ValidateLicense(code) ? new ProductLicense { LicenseCode = code } : null;
            }

            /// <summary>
            /// Validates the code through the engine. Only an accepted code is stored in the user
            /// config (the caller marks it dirty); a refused one gives LicenseNotFound, since the
            /// engine's bool answer does not tell a refusal from a missing reply.
            /// </summary>
            public static (ILicense, LicenseActivationStatus) CreateLicense(string license)
            {
                if (!Shared.Instance().ValidateLicense(license))
                {
                    return (null, LicenseActivationStatus.LicenseNotFound);
                }

                Shared.Instance().Config.OldLicense = license;
                return (new ProductLicense { LicenseCode = license }, LicenseActivationStatus.LicenseOk);
            }
        }

        /// <summary>
        /// This class is to deal with the licensing, as well as other settings stored locally in the UserConfig.JSON file.
        /// </summary>
        public class LicenseManager : NotifyPropertyChanged
        {
            /// <summary>
            /// Loaded lazily by Prepare on first access and cached after that.
            /// </summary>
            private LicenseFile? _license = null;

            /// <summary>
            /// The full path and the name of the license file.
            /// </summary>
            public string LicenseFileName
            {
                // The file is UserConfig.json in the local data directory of the shared instance.
                get { return Path.Combine(Shared.Instance().LocalDataDir, "UserConfig.json"); }
            }

            public string License
            {
                get
                {
                    return Prepare().License;
                }

                set
                {
                    Prepare();
                    // Every set writes the whole file, even when the value is unchanged.
                    _license!.License = value;
                    WriteLicenseFile();
                    OnNotifyPropertyChanged(nameof(License));
                }
            }

            public bool CheckServerAtStartup
            {
                get
                {
                    return Prepare().CheckServerAtStartup;
                }

                set
                {
                    Prepare();
                    if (_license!.CheckServerAtStartup != value)
                    {
                        _license.CheckServerAtStartup = value;
                        WriteLicenseFile();
                        OnNotifyPropertyChanged(nameof(CheckServerAtStartup));
                    }
                }
            }

            public bool HasValidLicense
            {
                get
                {
                    return Prepare().License != null && Prepare()!.License.Length > 0;
                }
            }

            /// <summary>
            /// A missing file gives in-memory defaults and writes nothing; any other read or parse
            /// error is passed to the caller.
            /// </summary>
            private LicenseFile? Prepare()
            {
                if (_license == null)
                {
                    try
                    {
                        ReadLicenseFile();
                    }
                    catch (FileNotFoundException)
                    {
                        _license = new LicenseFile();
                    }
                }

                return _license;
            }

            private void ReadLicenseFile()
            {
                // If the file holds the JSON literal null, _license stays null and callers using
                // the result will throw.
                _license = JsonConvert.DeserializeObject<LicenseFile>(System.IO.File.ReadAllText(LicenseFileName));
            }

            private void WriteLicenseFile()
            {
                if (_license == null)
                    throw new NullReferenceException("License is null");

                File.WriteAllText(LicenseFileName, JsonConvert.SerializeObject(_license));
            }
        }
    }
}
