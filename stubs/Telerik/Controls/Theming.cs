// Plain stand-in for Telerik UI for WPF's theming: the application theme, the Windows 11 palette
// with its colours and opacities, the icon set and the glyph; the theme's variation and the icon
// set chosen are not kept.
using System.Windows.Controls;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    public class Theme
    {
    }

    public static class StyleManager
    {
        /// <summary>
        /// This stub only stores the theme, unlike Telerik, where setting
        /// StyleManager.ApplicationTheme applies that theme to the application's controls.
        /// </summary>
        public static Theme ApplicationTheme { get; set; }
    }

    public class Windows11Theme : Theme
    {
        /// <summary>
        /// This stub ignores the variation, unlike Telerik, where it chooses the light or dark
        /// colours of the theme.
        /// </summary>
        public Windows11Theme(Windows11Palette.ColorVariation variation)
        {
        }
    }

    /// <summary>
    /// The shared palette the program sets its theme colours on and reads them back from.
    /// </summary>
    public class Windows11Palette
    {
        public enum ColorVariation
        {
            Light,
            Dark
        }

        public static Windows11Palette Palette { get; } = new Windows11Palette();

        public Color PrimaryForegroundColor { get; set; }
        public Color SecondaryForegroundColor { get; set; }
        public Color TertiaryForegroundColor { get; set; }
        public Color DisabledForegroundColor { get; set; }
        public Color AccentControlForegroundColor { get; set; }
        public Color IconColor { get; set; }
        public Color IconSecondaryColor { get; set; }
        public Color PrimaryBackgroundColor { get; set; }
        public Color PrimarySolidBackgroundColor { get; set; }
        public Color SecondaryBackgroundColor { get; set; }
        public Color TertiaryBackgroundColor { get; set; }
        public Color TertiarySmokeBackgroundColor { get; set; }
        public Color SubtleColor { get; set; }
        public Color SubtleSecondaryColor { get; set; }
        public Color AlternativeColor { get; set; }
        public Color OverlayColor { get; set; }
        public Color PrimaryBorderColor { get; set; }
        public Color PrimarySolidBorderColor { get; set; }
        public Color SecondaryBorderColor { get; set; }
        public Color TertiaryBorderColor { get; set; }
        public Color ButtonBorderGradientStop1Color { get; set; }
        public Color ButtonBorderGradientStop2Color { get; set; }
        public Color InputBorderGradientStop1Color { get; set; }
        public Color InputBorderGradientStop2Color { get; set; }
        public Color AccentControlBorderGradientStop1Color { get; set; }
        public Color AccentControlBorderGradientStop2Color { get; set; }
        public Color FocusColor { get; set; }
        public Color FocusInnerColor { get; set; }
        public Color MouseOverBackgroundColor { get; set; }
        public Color MouseOverBorderGradientStop1Color { get; set; }
        public Color MouseOverBorderGradientStop2Color { get; set; }
        public Color PressedBackgroundColor { get; set; }
        public Color SelectedColor { get; set; }
        public Color SelectedMouseOverColor { get; set; }
        public Color SelectedUnfocusedColor { get; set; }
        public Color StrokeColor { get; set; }
        public Color ReadOnlyBackgroundColor { get; set; }
        public Color ReadOnlyBorderColor { get; set; }
        public Color DisabledBackgroundColor { get; set; }
        public Color DisabledBorderColor { get; set; }
        public Color ValidationColor { get; set; }
        public Color AccentColor { get; set; }
        public Color AccentMouseOverColor { get; set; }
        public Color AccentPressedColor { get; set; }
        public Color AccentSelectedColor { get; set; }

        public double DisabledOpacity { get; set; }
        public double ReadOnlyOpacity { get; set; }
    }

    public enum IconsSet
    {
        Modern
    }

    public static class IconSources
    {
        /// <summary>
        /// This stub has an empty body, unlike Telerik, where the call switches the icon set that
        /// the themed controls draw their glyphs from.
        /// </summary>
        public static void ChangeIconsSet(IconsSet iconsSet)
        {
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
