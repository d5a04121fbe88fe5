// Stands in for Mono.Android's Android.Graphics.Color: an ARGB colour value.
using System.Globalization;

namespace Android.Graphics
{
    public struct Color : IEquatable<Color>
    {
        private readonly int _argb;

        public Color(int argb) { _argb = argb; }

        public Color(int r, int g, int b) : this(r, g, b, 255) { }

        public Color(int r, int g, int b, int a) { _argb = ((a & 0xff) << 24) | ((r & 0xff) << 16) | ((g & 0xff) << 8) | (b & 0xff); }

        public byte A => (byte)(_argb >> 24);
        public byte R => (byte)(_argb >> 16);
        public byte G => (byte)(_argb >> 8);
        public byte B => (byte)_argb;

        public int ToArgb() => _argb;

        public static Color Black => new Color(unchecked((int)0xff000000));
        public static Color Red => new Color(unchecked((int)0xffff0000));
        public static Color Transparent => new Color(0);
        public static Color White => new Color(unchecked((int)0xffffffff));

        private static readonly Dictionary<string, int> _names = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
        {
            ["black"] = unchecked((int)0xff000000), ["darkgray"] = unchecked((int)0xff444444), ["gray"] = unchecked((int)0xff888888),
            ["lightgray"] = unchecked((int)0xffcccccc), ["white"] = unchecked((int)0xffffffff), ["red"] = unchecked((int)0xffff0000),
            ["green"] = unchecked((int)0xff00ff00), ["blue"] = unchecked((int)0xff0000ff), ["yellow"] = unchecked((int)0xffffff00),
            ["cyan"] = unchecked((int)0xff00ffff), ["magenta"] = unchecked((int)0xffff00ff), ["transparent"] = 0
        };

        /// <summary>#RRGGBB, #AARRGGBB or one of Android's colour names; anything else throws ArgumentException.</summary>
        public static Color ParseColor(string colorString)
        {
            if (colorString != null && colorString.StartsWith("#", StringComparison.Ordinal)
                && (colorString.Length == 7 || colorString.Length == 9)
                && uint.TryParse(colorString.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var value))
            {
                if (colorString.Length == 7) value |= 0xff000000;
                return new Color(unchecked((int)value));
            }
            // Android also knows names such as grey, aqua, navy and teal; here those throw.
            if (colorString != null && _names.TryGetValue(colorString, out var named)) return new Color(named);
            throw new ArgumentException("Unknown color");
        }

        public static implicit operator int(Color color) => color._argb;

        public bool Equals(Color other) => other._argb == _argb;
        public override bool Equals(object obj) => obj is Color c && Equals(c);
        public override int GetHashCode() => _argb;
        public static bool operator ==(Color a, Color b) => a._argb == b._argb;
        public static bool operator !=(Color a, Color b) => a._argb != b._argb;

        public override string ToString() => "#" + ((uint)_argb).ToString("x8");
    }
}
