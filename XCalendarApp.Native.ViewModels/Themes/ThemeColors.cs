/*
 * Produces the fixed palette of named XColor values ordered by hue, so that colours of similar
 * tint sit next to each other. GetSortedColorsByHue walks the AllColors array and pairs each
 * colour with the hue that CalculateHue derives from its red, green and blue bytes. It then sorts
 * the pairs by that hue and drops the hue again. Nothing is cached or shared, since each call
 * builds a fresh array and a fresh list. Only the RGB channels enter the sort, so any alpha value
 * plays no part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XCalendarApp.Native.ViewModels.Colors;
using XCalendarApp.Common.Colors;

namespace XCalendarApp.Native.ViewModels.Themes
{
    public class ThemeColors
    {
        /// <summary>
        /// Returns a new list holding every colour of AllColors once, running from reds through
        /// yellows, greens and blues to magentas near 360 degrees. Colours whose three channels are
        /// all equal come first, for the reason given on CalculateHue.
        /// </summary>
        public static List<XColor> GetSortedColorsByHue()
        {
            List <Tuple<XColor, float>> hueAndColour = new List<Tuple<XColor, float>>();
            foreach(var col in AllColors)
            {
                float hue = CalculateHue(col.R,col.G,col.B);
                hueAndColour.Add(new Tuple<XColor, float>(col,hue));
            }

            // OrderBy is a stable sort, so colours with the same hue keep their order from
            // AllColors. Float comparison places NaN below every number, and this is what puts the
            // greys, black and white at the front.
            return hueAndColour.OrderBy(t => t.Item2).Select(t=>t.Item1).ToList();
        }

        /// <summary>
        /// Computes hue in degrees, from 0 up to below 360, with the max/min formula. The largest
        /// channel picks the branch, which gives a sector offset of 0, 2 or 4 plus a fraction
        /// between -1 and 1, and the sum is scaled by 60. Example: magenta (255, 0, 255) takes the
        /// red branch, where (0 - 255) / 255 = -1, which times 60 is -60 and wraps to 300. When all
        /// three channels are equal, Max - Min is 0, the float division is 0/0, and the result is
        /// NaN.
        /// </summary>
        static float CalculateHue(byte red, byte green, byte blue)
        {
            float Min = Math.Min(Math.Min(red, green), blue);
            float Max = Math.Max(Math.Max(red, green), blue);
            float hue = 0f;

            // Red is tested first, so a tie for the largest channel uses the red formula. Tied
            // branches give the same hue anyway: red equal to green gives 60 either way.
            if (Max == red)
            {
                hue = (green - blue) / (Max - Min);

            }
            else if (Max == green)
            {
                hue = 2f + (blue - red) / (Max - Min);

            }
            else
            {
                hue = 4f + (red - green) / (Max - Min);
            }

            hue = hue * 60;
            // Only the red branch can go below zero, and at most to -60, so a single +360 is
            // enough to bring the result into the 0 to 360 range.
            if (hue < 0) hue = hue + 360;

            return hue ;
        }

        /// <summary>
        /// Expression-bodied property, so each read allocates a new array. The order here is the
        /// order kept for equal hues in GetSortedColorsByHue.
        /// </summary>
        static XColor[] AllColors => new XColor[]
        {
            XColors.AliceBlue,
            XColors.AntiqueWhite,
            XColors.Aqua,
            XColors.Aquamarine,
            XColors.Azure,
            XColors.Beige,
            XColors.Bisque,
            XColors.Black,
            XColors.BlanchedAlmond,
            XColors.Blue,
            XColors.BlueViolet,
            XColors.Brown,
            XColors.BurlyWood,
            XColors.CadetBlue,
            XColors.Chartreuse,
            XColors.Chocolate,
            XColors.Coral,
            XColors.CornflowerBlue,
            XColors.Cornsilk,
            XColors.Crimson,
            XColors.Cyan,
            XColors.DarkBlue,
            XColors.DarkCyan,
            XColors.DarkGoldenrod,
            XColors.DarkGray,
            XColors.DarkGreen,
            XColors.DarkKhaki,
            XColors.DarkMagenta,
            XColors.DarkOliveGreen,
            XColors.DarkOrange,
            XColors.DarkOrchid,
            XColors.DarkRed,
            XColors.DarkSalmon,
            XColors.DarkSeaGreen,
            XColors.DarkSlateBlue,
            XColors.DarkSlateGray,
            XColors.DarkTurquoise,
            XColors.DarkViolet,
            XColors.DeepPink,
            XColors.DeepSkyBlue,
            XColors.DimGray,
            XColors.DodgerBlue,
            XColors.Firebrick,
            XColors.FloralWhite,
            XColors.ForestGreen,
            XColors.Fuchsia,
            XColors.Gainsboro,
            XColors.GhostWhite,
            XColors.Gold,
            XColors.Goldenrod,
            XColors.Gray,
            XColors.Green,
            XColors.GreenYellow,
            XColors.Honeydew,
            XColors.HotPink,
            XColors.IndianRed,
            XColors.Indigo,
            XColors.Ivory,
            XColors.Khaki,
            XColors.Lavender,
            XColors.LavenderBlush,
            XColors.LawnGreen,
            XColors.LemonChiffon,
            XColors.LightBlue,
            XColors.LightCoral,
            XColors.LightCyan,
            XColors.LightGoldenrodYellow,
            XColors.LightGray,
            XColors.LightGreen,
            XColors.LightPink,
            XColors.LightSalmon,
            XColors.LightSeaGreen,
            XColors.LightSkyBlue,
            XColors.LightSlateGray,
            XColors.LightSteelBlue,
            XColors.LightYellow,
            XColors.Lime,
            XColors.LimeGreen,
            XColors.Linen,
            XColors.Magenta,
            XColors.Maroon,
            XColors.MediumAquamarine,
            XColors.MediumBlue,
            XColors.MediumOrchid,
            XColors.MediumPurple,
            XColors.MediumSeaGreen,
            XColors.MediumSlateBlue,
            XColors.MediumSpringGreen,
            XColors.MediumTurquoise,
            XColors.MediumVioletRed,
            XColors.MidnightBlue,
            XColors.MintCream,
            XColors.MistyRose,
            XColors.Moccasin,
            XColors.NavajoWhite,
            XColors.Navy,
            XColors.OldLace,
            XColors.Olive,
            XColors.OliveDrab,
            XColors.Orange,
            XColors.OrangeRed,
            XColors.Orchid,
            XColors.PaleGoldenrod,
            XColors.PaleGreen,
            XColors.PaleTurquoise,
            XColors.PaleVioletRed,
            XColors.PapayaWhip,
            XColors.PeachPuff,
            XColors.Peru,
            XColors.Pink,
            XColors.Plum,
            XColors.PowderBlue,
            XColors.Purple,
            XColors.Red,
            XColors.RosyBrown,
            XColors.RoyalBlue,
            XColors.SaddleBrown,
            XColors.Salmon,
            XColors.SandyBrown,
            XColors.SeaGreen,
            XColors.SeaShell,
            XColors.Sienna,
            XColors.Silver,
            XColors.SkyBlue,
            XColors.SlateBlue,
            XColors.SlateGray,
            XColors.Snow,
            XColors.SpringGreen,
            XColors.SteelBlue,
            XColors.Tan,
            XColors.Teal,
            XColors.Thistle,
            XColors.Tomato,
            XColors.Transparent,
            XColors.Turquoise,
            XColors.Violet,
            XColors.Wheat,
            XColors.White,
            XColors.WhiteSmoke,
            XColors.Yellow,
            XColors.YellowGreen,
            XColors.DarkThemeBlack,
            XColors.DarkThemeBlackSecondary

        };

    }
}
