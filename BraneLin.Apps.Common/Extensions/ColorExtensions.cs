/*
 * Converts colors to and from AARRGGBB hex text, and derives colors with a new alpha or lightened
 * toward white.
 */
using System.Globalization;

namespace BraneLin.Apps.Common.Extensions
{
    public static class ColorExtensions
    {
        public static BraneLin.Apps.Common.Drawing.Color FromHexString(this string str)
        {
            // Accepts bare hex digits only, with no "#" or "0x"; six digits such as "336699" parse
            // with alpha 0.
            int number = int.Parse(str, NumberStyles.HexNumber);

            byte alpha = (byte)((number & 0xFF000000) >> 24);
            byte red = (byte)((number & 0x00FF0000) >> 16);
            byte green = (byte)((number & 0x0000FF00) >> 8);
            byte blue = (byte)(number & 0x000000FF);

            return BraneLin.Apps.Common.Drawing.Color.FromArgb(alpha, red, green, blue);
        }

        public static string ToHexString(this BraneLin.Apps.Common.Drawing.Color color)
        {
            // An alpha of 128 or more makes the int negative, which "X" still prints as eight
            // digits; alpha 0 drops the leading zeros, and FromHexString reads the shorter text
            // back as alpha 0.
            int intColor = (color.A << 24) + (color.R << 16) + (color.G << 8) + color.B;

            return intColor.ToString("X");
        }

        public static BraneLin.Apps.Common.Drawing.Color WithAlpha(this BraneLin.Apps.Common.Drawing.Color color, byte alpha)
        {
            return BraneLin.Apps.Common.Drawing.Color.FromArgb(alpha, color.R, color.G, color.B);
        }

        public static BraneLin.Apps.Common.Drawing.Color WithAlpha(this BraneLin.Apps.Common.Drawing.Color color, float alpha)
        {
            alpha = Math.Clamp(alpha, 0f, 1f);
            // Scales 0..1 to a byte and truncates, so 0.5 gives 127.
            return BraneLin.Apps.Common.Drawing.Color.FromArgb((byte)(alpha * 255), color.R, color.G, color.B);
        }

        public static BraneLin.Apps.Common.Drawing.Color MixWithWhite(this BraneLin.Apps.Common.Drawing.Color color, float amount)
        {
            amount = Math.Clamp(amount, 0f, 1f);
            // Moves each channel the given fraction of the way toward 255 and truncates: R 100
            // with amount 0.5 gives 177; alpha is kept.
            byte r = (byte)(color.R + (255 - color.R) * amount);
            byte g = (byte)(color.G + (255 - color.G) * amount);
            byte b = (byte)(color.B + (255 - color.B) * amount);
            return BraneLin.Apps.Common.Drawing.Color.FromArgb(color.A, r, g, b);
        }
    }
}
