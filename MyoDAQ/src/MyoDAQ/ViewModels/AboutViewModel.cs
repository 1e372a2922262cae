/*
 * Shows the application name, version, company and license for an About view, and offers three
 * commands. Each property is read on every get from the Shared singleton or its user config. One
 * command opens the license dialog modally and then re-announces License. Another starts a
 * software update check on a worker thread. The third flips the check-at-startup setting through
 * Shared.
 */
using OBRAZO;
using OBRAZO.Config;
using MyoDAQ.Views;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace MyoDAQ.ViewModels
{
    public class AboutViewModel : NotifyPropertyChanged
    {
        public string
            ProductName
        {
            get
            {
                return _shared.AppName;
            }
        }
        public string
            Version
        {
            get
            {
                return _shared.VersionString;
            }
        }
        public string
            CompanyName
        {
            get
            {
                return _shared.CompanyName;
            }
        }
        public string License
        {
            get
            {
                return _userConfig.License;
            }
        }

        public ICommand
            SoftwareUpdateCheckCommand
        {
            get; set;
        }
        public ICommand ChangeCheckServerAtStartup { get; set; }
        public ICommand ChangeLicenseCommand { get; set; }

        /// <summary>
        /// Reads come from the user config, but writes go through
        /// Shared.SetConfigCheckServerAtStartup. The getter therefore shows whatever the config
        /// holds after that call.
        /// </summary>
        public bool CheckServerAtStartup
        {
            get
            {
                return _userConfig.CheckServerAtStartup;
            }
            // Private, so only the toggle command changes it. The write and the notification are
            // skipped when the value is unchanged or when BeginUpdate returns false.
            private set
            {
                if (_userConfig.CheckServerAtStartup != value)
                {
                    if (BeginUpdate())
                    {
                        _shared.SetConfigCheckServerAtStartup(value);
                        OnNotifyPropertyChanged();
                        EndUpdate();
                    }
                }
            }
        }

        public AboutViewModel()
        {
            ChangeLicenseCommand = new DelegateCommand(o =>
            {
                ChangeLicense window = new ChangeLicense(true);
                window.ShowDialog();
                // ShowDialog blocks until the dialog closes, so this notification makes bindings
                // re-read a license the dialog may have changed.
                OnNotifyPropertyChanged("License");
            });

            SoftwareUpdateCheckCommand = new DelegateCommand(o =>
            {
                // The check runs off the UI thread, so the command returns at once. The license is
                // read when the task starts, not when the command fires.
                Task.Run(() =>
                {
                    Shared.Instance().CallAutomaticSoftwareUpdateCheck(_userConfig.License, null,
                        "M", "00000000-0000-0000-0000-000000000000");
                });
            });

            ChangeCheckServerAtStartup = new DelegateCommand(o =>
            {
                CheckServerAtStartup = !CheckServerAtStartup;
            });
        }

        /// <summary>
        /// Both helpers call Shared.Instance() on every access, so they follow whatever config and
        /// instance it returns at that time.
        /// </summary>
        private UserConfig _userConfig { get { return Shared.Instance().Config; } }
        private Shared _shared { get { return Shared.Instance(); } }
    }
}
