// Plain stand-in for Telerik UI for WPF's ribbon: the ribbon is a tab control of ribbon tabs,
// groups lay their controls side by side under a header, and the backstage opens in a popup
// below the ribbon, its pages as tabs.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Shell;

namespace Telerik.Windows.Controls
{
    public class RadRibbonWindow : Window
    {
        public static bool IsWindowsThemeEnabled { get; set; }
    }

    public class RadRibbonView : TabControl
    {
        public static readonly DependencyProperty IsBackstageOpenProperty = DependencyProperty.Register(
            nameof(IsBackstageOpen), typeof(bool), typeof(RadRibbonView),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((RadRibbonView)d)._backstagePopup.IsOpen = (bool)e.NewValue));

        private readonly Popup _backstagePopup = new Popup() { StaysOpen = false, Placement = PlacementMode.Bottom };

        public RadRibbonView()
        {
            _backstagePopup.PlacementTarget = this;
            // The tab strip lies under the window's caption; this inherited value lets its clicks
            // reach the tabs instead of dragging the window.
            WindowChrome.SetIsHitTestVisibleInChrome(this, true);
            _backstagePopup.Opened += (s, e) => ApplicationMenuOpenStateChanged?.Invoke(this, new RadRoutedEventArgs());
            _backstagePopup.Closed += (s, e) =>
            {
                SetCurrentValue(IsBackstageOpenProperty, false);
                ApplicationMenuOpenStateChanged?.Invoke(this, new RadRoutedEventArgs());
            };
            // As a logical child the popup, and so the backstage, inherits the DataContext.
            AddLogicalChild(_backstagePopup);
        }

        /// <summary>
        /// Raised when the backstage opens or closes.
        /// </summary>
        public event EventHandler<RadRoutedEventArgs> ApplicationMenuOpenStateChanged;

        public bool IsBackstageOpen
        {
            get => (bool)GetValue(IsBackstageOpenProperty);
            set => SetValue(IsBackstageOpenProperty, value);
        }

        public RadRibbonBackstage Backstage
        {
            get => (RadRibbonBackstage)_backstagePopup.Child;
            set => _backstagePopup.Child = value;
        }
    }

    public class RadRibbonBackstage : TabControl
    {
        public RadRibbonBackstage()
        {
            TabStripPlacement = Dock.Left;
        }
    }

    /// <summary>
    /// A page of the backstage: its header is the tab, its content shows while it is selected.
    /// </summary>
    public class RadRibbonBackstageItem : TabItem
    {
    }

    [ContentProperty(nameof(Items))]
    public class RadRibbonTab : TabItem
    {
        private readonly StackPanel _panel = new StackPanel() { Orientation = Orientation.Horizontal };

        public RadRibbonTab()
        {
            Content = _panel;
        }

        public UIElementCollection Items => _panel.Children;
    }

    [ContentProperty(nameof(Items))]
    public class RadRibbonGroup : GroupBox
    {
        private readonly StackPanel _panel = new StackPanel() { Orientation = Orientation.Horizontal };

        public RadRibbonGroup()
        {
            Content = _panel;
        }

        public UIElementCollection Items => _panel.Children;
    }

    public class RadRibbonButton : Button
    {
        public string Text
        {
            get => Content as string;
            set => Content = value;
        }
    }
}
