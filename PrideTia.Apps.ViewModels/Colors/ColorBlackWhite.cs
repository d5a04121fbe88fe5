/*
 * Two-value black-or-white choice and its conversion to a drawing Color.
 */
using BraneLin.Apps.Common.Drawing;

namespace PrideTia.Apps.ViewModels.Colors;

public enum ColorBlackWhite
{
    White = 0,
    Black = 1,
}

public static class ColorBlackWhiteExtensions
{
    public static Color ToColor(this ColorBlackWhite colorBlackWhite)
    {
        switch (colorBlackWhite)
        {
            case ColorBlackWhite.White:
                return Color.White;
            // Any value other than White, including an undefined cast value, maps to Black.
            default:
                return Color.Black;
        }
    }
}
