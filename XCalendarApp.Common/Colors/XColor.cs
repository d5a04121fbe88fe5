/*
 * Immutable ARGB colour kept both as a packed int and as hex text. The string constructor parses
 * hex and unpacks the channels, while the byte constructors pack the channels and render the hex.
 * Equality and hashing use only the packed int.
 */
using System;

namespace XCalendarApp.Common.Colors
{
  public struct XColor
  {
    public byte A { get; private set; }
    public byte B { get; private set; }
    public byte G { get; private set; }
    public byte R { get; private set; }
    public int IntValue { get; private set; }
    public string Value { get; private set; }
    public XColor(string str)
    {
      Value = str;
      // Eight hex digits fit by wrapping into a negative int, e.g. "FF336699" gives A 255, R 0x33,
      // G 0x66, B 0x99; a leading '#' makes Parse throw.
      IntValue = Int32.Parse(str, System.Globalization.NumberStyles.HexNumber);
      A = (byte)((IntValue & 0xFF000000) >> 24);
      R = (byte)((IntValue & 0xFF0000) >> 16);
      G = (byte)((IntValue & 0xFF00) >> 8);
      B = (byte)((IntValue & 0xFF) >> 0);
    }

    public XColor(byte r, byte g, byte b) : this(255, r, g, b)
    {
    }

    public XColor(byte a, byte r, byte g, byte b)
    {
      A = a;
      R = r;
      G = g;
      B = b;
      IntValue = (((a << 24) + (r << 16) + (g << 8) + b));
      // "X" drops leading zeros, e.g. alpha 0, G 0x12, B 0x34 gives "1234", so Value can differ
      // from the text an equal colour was parsed from.
      Value = IntValue.ToString("X");
    }

    public XColor WithAlpha(byte alpha) 
      {
      return new XColor(alpha, R, G, B);
      }
    
    public static XColor FromArgb(byte a, byte r, byte g, byte b)
    {
      return new XColor(a, r, g, b);
    }

    public static bool operator ==(XColor color1, XColor color2)
    {
      return color1.Equals(color2);
    }

    public static bool operator !=(XColor color1, XColor color2)
    {
      return !color1.Equals(color2);
    }

    public override bool Equals(object obj)
    {
      // Equal when the ARGB values match, whatever text the colour was built from.
      return obj is XColor other && other.IntValue == IntValue;
    }

    public override int GetHashCode()
    {
      return IntValue;
    }

    public override string ToString()
    {
      return Value;
    }
  }
}
