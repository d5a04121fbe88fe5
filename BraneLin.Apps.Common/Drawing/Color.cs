/*
 * Packs a color into one 32-bit unsigned value with alpha in the top byte, then red, green and
 * blue, and unpacks each channel with a shift and a byte cast. Colors are built through the
 * FromArgb factories, which the named static colors also use, so each instance carries its four
 * channels in that single field. Equality, hashing and ToArgb all work on the packed value, so two
 * colors are equal exactly when all four channels match. A default(Color) has the value 0, which
 * is fully transparent black.
 */
namespace BraneLin.Apps.Common.Drawing
{
    /// <summary>
    /// Defines attributes for an Color that contains an Alpha, Red, Green and Blue portion.
    /// </summary>
    public struct Color
    {
        #region Private fields 

        /// <summary>
        /// Bit offsets of each channel inside the packed value; each channel occupies eight bits,
        /// so the four ranges never overlap.
        /// </summary>
        private const int ARGBAlphaShift = 24;
        private const int ARGBRedShift = 16;
        private const int ARGBGreenShift = 8;
        private const int ARGBBlueShift = 0;
        /// <summary>
        /// The whole color laid out as 0xAARRGGBB; it is read-only, so a Color never changes after
        /// creation.
        /// </summary>
        private readonly uint value;

        #endregion

        #region Public Implementation
        /// <summary>
        /// Gets the Red value.
        /// </summary>
        /// <value>
        /// The R.
        /// </value>
        public byte R
        {
            // Shifting right by 16 moves red into the low byte and the byte cast drops alpha above
            // it: 0xFF6495ED gives 0xFF64, cast to 0x64, which is 100.
            get { return (byte)(value >> ARGBRedShift); }
        }

        /// <summary>
        /// Gets the Green value.
        /// </summary>
        /// <value>
        /// The G.
        /// </value>
        public byte G
        {
            // The shift leaves alpha and red in higher bits, which the cast discards: 0xFF6495ED
            // shifted by 8 is 0xFF6495, giving 0x95, which is 149.
            get { return (byte)(value >> ARGBGreenShift); }
        }

        /// <summary>
        /// Gets the Blue value
        /// </summary>
        /// <value>
        /// The B.
        /// </value>
        public byte B
        {
            // A shift of zero leaves the value as is; the cast alone keeps the low byte, so
            // 0xFF6495ED yields 0xED, which is 237.
            get { return (byte)(value >> ARGBBlueShift); }
        }

        /// <summary>
        /// Gets the Alpha value.
        /// </summary>
        /// <value>
        /// The alpha.
        /// </value>
        public byte A
        {
            // Shifting a uint right fills with zeros, so alpha comes out in 0 to 255 with nothing
            // above it to discard: 0xFF6495ED gives 255.
            get { return (byte)(value >> ARGBAlphaShift); }
        }
        #endregion

        #region Static members
        /// <summary>
        /// Private, so outside code gets colors from FromArgb or the named fields; new Color()
        /// still compiles through the implicit struct constructor and yields value 0.
        /// </summary>
        private Color (uint val)
        {
            this.value = val;
        }

        private static uint MakeArgb(byte alpha, byte red, byte green, byte blue)
        {
            // Each byte is widened to uint before shifting, so alpha shifted by 24 stays unsigned
            // rather than becoming a negative int; << binds tighter than |, so each channel is
            // shifted first and the four are then OR'd. Example: alpha 255, red 100, green 149,
            // blue 237 give 0xFF000000 | 0x640000 | 0x9500 | 0xED = 0xFF6495ED.
            return (uint)red << ARGBRedShift | (uint)green << ARGBGreenShift | (uint)blue << ARGBBlueShift | (uint)alpha << ARGBAlphaShift;
        }

        /// <summary>
        /// Creates an instance based on the specified ARGB values.
        /// </summary>
        /// <param name="alpha">The alpha value.</param>
        /// <param name="red">The red value.</param>
        /// <param name="green">The green value.</param>
        /// <param name="blue">The blue value.</param>
        /// <returns>A value that represents the ARGB color.</returns>
        public static Color FromArgb(byte alpha, byte red, byte green, byte blue) 
        {
            // Every byte combination is valid, so there is no range check, and the result reads
            // back unchanged through A, R, G and B.
            return new Color(MakeArgb(alpha, red, green, blue));
        }

        /// <summary>
        /// Creates an opaque Color from the red, green, and blue values.
        /// </summary>
        public static Color FromArgb(byte red, byte green, byte blue)
        {
            // Fixes alpha at 255, so colors built here are fully opaque; every named color except
            // Transparent comes from this overload.
            return FromArgb(255, red, green, blue);
        }

        /// <summary>
        /// Gets the ARGB value.
        /// </summary>
        public int ToArgb()
        {
            // Reinterprets the bits as a signed int in the default unchecked context, so any color
            // with alpha 128 or more is negative: 0xFF6495ED becomes -10185235 and opaque white,
            // 0xFFFFFFFF, becomes -1.
            return (int)this.value;
        }

        public static bool operator ==(Color left, Color right)
        {
            // Compares packed values, so all four channels, alpha included, must match;
            // Transparent and default(Color) differ because Transparent's color channels are 255.
            return left.value == right.value;
        }

        public static bool operator !=(Color left, Color right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            // A null or any non-Color object, including a boxed value of another type, returns
            // false before the unboxing cast is reached.
            if (!(obj is Color))
                return false;

            Color comp = (Color)obj;

            return comp == this;
        }

        public override int GetHashCode()
        {
            // Uses the packed bits, so colors that compare equal always hash the same.
            return ToArgb();
        }

        public override string ToString()
        {
            // Formats each channel with the invariant culture, so output is the same under every
            // locale, e.g. "Color [A=255, R=100, G=149, B=237]".
            return "Color [A=" + A.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", R=" + R.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", G=" + G.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", B=" + B.ToString(System.Globalization.CultureInfo.InvariantCulture) + "]";
        }
        #endregion

        #region Public static readonly colors
        /// <summary>
        /// Named colors are created once, when the type is first initialised; each initializer
        /// depends only on constants, so their textual order does not matter.
        /// </summary>
        public static readonly Color AliceBlue = FromArgb(240, 248, 255);
        public static readonly Color AntiqueWhite = FromArgb(250, 235, 215);
        /// <summary>
        /// Aqua and Cyan share the same channels, so they compare equal and hash alike; the same
        /// holds for Fuchsia and Magenta.
        /// </summary>
        public static readonly Color Aqua = FromArgb(0, 255, 255);
        public static readonly Color Aquamarine = FromArgb(127, 255, 212);
        public static readonly Color Azure = FromArgb(240, 255, 255);
        public static readonly Color Beige = FromArgb(245, 245, 220);
        public static readonly Color Bisque = FromArgb(255, 228, 196);
        /// <summary>
        /// Black is opaque, 0xFF000000, and therefore not equal to default(Color), whose alpha is
        /// 0.
        /// </summary>
        public static readonly Color Black = FromArgb(0, 0, 0);
        public static readonly Color BlanchedAlmond = FromArgb(255, 235, 205);
        public static readonly Color Blue = FromArgb(0, 0, 255);
        public static readonly Color BlueViolet = FromArgb(138, 43, 226);
        public static readonly Color Brown = FromArgb(165, 42, 42);
        public static readonly Color BurlyWood = FromArgb(222, 184, 135);
        public static readonly Color CadetBlue = FromArgb(95, 158, 160);
        public static readonly Color Chartreuse = FromArgb(127, 255, 0);
        public static readonly Color Chocolate = FromArgb(210, 105, 30);
        public static readonly Color Coral = FromArgb(255, 127, 80);
        public static readonly Color CornflowerBlue = FromArgb(100, 149, 237);
        public static readonly Color Cornsilk = FromArgb(255, 248, 220);
        public static readonly Color Crimson = FromArgb(220, 20, 60);
        public static readonly Color Cyan = FromArgb(0, 255, 255);
        public static readonly Color DarkBlue = FromArgb(0, 0, 139);
        public static readonly Color DarkCyan = FromArgb(0, 139, 139);
        public static readonly Color DarkGoldenrod = FromArgb(184, 134, 11);
        /// <summary>
        /// DarkGray at 169 per channel is lighter than Gray at 128.
        /// </summary>
        public static readonly Color DarkGray = FromArgb(169, 169, 169);
        public static readonly Color DarkGreen = FromArgb(0, 100, 0);
        public static readonly Color DarkKhaki = FromArgb(189, 183, 107);
        public static readonly Color DarkMagenta = FromArgb(139, 0, 139);
        public static readonly Color DarkOliveGreen = FromArgb(85, 107, 47);
        public static readonly Color DarkOrange = FromArgb(255, 140, 0);
        public static readonly Color DarkOrchid = FromArgb(153, 50, 204);
        public static readonly Color DarkRed = FromArgb(139, 0, 0);
        public static readonly Color DarkSalmon = FromArgb(233, 150, 122);
        public static readonly Color DarkSeaGreen = FromArgb(143, 188, 143);
        public static readonly Color DarkSlateBlue = FromArgb(72, 61, 139);
        public static readonly Color DarkSlateGray = FromArgb(47, 79, 79);
        public static readonly Color DarkTurquoise = FromArgb(0, 206, 209);
        public static readonly Color DarkViolet = FromArgb(148, 0, 211);
        public static readonly Color DeepPink = FromArgb(255, 20, 147);
        public static readonly Color DeepSkyBlue = FromArgb(0, 191, 255);
        public static readonly Color DimGray = FromArgb(105, 105, 105);
        public static readonly Color DodgerBlue = FromArgb(30, 144, 255);
        public static readonly Color Firebrick = FromArgb(178, 34, 34);
        public static readonly Color FloralWhite = FromArgb(255, 250, 240);
        public static readonly Color ForestGreen = FromArgb(34, 139, 34);
        public static readonly Color Fuchsia = FromArgb(255, 0, 255);
        public static readonly Color Gainsboro = FromArgb(220, 220, 220);
        public static readonly Color GhostWhite = FromArgb(248, 248, 255);
        public static readonly Color Gold = FromArgb(255, 215, 0);
        public static readonly Color Goldenrod = FromArgb(218, 165, 32);
        public static readonly Color Gray = FromArgb(128, 128, 128);
        public static readonly Color Green = FromArgb(0, 128, 0);
        public static readonly Color GreenYellow = FromArgb(173, 255, 47);
        public static readonly Color Honeydew = FromArgb(240, 255, 240);
        public static readonly Color HotPink = FromArgb(255, 105, 180);
        public static readonly Color IndianRed = FromArgb(205, 92, 92);
        public static readonly Color Indigo = FromArgb(75, 0, 130);
        public static readonly Color Ivory = FromArgb(255, 255, 240);
        public static readonly Color Khaki = FromArgb(240, 230, 140);
        public static readonly Color Lavender = FromArgb(230, 230, 250);
        public static readonly Color LavenderBlush = FromArgb(255, 240, 245);
        public static readonly Color LawnGreen = FromArgb(124, 252, 0);
        public static readonly Color LemonChiffon = FromArgb(255, 250, 205);
        public static readonly Color LightBlue = FromArgb(173, 216, 230);
        public static readonly Color LightCoral = FromArgb(240, 128, 128);
        public static readonly Color LightCyan = FromArgb(224, 255, 255);
        public static readonly Color LightGoldenrodYellow = FromArgb(250, 250, 210);
        public static readonly Color LightGray = FromArgb(211, 211, 211);
        public static readonly Color LightGreen = FromArgb(144, 238, 144);
        public static readonly Color LightPink = FromArgb(255, 182, 193);
        public static readonly Color LightSalmon = FromArgb(255, 160, 122);
        public static readonly Color LightSeaGreen = FromArgb(32, 178, 170);
        public static readonly Color LightSkyBlue = FromArgb(135, 206, 250);
        public static readonly Color LightSlateGray = FromArgb(119, 136, 153);
        public static readonly Color LightSteelBlue = FromArgb(176, 196, 222);
        public static readonly Color LightYellow = FromArgb(255, 255, 224);
        public static readonly Color Lime = FromArgb(0, 255, 0);
        public static readonly Color LimeGreen = FromArgb(50, 205, 50);
        public static readonly Color Linen = FromArgb(250, 240, 230);
        public static readonly Color Magenta = FromArgb(255, 0, 255);
        public static readonly Color Maroon = FromArgb(128, 0, 0);
        public static readonly Color MediumAquamarine = FromArgb(102, 205, 170);
        public static readonly Color MediumBlue = FromArgb(0, 0, 205);
        public static readonly Color MediumOrchid = FromArgb(186, 85, 211);
        public static readonly Color MediumPurple = FromArgb(147, 112, 219);
        public static readonly Color MediumSeaGreen = FromArgb(60, 179, 113);
        public static readonly Color MediumSlateBlue = FromArgb(123, 104, 238);
        public static readonly Color MediumSpringGreen = FromArgb(0, 250, 154);
        public static readonly Color MediumTurquoise = FromArgb(72, 209, 204);
        public static readonly Color MediumVioletRed = FromArgb(199, 21, 133);
        public static readonly Color MidnightBlue = FromArgb(25, 25, 112);
        public static readonly Color MintCream = FromArgb(245, 255, 250);
        public static readonly Color MistyRose = FromArgb(255, 228, 225);
        public static readonly Color Moccasin = FromArgb(255, 228, 181);
        public static readonly Color NavajoWhite = FromArgb(255, 222, 173);
        public static readonly Color Navy = FromArgb(0, 0, 128);
        public static readonly Color OldLace = FromArgb(253, 245, 230);
        public static readonly Color Olive = FromArgb(128, 128, 0);
        public static readonly Color OliveDrab = FromArgb(107, 142, 35);
        public static readonly Color Orange = FromArgb(255, 165, 0);
        public static readonly Color OrangeRed = FromArgb(255, 69, 0);
        public static readonly Color Orchid = FromArgb(218, 112, 214);
        public static readonly Color PaleGoldenrod = FromArgb(238, 232, 170);
        public static readonly Color PaleGreen = FromArgb(152, 251, 152);
        public static readonly Color PaleTurquoise = FromArgb(175, 238, 238);
        public static readonly Color PaleVioletRed = FromArgb(219, 112, 147);
        public static readonly Color PapayaWhip = FromArgb(255, 239, 213);
        public static readonly Color PeachPuff = FromArgb(255, 218, 185);
        public static readonly Color Peru = FromArgb(205, 133, 63);
        public static readonly Color Pink = FromArgb(255, 192, 203);
        public static readonly Color Plum = FromArgb(221, 160, 221);
        public static readonly Color PowderBlue = FromArgb(176, 224, 230);
        public static readonly Color Purple = FromArgb(128, 0, 128);
        public static readonly Color Red = FromArgb(255, 0, 0);
        public static readonly Color RosyBrown = FromArgb(188, 143, 143);
        public static readonly Color RoyalBlue = FromArgb(65, 105, 225);
        public static readonly Color SaddleBrown = FromArgb(139, 69, 19);
        public static readonly Color Salmon = FromArgb(250, 128, 114);
        public static readonly Color SandyBrown = FromArgb(244, 164, 96);
        public static readonly Color SeaGreen = FromArgb(46, 139, 87);
        public static readonly Color SeaShell = FromArgb(255, 245, 238);
        public static readonly Color Sienna = FromArgb(160, 82, 45);
        public static readonly Color Silver = FromArgb(192, 192, 192);
        public static readonly Color SkyBlue = FromArgb(135, 206, 235);
        public static readonly Color SlateBlue = FromArgb(106, 90, 205);
        public static readonly Color SlateGray = FromArgb(112, 128, 144);
        public static readonly Color Snow = FromArgb(255, 250, 250);
        public static readonly Color SpringGreen = FromArgb(0, 255, 127);
        public static readonly Color SteelBlue = FromArgb(70, 130, 180);
        public static readonly Color Tan = FromArgb(210, 180, 140);
        public static readonly Color Teal = FromArgb(0, 128, 128);
        public static readonly Color Thistle = FromArgb(216, 191, 216);
        public static readonly Color Tomato = FromArgb(255, 99, 71);
        /// <summary>
        /// The only named color with alpha 0; its color channels are 255, giving 0x00FFFFFF, so
        /// ToArgb returns 16777215.
        /// </summary>
        public static readonly Color Transparent = FromArgb(0, 255, 255, 255);
        public static readonly Color Turquoise = FromArgb(64, 224, 208);
        public static readonly Color Violet = FromArgb(238, 130, 238);
        public static readonly Color Wheat = FromArgb(245, 222, 179);
        public static readonly Color White = FromArgb(255, 255, 255);
        public static readonly Color WhiteSmoke = FromArgb(245, 245, 245);
        public static readonly Color Yellow = FromArgb(255, 255, 0);
        public static readonly Color YellowGreen = FromArgb(154, 205, 50);
        #endregion
    }
}
