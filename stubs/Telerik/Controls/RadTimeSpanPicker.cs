// Plain stand-in for Telerik UI for WPF's RadTimeSpanPicker: a TextBox that shows Value in
// StringFormat and, when the typed text is committed (Enter or leaving the box), raises
// ValueEditing with the parsed value, then takes the value the handlers leave.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telerik.Windows.Controls.TimeSpanPicker
{
    public class ValueEditingEventArgs : EventArgs
    {
        public TimeSpan? NewValue { get; set; }
    }
}

namespace Telerik.Windows.Controls
{
    public class RadTimeSpanPicker : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(TimeSpan?), typeof(RadTimeSpanPicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((RadTimeSpanPicker)d).ShowValue()));

        private string _stringFormat;

        public event EventHandler<TimeSpanPicker.ValueEditingEventArgs> ValueEditing;

        public TimeSpan? Value
        {
            get => (TimeSpan?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// A TimeSpan custom format whose ':' need no escaping, e.g. "h:mm:ss".
        /// </summary>
        public string StringFormat
        {
            get => _stringFormat;
            set
            {
                _stringFormat = value;
                ShowValue();
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key == Key.Enter)
            {
                Commit();
            }
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            Commit();
        }

        /// <summary>
        /// Empty text means no value; text that does not parse is replaced by the current value.
        /// </summary>
        private void Commit()
        {
            var args = new TimeSpanPicker.ValueEditingEventArgs();
            if (Text.Length > 0)
            {
                if (!TimeSpan.TryParse(Text, CultureInfo.CurrentCulture, out TimeSpan parsed))
                {
                    ShowValue();
                    return;
                }
                args.NewValue = parsed;
            }
            ValueEditing?.Invoke(this, args);
            SetCurrentValue(ValueProperty, args.NewValue);
            ShowValue();
        }

        private void ShowValue()
        {
            Text = Value?.ToString(_stringFormat?.Replace(":", "\\:"), CultureInfo.CurrentCulture) ?? string.Empty;
        }
    }
}
