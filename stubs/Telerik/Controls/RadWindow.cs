// Plain stand-in for Telerik UI for WPF's RadWindow and its confirm dialog: a WPF Window; Confirm
// asks with a WPF MessageBox (OK and Cancel buttons, whatever the button contents say).
using System;
using System.Windows;

namespace Telerik.Windows.Controls
{
    public enum ResponseButton
    {
        Cancel
    }

    public class WindowClosedEventArgs : EventArgs
    {
        public bool? DialogResult { get; set; }
    }

    /// <summary>
    /// What Confirm shows and whom it tells the answer.
    /// </summary>
    public class DialogParameters
    {
        public object Content { get; set; }
        public WindowStartupLocation DialogStartupLocation { get; set; }
        public ResponseButton DefaultFocusedButton { get; set; }
        public object OkButtonContent { get; set; }
        public object CancelButtonContent { get; set; }
        public Window Owner { get; set; }
        public EventHandler<WindowClosedEventArgs> Closed { get; set; }
    }

    public class RadWindow : Window
    {
        /// <summary>
        /// Raised after the window has closed, with its dialog result.
        /// </summary>
        public new event EventHandler<WindowClosedEventArgs> Closed;

        public event EventHandler WindowStateChanged;

        public void BringToFront()
        {
            Activate();
        }

        /// <summary>
        /// Asks the question modally and raises parameters.Closed with true for OK, false for
        /// Cancel.
        /// </summary>
        public static void Confirm(DialogParameters parameters)
        {
            var result = MessageBox.Show(parameters.Owner, parameters.Content?.ToString(), string.Empty,
                MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel);
            parameters.Closed?.Invoke(null, new WindowClosedEventArgs() { DialogResult = result == MessageBoxResult.OK });
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            Closed?.Invoke(this, new WindowClosedEventArgs() { DialogResult = DialogResult });
        }

        protected override void OnStateChanged(EventArgs e)
        {
            base.OnStateChanged(e);
            WindowStateChanged?.Invoke(this, e);
        }
    }
}
