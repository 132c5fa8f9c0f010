/*
 * Holds a fixed palette of watermark colors and converts between packed color values and WPF
 * colors. A packed value has red in the low byte, green in the next byte and blue in the third.
 * The table is indexed first by color row, then by shade column. ColorToGray gives the gray
 * equivalent of a color by weighted brightness.
 */
namespace TouchBasedUI
{
    using System.Windows.Media;

    /// <summary>
    /// Represents the table of predefined colors. Table rows represent basic 
    /// colors with different saturation. Columns represent the display colors.
    /// </summary>
    internal static class WatermarkColorsTable
    {
        /// <summary>
        /// Eight rows of five packed colors. Row 0 holds grays from GrayColor, row 1 grays rising
        /// from black, and rows 2 to 7 a pure hue followed by lighter and lighter tints. The byte
        /// values below are compile-time constants, so this initializer can use them even though it
        /// is declared first.
        /// </summary>
        public static readonly uint[][] ColorsTable = GetColorsTable();
        private const byte CLR_8 = 0xff; // 1.0
        private const byte CLR_7 = 0xe0; // 0.875 - 87.5%
        private const byte CLR_6 = 0xc0; // 0.75 - 75%
        private const byte CLR_4 = 0x80; // 0.5 - 50%
        private const byte CLR_2 = 0x40; // 0.25 - 25%
        private const byte CLR_0 = 0x00; // 0.0 - black

        public static Color GetColor(uint value)
        {
            // Unpacks the low three bytes and ignores the top byte; for example, 0x0080ff gives
            // R=0xff, G=0x80, B=0x00.
            return Color.FromRgb((byte)(value & 0xff),
                                 (byte)(value >> 8 & 0xff),
                                 (byte)(value >> 16 & 0xff));
        }

        public static uint GetColorValue(Color color)
        {
            // The inverse of GetColor; alpha is dropped.
            return RGBColor(color.R, color.G, color.B);
        }

        public static uint GetColorValue(int colorIndex, int shadeIndex)
        {
            // Throws IndexOutOfRangeException for a row outside 0..7 or a shade outside 0..4.
            return ColorsTable[colorIndex][shadeIndex];
        }

        private static uint[][] GetColorsTable()
        {
            return new []
            {
                new []
                {
                    GrayColor(75),
                    GrayColor(60),
                    GrayColor(45),
                    GrayColor(30),
                    GrayColor(15)
                },
                new []
                {
                    RGBColor(CLR_0, CLR_0, CLR_0),  // Black
                    RGBColor(CLR_2, CLR_2, CLR_2),
                    RGBColor(CLR_4, CLR_4, CLR_4),  // Gray
                    RGBColor(CLR_6, CLR_6, CLR_6),
                    RGBColor(CLR_7, CLR_7, CLR_7)
                },
                new []
                {
                    RGBColor(CLR_8, CLR_0, CLR_0),  // Red
                    RGBColor(CLR_8, CLR_2, CLR_2),
                    RGBColor(CLR_8, CLR_4, CLR_4),
                    RGBColor(CLR_8, CLR_6, CLR_6),
                    RGBColor(CLR_8, CLR_7, CLR_7)
                },
                new []
                {
                    RGBColor(CLR_8, CLR_8, CLR_0),  // Yellow
                    RGBColor(CLR_8, CLR_8, CLR_2),
                    RGBColor(CLR_8, CLR_8, CLR_4),
                    RGBColor(CLR_8, CLR_8, CLR_6),
                    RGBColor(CLR_8, CLR_8, CLR_7)
                },
                new []
                {
                    RGBColor(CLR_0, CLR_8, CLR_0),  // Green
                    RGBColor(CLR_2, CLR_8, CLR_2),
                    RGBColor(CLR_4, CLR_8, CLR_4),
                    RGBColor(CLR_6, CLR_8, CLR_6),
                    RGBColor(CLR_7, CLR_8, CLR_7)
                },
                new []
                {
                    RGBColor(CLR_0, CLR_8, CLR_8),  // Cyan
                    RGBColor(CLR_2, CLR_8, CLR_8),
                    RGBColor(CLR_4, CLR_8, CLR_8),
                    RGBColor(CLR_6, CLR_8, CLR_8),
                    RGBColor(CLR_7, CLR_8, CLR_8)
                },
                new []
                {
                    RGBColor(CLR_0, CLR_0, CLR_8),  // Blue
                    RGBColor(CLR_2, CLR_2, CLR_8),
                    RGBColor(CLR_4, CLR_4, CLR_8),
                    RGBColor(CLR_6, CLR_6, CLR_8),
                    RGBColor(CLR_7, CLR_7, CLR_8)
                },
                new []
                {
                    RGBColor(CLR_8, CLR_0, CLR_8),  // Magenta
                    RGBColor(CLR_8, CLR_2, CLR_8),
                    RGBColor(CLR_8, CLR_4, CLR_8),
                    RGBColor(CLR_8, CLR_6, CLR_8),
                    RGBColor(CLR_8, CLR_7, CLR_8)
                }
            };
        }

        private static uint GrayColor(int percent)
        {
            // Integer arithmetic truncates: GrayColor(75) gives 255*25/100 = 63 (0x3f), and
            // GrayColor(15) gives 21675/100 = 216.
            byte grayLevel = (byte)(0xff * (100 - percent) / 100);
            return RGBColor(grayLevel, grayLevel, grayLevel);
        }

        private static uint RGBColor(byte red, byte green, byte blue)
        {
            // For example, RGBColor(0xff, 0x80, 0x00) = 0x0080ff.
            return (uint)(red | (green << 8) | (blue << 16));
        }

        public static Color ColorToGray(Color color)
        {
            // Apply the coefficients of brightness as denominators of 256
            // Wbrightness = 77 / 256 * Rvalue +
            //               150 / 256 * Gvalue + 
            //               29 / 256 * Bvalue
            byte grayLevel = (byte)((color.R * 77 + color.G * 150 + 
                color.B * 29) / 256);
            // The weights sum to 256, so white stays 255 and black stays 0. Pure red gives
            // 255*77/256 = 76.
            return Color.FromRgb(grayLevel, grayLevel, grayLevel);
        }
    }
}
