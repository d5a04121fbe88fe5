/*
 * Provides a fixed palette of standard named colors plus a few app-specific ones, ordered by hue
 * for display. GetSortedColorsByHue computes each color's hue from its red, green and blue bytes,
 * pairs the hue with the color and sorts the pairs in ascending order. Alpha is ignored, so a
 * transparent entry sorts by its RGB values alone. The palette property builds a new array on
 * every read.
 */
using System.Collections.Generic;
using System.Linq;
using BraneLin.Apps.Common.Drawing;
using PrideTia.Apps.ViewModels.Colors;

namespace PrideTia.Apps.ViewModels.Themes;

public class ThemeColors
{
    /// <summary>
    /// OrderBy is a stable sort, so colors with equal hue keep the order they have in AllColors.
    /// Each call returns a new list.
    /// </summary>
    public static List<Color> GetSortedColorsByHue()
    {
        List<(Color color, float hue)> colorsWithHue = new List<(Color color, float hue)>();

        foreach (Color color in AllColors)
        {
            float hue = CalculateHue(color.R, color.G, color.B);
            colorsWithHue.Add((color, hue));
        }
        
        return colorsWithHue.OrderBy(t => t.hue).Select(t => t.color).ToList();
    }

    // Method to calculate hue from RGB
    private static float CalculateHue(byte red, byte green, byte blue)
    {
        // min and max are floats, so each division below is a floating-point division. green -
        // blue is an int, but dividing it by a float keeps the fraction.
        float min = System.Math.Min(System.Math.Min(red, green), blue);
        float max = System.Math.Max(System.Math.Max(red, green), blue);
        float hue = 0f;

        // The largest channel picks the sector: red gives -1..1, green 1..3 and blue 3..5, before
        // scaling by 60. Ties go to the first matching check, so yellow (255, 255, 0) takes the
        // red branch: (255 - 0) / 255 = 1, which gives 60 degrees. Example: (39, 117, 236) has
        // blue largest, so 4 + (39 - 117) / (236 - 39) = 3.604, which gives about 216.2 degrees.
        if (max == red)
            hue = (green - blue) / (max - min);
        else if (max == green)
            hue = 2f + (blue - red) / (max - min);
        else
            hue = 4f + (red - green) / (max - min);

        hue *= 60f;
        // Only the red sector can go negative, and adding 360 keeps the result within 0..360. For
        // example, (255, 0, 128) gives (0 - 128) / 255 = -0.502, which is -30.1 after scaling and
        // is stored as 329.9.
        if (hue < 0) hue += 360;

        return hue;
    }
    
    /// <summary>
    /// The named colors are listed alphabetically, with one custom RGB entry first and two XColors
    /// theme entries last. This order only decides ties in hue after sorting. Every get allocates a
    /// new array.
    /// </summary>
    private static Color[] AllColors
    {
        get
        {
            return
            [
                Color.FromArgb(39, 117, 236),
                Color.AliceBlue,
                Color.AntiqueWhite,
                Color.Aqua,
                Color.Aquamarine,
                Color.Azure,
                Color.Beige,
                Color.Bisque,
                Color.Black,
                Color.BlanchedAlmond,
                Color.Blue,
                Color.BlueViolet,
                Color.Brown,
                Color.BurlyWood,
                Color.CadetBlue,
                Color.Chartreuse,
                Color.Chocolate,
                Color.Coral,
                Color.CornflowerBlue,
                Color.Cornsilk,
                Color.Crimson,
                Color.Cyan,
                Color.DarkBlue,
                Color.DarkCyan,
                Color.DarkGoldenrod,
                Color.DarkGray,
                Color.DarkGreen,
                Color.DarkKhaki,
                Color.DarkMagenta,
                Color.DarkOliveGreen,
                Color.DarkOrange,
                Color.DarkOrchid,
                Color.DarkRed,
                Color.DarkSalmon,
                Color.DarkSeaGreen,
                Color.DarkSlateBlue,
                Color.DarkSlateGray,
                Color.DarkTurquoise,
                Color.DarkViolet,
                Color.DeepPink,
                Color.DeepSkyBlue,
                Color.DimGray,
                Color.DodgerBlue,
                Color.Firebrick,
                Color.FloralWhite,
                Color.ForestGreen,
                Color.Fuchsia,
                Color.Gainsboro,
                Color.GhostWhite,
                Color.Gold,
                Color.Goldenrod,
                Color.Gray,
                Color.Green,
                Color.GreenYellow,
                Color.Honeydew,
                Color.HotPink,
                Color.IndianRed,
                Color.Indigo,
                Color.Ivory,
                Color.Khaki,
                Color.Lavender,
                Color.LavenderBlush,
                Color.LawnGreen,
                Color.LemonChiffon,
                Color.LightBlue,
                Color.LightCoral,
                Color.LightCyan,
                Color.LightGoldenrodYellow,
                Color.LightGray,
                Color.LightGreen,
                Color.LightPink,
                Color.LightSalmon,
                Color.LightSeaGreen,
                Color.LightSkyBlue,
                Color.LightSlateGray,
                Color.LightSteelBlue,
                Color.LightYellow,
                Color.Lime,
                Color.LimeGreen,
                Color.Linen,
                Color.Magenta,
                Color.Maroon,
                Color.MediumAquamarine,
                Color.MediumBlue,
                Color.MediumOrchid,
                Color.MediumPurple,
                Color.MediumSeaGreen,
                Color.MediumSlateBlue,
                Color.MediumSpringGreen,
                Color.MediumTurquoise,
                Color.MediumVioletRed,
                Color.MidnightBlue,
                Color.MintCream,
                Color.MistyRose,
                Color.Moccasin,
                Color.NavajoWhite,
                Color.Navy,
                Color.OldLace,
                Color.Olive,
                Color.OliveDrab,
                Color.Orange,
                Color.OrangeRed,
                Color.Orchid,
                Color.PaleGoldenrod,
                Color.PaleGreen,
                Color.PaleTurquoise,
                Color.PaleVioletRed,
                Color.PapayaWhip,
                Color.PeachPuff,
                Color.Peru,
                Color.Pink,
                Color.Plum,
                Color.PowderBlue,
                Color.Purple,
                Color.Red,
                Color.RosyBrown,
                Color.RoyalBlue,
                Color.SaddleBrown,
                Color.Salmon,
                Color.SandyBrown,
                Color.SeaGreen,
                Color.SeaShell,
                Color.Sienna,
                Color.Silver,
                Color.SkyBlue,
                Color.SlateBlue,
                Color.SlateGray,
                Color.Snow,
                Color.SpringGreen,
                Color.SteelBlue,
                Color.Tan,
                Color.Teal,
                Color.Thistle,
                Color.Tomato,
                Color.Transparent,
                Color.Turquoise,
                Color.Violet,
                Color.Wheat,
                Color.White,
                Color.WhiteSmoke,
                Color.Yellow,
                Color.YellowGreen,
                XColors.DarkThemeBlack,
                XColors.DarkThemeBlackSecondary,
            ];
        }
    }
}
