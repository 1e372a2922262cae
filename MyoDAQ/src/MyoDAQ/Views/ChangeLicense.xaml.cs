/*
 * Shows a license entry window whose view model reports user actions through PropertyChanged
 * notifications named "Canceled", "IsViewingMode" and "Updated". The window reacts by closing, by
 * switching the shared config into viewing mode, or by trying to activate the entered license
 * asynchronously. Typed text is pushed into the view model's License on every change.
 */
using OBRAZO;
using OBRAZO.Config;
using MyoDAQ.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using LicenseActivation = OBRAZO.LicenseActivation;

namespace MyoDAQ.Views
{
    /// <summary>
    /// Interaction logic for ChangeLicenseWindow.xaml
    /// </summary>
    public partial class ChangeLicense : RadWindow
    {
        public ChangeLicense(bool allowClose = true)
        {
            // Starts from the license currently stored in the shared config.
            var dc = new ChangeLicenseViewModel(Shared.Instance().Config.License);
            dc.AllowClose = allowClose;
            dc.PropertyChanged += Model_PropertyChanged;
            this.DataContext = dc;
            InitializeComponent();
        }

        /// <summary>
        /// Passes straight through to the view model, so it fails if DataContext is replaced by
        /// another type.
        /// </summary>
        public string License
        {
            get
            {
                return (this.DataContext as ChangeLicenseViewModel).License;
            }
            set
            {
                (this.DataContext as ChangeLicenseViewModel).License = value;
            }
        }

        private async void Model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Canceled")
                this.Close();
            else if (e.PropertyName == "IsViewingMode")
            {
                // Viewing mode is turned on before closing, so the caller sees the new mode once
                // the window is gone.
                Shared.Instance().SetConfigViewingMode(true);
                this.Close();
            }
            else if (e.PropertyName == "Updated")
            {
                // Activate license/check if OK
                (this.DataContext as ChangeLicenseViewModel).Busy = true;
                using (new OBRAZO.Config.WaitCursor(true))
                {
                    // The wait cursor stays active across the await, and Busy is cleared only
                    // after the using block ends.
                    var result = await Shared.Instance().SetConfigLicenseAsync(this.License);

                    // Only the two success cases close the window; the handled failures show a
                    // message and leave the window open so the user can retry, and unlisted
                    // statuses do nothing.
                    switch (result)
                    {
                        case LicenseActivation.LicenseActivationStatus.LicenseAlreadyActivated:
                        case LicenseActivation.LicenseActivationStatus.LicenseOk:
                            // A successful activation leaves viewing mode.
                            Shared.Instance().SetConfigViewingMode(false);
                            this.Close();
                            break;
                        case LicenseActivation.LicenseActivationStatus.LicenseActivatedOnAnotherMachine:
                        case LicenseActivation.LicenseActivationStatus.LicenseNotFound:
                            System.Windows.MessageBox.Show("Another computer is already using the license. You can continue to use MyoDAQ in Viewing Mode. " +
                                "Contact your OBRAZO sales representative to transfer the license to another computer.", "License Activation Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            break;
                        case LicenseActivation.LicenseActivationStatus.ServerDidNotRespond:
                            System.Windows.MessageBox.Show("The license server did not respond. Please try again later",
                                "License Activation Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            break;
                    }
                    
                }
                (this.DataContext as ChangeLicenseViewModel).Busy = false;
            }
        }

        /// <summary>
        /// Keeps the view model's License equal to the text box content after every edit.
        /// </summary>
        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            (this.DataContext as ChangeLicenseViewModel).License = (e.Source as TextBox).Text;
        }
    }
}
