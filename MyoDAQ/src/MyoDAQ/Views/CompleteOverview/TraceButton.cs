/*
 * Provides two 30-by-30 buttons that cycle a device's Y axis between auto range and a fixed range.
 * The fixed range comes from the trace data's forced minimum and maximum. Each button keeps a step
 * counter: Step from 1 turns auto range off and applies the fixed range, and Step from 2 turns
 * auto range back on. The look follows AutoRange and the step, and is redrawn whenever the device
 * reports an AutoRange change. TraceButton recolours a glyph and its background, while
 * TraceButtonWithImage swaps among three supplied images. Both attach to the device and to the
 * shared session view. They detach from the session view on unload and from both in the finalizer.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Telerik.Windows.Controls;
namespace MyoDAQ.Views.CompleteOverview
{
    internal class TraceButton : Button
    {
        public Brush ForegroundEnabled { get; set; }
        public Brush ForegroundNotEnabled { get; set; }
        public Brush Foreground2NotEnabled { get; set; }
        public Brush EnabledBrush { get; set; }
        /// <summary>
        /// This initial value is replaced in the constructor by a frozen brush in the palette's
        /// validation colour.
        /// </summary>
        public Brush NotEnabledBrush { get; set; } 
        = new SolidColorBrush(Windows11Palette.Palette.AlternativeColor);

        /// <summary>
        /// 1 means the next press fixes the range; 2 means the next press restores auto range.
        /// </summary>
        private int _step = 1;
        CompleteOverviewTracePaneDeviceViewModel _device;

        private RadGlyph _glyph;

        public TraceButton(string glyph, CompleteOverviewTracePaneDeviceViewModel device)
        {
            Background = new SolidColorBrush(Colors.Transparent);
            BorderThickness = new Thickness(0.5);
            SolidColorBrush b = new SolidColorBrush(Windows11Palette.Palette.AccentColor);
            // A frozen brush cannot be modified, so one instance is shared by the border, the
            // glyph and ForegroundEnabled.
            b.Freeze();
            BorderBrush = b;
            // Not focusable, so clicking the button leaves keyboard focus where it was.
            Focusable = false;
            Width = 30;
            Height = 30;

            _glyph = new RadGlyph()
            {
                Glyph = glyph,
                Foreground = b
            };
            Content = _glyph;

            ForegroundEnabled = b;
            ForegroundNotEnabled = Brushes.White;
            Foreground2NotEnabled = Brushes.Black;
            EnabledBrush = new SolidColorBrush(Colors.Transparent);
            EnabledBrush.Freeze();
            NotEnabledBrush = new SolidColorBrush(Windows11Palette.Palette.ValidationColor);
            NotEnabledBrush.Freeze();

            _device = device;
            _device.PropertyChanged += _device_PropertyChanged;
            OBRAZO.Config.Shared.Instance().ActiveSessionView.PropertyChanged += ActiveSessionView_PropertyChanged;

            // Taken off the view, the button lets go of the shared session view's handler, so it
            // and its device can be freed; shown again, it takes the handler up once more.
            Unloaded += (s, e) => OBRAZO.Config.Shared.Instance().ActiveSessionView.PropertyChanged -= ActiveSessionView_PropertyChanged;
            Loaded += (s, e) =>
            {
                // Removing before adding keeps a single subscription if Loaded fires again without
                // an Unloaded in between.
                OBRAZO.Config.Shared.Instance().ActiveSessionView.PropertyChanged -= ActiveSessionView_PropertyChanged;
                OBRAZO.Config.Shared.Instance().ActiveSessionView.PropertyChanged += ActiveSessionView_PropertyChanged;
            };
        }

        public void Step()
        {
            if (_step == 1)
            {
                // If the device announces this change, the handler repaints while _step is still
                // 1. The call at the end of Step then applies the step-2 look.
                _device.AutoRange = false;
                _device.YStart = _device.TraceData.ForceRangesMin;
                _device.YEnd = _device.TraceData.ForceRangesMax;
                _step++;
            }
            else if (_step == 2)
            {
                // If the device announces this change, the handler has already reset _step to 1 by
                // this point.
                _device.AutoRange = true;
                _step = 1;
            }
            SetBackgroundColor();
        }

        private void SetBackgroundColor()
        {
            if (_device.AutoRange)
            {
                _glyph.Foreground = ForegroundEnabled;
                Background = EnabledBrush;
            }
            else
            {
                // The white foreground appears only when auto range was turned off elsewhere while
                // _step is 1. After a Step press, _step is 2 and the foreground is black.
                _glyph.Foreground = _step == 1 ? ForegroundNotEnabled : Foreground2NotEnabled;
                Background = NotEnabledBrush;
            }
        }

        private void _device_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "AutoRange")
            {
                // Auto range turned back on elsewhere means the next press fixes the range again.
                if (_device.AutoRange)
                    _step = 1;
                SetBackgroundColor();
            }
        }

        private void ActiveSessionView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Removes whatever handlers are still attached once the button is collected.
        /// </summary>
        ~TraceButton()
        {
            OBRAZO.Config.Shared.Instance().ActiveSessionView.PropertyChanged -= ActiveSessionView_PropertyChanged;
            _device.PropertyChanged -= _device_PropertyChanged;
        }
    }

    internal class TraceButtonWithImage : Button
    {
        CompleteOverviewTracePaneDeviceViewModel _device;
        private Rectangle _rect;
        /// <summary>
        /// Index 0 is fixed range at step 1, index 1 is fixed range at step 2, and index 2 is auto
        /// range. At least three entries are needed.
        /// </summary>
        private Viewbox[] _images;
        private int _step = 1;

        public TraceButtonWithImage(Viewbox[] images, CompleteOverviewTracePaneDeviceViewModel device)
        {
            SolidColorBrush b = new SolidColorBrush(Windows11Palette.Palette.AccentColor);
            b.Freeze();
            Background = new SolidColorBrush(Colors.Transparent);
            BorderThickness = new Thickness(0.5);
            BorderBrush = b;
            Focusable = false;
            Width = 30;
            Height = 30;

            _device = device;
            _device.PropertyChanged += _device_PropertyChanged;
            _images = images;

            // Starts on the auto-range image (index 2), whatever the device's AutoRange is at the
            // time.
            VisualBrush vb = new VisualBrush(images[2]) { Stretch = System.Windows.Media.Stretch.Uniform };
            // The rectangle is 28 by 28 with a 1-unit margin, so it fills the 30-unit button
            // inside its border.
            int r = 1;
            _rect = new Rectangle()
            {
                Width = 30 - r * 2,
                Height = 30 - r * 2,
                Fill = vb,
                Margin = new Thickness(r)
            };
            Content = _rect;

            OBRAZO.Config.Shared.Instance().ActiveSessionView.PropertyChanged += ActiveSessionView_PropertyChanged;

            // Taken off the view, the button lets go of the shared session view's handler, so it
            // and its device can be freed; shown again, it takes the handler up once more.
            Unloaded += (s, e) => OBRAZO.Config.Shared.Instance().ActiveSessionView.PropertyChanged -= ActiveSessionView_PropertyChanged;
            Loaded += (s, e) =>
            {
                OBRAZO.Config.Shared.Instance().ActiveSessionView.PropertyChanged -= ActiveSessionView_PropertyChanged;
                OBRAZO.Config.Shared.Instance().ActiveSessionView.PropertyChanged += ActiveSessionView_PropertyChanged;
            };
        }

        private void SwitchImage(int idx)
        {
            // A new VisualBrush is built on each switch; Uniform stretch keeps the image's aspect
            // ratio.
            VisualBrush vb = new VisualBrush(_images[idx]) { Stretch = System.Windows.Media.Stretch.Uniform };
            _rect.Fill = vb;
        }

        /// <summary>
        /// Same two-step cycle as TraceButton.Step, with images chosen instead of colours.
        /// </summary>
        public void Step()
        {
            if (_step == 1)
            {
                _device.AutoRange = false;
                _device.YStart = _device.TraceData.ForceRangesMin;
                _device.YEnd = _device.TraceData.ForceRangesMax;
                _step++;
            }
            else if (_step == 2)
            {
                _device.AutoRange = true;
                _step = 1;
            }
            SetBackgroundColor();
        }

        private void SetBackgroundColor()
        {
            if (_device.AutoRange)
            {
                SwitchImage(2);
            }
            else
            {
                SwitchImage(_step == 1 ? 0 : 1);
            }
        }

        private void _device_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "AutoRange")
            {
                // Auto range turned back on elsewhere means the next press fixes the range again.
                if (_device.AutoRange)
                    _step = 1;
                SetBackgroundColor();
            }
        }

        private void ActiveSessionView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Detaches the same two handlers as the TraceButton finalizer when the button is
        /// collected.
        /// </summary>
        ~TraceButtonWithImage()
        {
            OBRAZO.Config.Shared.Instance().ActiveSessionView.PropertyChanged -= ActiveSessionView_PropertyChanged;
            _device.PropertyChanged -= _device_PropertyChanged;
        }
    }
}
