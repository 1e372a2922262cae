/*
 * Provides theme-dependent palettes of 20 hex trace colors. Colors picks the light-background or
 * dark-background array from the theme given at construction, and Color(index) turns an entry into
 * a System.Drawing.Color through ColorTranslator.FromHtml. ComplementaryColor ignores the index
 * and returns one fixed contrast color per theme. ComplementaryColors returns the same darkened
 * marker list whatever the theme.
 */
using PELRETO.Flatbuffers;
using System;
using System.Drawing;

namespace OBRAZO
{
    namespace Config
    {
        public class TraceColors
        {
            private UserConfig.Themes _theme;
            /// <summary>
            /// Matches the 20 entries in each palette. Color does not wrap the index, so index 20
            /// throws IndexOutOfRangeException.
            /// </summary>
            private const int _maxColors = 20;
            public int MaxNumberOfColors { 
                get { return _maxColors; } 
            }

            public string[] Colors
            {
                get {
                    // Only Light is compared, so both Dark and System select the dark-background
                    // palette.
                    return _theme == UserConfig.Themes.Light? _colorsLightBackground : _colorsDarkBackground;
                }
            }

            public string[] ComplementaryColors
            {
                get
                {
                    // The same marker list is returned for every theme.
                    return rgbColorsMarkersDarkenedLightBackground;
                }
            }


            // Define an array of RGB color values
            string[] _colors =
                        [
                            "#2f4f4f", "#191970", "#808000", "#b22222", "#008000", "#ff0000",
                            "#ff8c00", "#ffff00", "#0000cd", "#7fff00", "#ba55d3", "#00ff7f", "#ff00ff",
                            "#1e90ff", "#eee8aa", "#dda0dd", "#add8e6", "#ff1493", "#ffa07a", "#7fffd4"
                        ];

            string[] _complementaryColors =
                        [
                            "#4f2f2f", "#707019", "#000080", "#22b2b2", "#800080", "#00ffff",
                            "#0073ff", "#0000ff", "#cdcd00", "#8000ff", "#6ed355", "#ff0080", "#00ff00",
                            "#ff8d1e", "#aab0ee", "#a0dda0", "#e6bbad", "#14ff80", "#7ad9ff", "#ff7faa"
                        ];

            string[] rgbColorsMarkersDarkenedLightBackground =
                [
                    "#185B8B", "#D2691E", "#006400", "#A52A2A", "#70488F", "#614236", "#9E4F8A",
                    "#595959", "#7E7F12", "#138B8B", "#141414", "#B8860B", "#7FFF00", "#8B1A1A",
                    "#2E0854", "#17603D", "#D24D38", "#008B45", "#CD3700", "#008B8B"
                ];

            string[] _colorsLightBackground = [
                    "#007BFF", "#FF4136", "#2ECC40", "#FFC107", "#4885ED", "#FF5722",
                    "#22C1C3", "#FFA000", "#E84393", "#383838", "#927CFF", "#CDDC39",
                    "#FF3D7F", "#00CEC9", "#FF6961", "#66BB6A", "#FF9800", "#7B1FA2",
                    "#FF6F91", "#00B170"
                ];

            public TraceColors(UserConfig.Themes t)
            {
                _theme = t;
            }


            /// <summary>
            /// No neon colors. Used with themes other than the light one.
            /// </summary>
            string[] _colorsDarkBackground = [
                "#1F77B4", "#FF7F0E", "#2CA02C", "#D62728", "#9467BD","#8C564B",
                "#E377C2", "#7F7F7F", "#BCBD22", "#17BECF", "#1A1A1A", "#FFD700",
                "#98FB98", "#B22222", "#4B0082", "#20B2AA", "#FF6347", "#00FA9A",
                "#FF4500", "#00CED1"
                ];

            /// <summary>
            /// Returns the trace color for the given index in the current theme.
            /// </summary>
            /// <param name="index">Index of the trace color.</param>
            /// <returns>The trace color.</returns>
            public Color Color(int index)
            {
                // Example: in the Light theme, index 0 gives "#007BFF", which becomes R=0, G=123,
                // B=255.
                return FromHex(Colors[index]);
            }

            public Color ComplementaryColor(int index)
            {
                // The index is not used. Light gives near-black (20,20,20), and any other theme
                // gives light gray (220,220,220).
                return FromHex(_theme == UserConfig.Themes.Light? "#141414": "#DCDCDC");
            }

            public static Color FromHex(string h)
            {
                // Accepts HTML color notation such as #RRGGBB.
                return System.Drawing.ColorTranslator.FromHtml(h);
            }
        }
    }
}
