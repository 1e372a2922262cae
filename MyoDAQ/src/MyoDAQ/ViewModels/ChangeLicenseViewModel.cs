/*
 * Backs a license entry dialog. Each change to License re-runs validation through the Shared
 * singleton, stores the result in _valid and re-queries the enabled state of all three commands.
 * Update and Cancel close nothing themselves. They raise property-changed notifications named
 * Updated and Canceled, which a listener on PropertyChanged can act on. While Busy is true, every
 * command is disabled.
 */
using OBRAZO;
using OBRAZO.Config;
using Newtonsoft.Json.Linq;
using System.ComponentModel;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace MyoDAQ.ViewModels
{
    public class ChangeLicenseViewModel : NotifyPropertyChanged
    {
        public string License
        {
            get
            {
                return _license;
            }
            set
            {
                _license = value;

                // Validation must come before InvalidateCommands, so that the CanExecute checks
                // see the new _valid value.
                ValidateLicense();
                InvalidateCommands();

                OnNotifyPropertyChanged();
            }
        }
        public bool AllowClose
        {
            get
            {
                return _allowClose;
            }
            set
            {
                // AllowClose feeds both CanCancel and CanUseInViewingMode, which is why the
                // commands are re-queried after it changes.
                _allowClose = value;
                OnNotifyPropertyChanged();
                InvalidateCommands();
            }
        }
        public bool IsReadOnly
        {
            get
            {
                return _isReadOnly;
            }
            set
            {
                _isReadOnly = value;
                OnNotifyPropertyChanged();
            }
        }

        public bool IsViewingMode
        {
            get
            {
                return _isViewingMode;
            }
            set
            {
                if (_isViewingMode != value)
                {
                    if (BeginUpdate())
                    {
                        _isViewingMode = value;
                        OnNotifyPropertyChanged();
                        InvalidateCommands();
                        EndUpdate();
                    }
                }
            }
        }
        public ICommand UpdateCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand UseInViewingModeCommand { get; set; }

        private bool _allowClose = true;
        private bool _busy;
        private string _license;
        private bool _isReadOnly;
        private bool _valid = false;
        private bool _isViewingMode = false;

        public ChangeLicenseViewModel(string license)
        {
            // The field is set directly, so no License notification is raised during construction.
            // The commands do not exist yet, so ValidateLicense runs without re-querying them.
            _license = license;
            ValidateLicense();

            UpdateCommand = new DelegateCommand(OnUpdate, CanUpdate);
            CancelCommand = new DelegateCommand(OnCancel, CanCancel);
            UseInViewingModeCommand = new DelegateCommand(OnUseInViewingMode, CanUseInViewingMode);
        }

        private void InvalidateCommands()
        {
            (UpdateCommand as DelegateCommand)?.InvalidateCanExecute();
            (CancelCommand as DelegateCommand)?.InvalidateCanExecute();
            (UseInViewingModeCommand as DelegateCommand)?.InvalidateCanExecute();
        }

        private void OnUseInViewingMode(object e)
        {
            IsViewingMode = true;
        }

        private bool CanUseInViewingMode(object e)
        {
            // When not busy, this is exactly the opposite of CanCancel. Viewing mode is offered
            // when the license is invalid, empty, or closing is not allowed. For example, an empty
            // license enables viewing mode and disables Cancel.
            return (!_busy) && ((!_valid) || ((!HasExistingLicense) || (!AllowClose)));
        }

        private void OnUpdate(object e)
        {
            // Execute can be called without CanExecute, so validity is checked again before
            // Updated is announced.
            if (_valid)
                OnNotifyPropertyChanged("Updated");
        }

        private void OnCancel(object e)
        {
            OnNotifyPropertyChanged("Canceled");
        }

        private bool CanUpdate(object e)
        {
            return (!_busy) && (_valid);
        }

        private bool CanCancel(object e)
        {
            return (!_busy) && (_valid && HasExistingLicense && AllowClose);
        }

        private void ValidateLicense()
        {
            _valid = CheckLicense(_license);
            OnNotifyPropertyChanged("Valid");
        }

        public bool HasExistingLicense
        {
            get
            {
                // Looks at the text currently entered, not at the stored config. Any non-empty
                // text counts, valid or not.
                return !string.IsNullOrEmpty(_license);
            }
        }

        public bool Valid
        {
            get
            {
                return _valid;
            }
        }

        private bool CheckLicense(string license)
        {
            return Shared.Instance().ValidateLicense(_license);
        }

        public bool Busy
        {
            get
            {
                return _busy;
            }
            set
            {
                // No notification is raised for Busy itself. Only the commands' enabled state is
                // re-queried, and only when BeginUpdate returns true.
                if (_busy != value)
                {
                    if (BeginUpdate())
                    {
                        _busy = value;
                        InvalidateCommands();
                        EndUpdate();
                    }
                }
            }
        }
    }
}
