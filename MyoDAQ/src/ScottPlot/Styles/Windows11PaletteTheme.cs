using System.Drawing;
using Palette = Telerik.Windows.Controls.Windows11Palette;

namespace ScottPlot.Styles
{
    /// <summary>
    /// Plot colours taken from the current Windows 11 palette when the style is read, so a plot
    /// styled after a theme change gets the new theme's colours.
    /// </summary>
    public class Windows11PaletteTheme : IStyle
    {
        public Color FigureBackgroundColor => ToColor(Palette.Palette.AlternativeColor);
        public Color DataBackgroundColor => ToColor(Palette.Palette.PrimarySolidBackgroundColor);
        public Color GridLineColor => ToColor(Palette.Palette.StrokeColor);
        public Color AxisLabelColor => ToColor(Palette.Palette.PrimaryForegroundColor);
        public Color TickLabelColor => ToColor(Palette.Palette.SecondaryForegroundColor);

        private static Color ToColor(System.Windows.Media.Color c)
        {
            return Color.FromArgb(c.A, c.R, c.G, c.B);
        }
    }
}
