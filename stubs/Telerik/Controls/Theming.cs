// Plain stand-in for Telerik UI for WPF's theming: the application theme, the Windows 11 palette
// with its colours and opacities, the icon set and the glyph; each holds what is set on it.
using System.Windows.Controls;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    public class Theme
    {
    }

    public static class StyleManager
    {
        public static Theme ApplicationTheme { get; set; }
    }

    public class Windows11Theme : Theme
    {
        public Windows11Theme(Windows11Palette.ColorVariation variation)
        {
            Variation = variation;
        }

        public Windows11Palette.ColorVariation Variation { get; }
    }

    public enum IconsSet
    {
        Modern
    }

    public static class IconSources
    {
        public static IconsSet IconsSet { get; private set; }

        public static void ChangeIconsSet(IconsSet iconsSet)
        {
            IconsSet = iconsSet;
        }
    }

    /// <summary>
    /// Shows its glyph as text.
    /// </summary>
    public class RadGlyph : TextBlock
    {
        public string Glyph
        {
            get => Text;
            set => Text = value;
        }
    }
}

namespace Telerik.Windows.Controls.Windows11Palette
{
    public enum ColorVariation
    {
        Light,
        Dark
    }

    /// <summary>
    /// The shared palette the program sets its theme colours on and reads them back from.
    /// </summary>
    public static class Palette
    {
        public static Color PrimaryForegroundColor { get; set; }
        public static Color SecondaryForegroundColor { get; set; }
        public static Color TertiaryForegroundColor { get; set; }
        public static Color DisabledForegroundColor { get; set; }
        public static Color AccentControlForegroundColor { get; set; }
        public static Color IconColor { get; set; }
        public static Color IconSecondaryColor { get; set; }
        public static Color PrimaryBackgroundColor { get; set; }
        public static Color PrimarySolidBackgroundColor { get; set; }
        public static Color SecondaryBackgroundColor { get; set; }
        public static Color TertiaryBackgroundColor { get; set; }
        public static Color TertiarySmokeBackgroundColor { get; set; }
        public static Color SubtleColor { get; set; }
        public static Color SubtleSecondaryColor { get; set; }
        public static Color AlternativeColor { get; set; }
        public static Color OverlayColor { get; set; }
        public static Color PrimaryBorderColor { get; set; }
        public static Color PrimarySolidBorderColor { get; set; }
        public static Color SecondaryBorderColor { get; set; }
        public static Color TertiaryBorderColor { get; set; }
        public static Color ButtonBorderGradientStop1Color { get; set; }
        public static Color ButtonBorderGradientStop2Color { get; set; }
        public static Color InputBorderGradientStop1Color { get; set; }
        public static Color InputBorderGradientStop2Color { get; set; }
        public static Color AccentControlBorderGradientStop1Color { get; set; }
        public static Color AccentControlBorderGradientStop2Color { get; set; }
        public static Color FocusColor { get; set; }
        public static Color FocusInnerColor { get; set; }
        public static Color MouseOverBackgroundColor { get; set; }
        public static Color MouseOverBorderGradientStop1Color { get; set; }
        public static Color MouseOverBorderGradientStop2Color { get; set; }
        public static Color PressedBackgroundColor { get; set; }
        public static Color SelectedColor { get; set; }
        public static Color SelectedMouseOverColor { get; set; }
        public static Color SelectedUnfocusedColor { get; set; }
        public static Color StrokeColor { get; set; }
        public static Color ReadOnlyBackgroundColor { get; set; }
        public static Color ReadOnlyBorderColor { get; set; }
        public static Color DisabledBackgroundColor { get; set; }
        public static Color DisabledBorderColor { get; set; }
        public static Color ValidationColor { get; set; }
        public static Color AccentColor { get; set; }
        public static Color AccentMouseOverColor { get; set; }
        public static Color AccentPressedColor { get; set; }
        public static Color AccentSelectedColor { get; set; }
        public static double DisabledOpacity { get; set; }
        public static double ReadOnlyOpacity { get; set; }
    }
}
