/*
 * Maps numeric color IDs to colors and back for the palette currently chosen in application
 * settings. Two static tables, one per palette, hold the same 35 IDs (1 to 24 and 101 to 111),
 * each built once from hex strings through FromHexString. Every lookup goes through mColors, which
 * rereads the setting on each access, so a palette switch takes effect on the next call without
 * any reset. GetColor and GetColorID are inverses only for colors taken from the active palette; a
 * color from the other table may not be found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraneLin.Apps.Common.Drawing;
using BraneLin.Apps.Common.Extensions;
using XCalendarApp.Common.Settings;

namespace XCalendarApp.ViewModels.Colors;
public class CalendarColors
{
    /// <summary>
    /// Classic palette; its keys must stay in step with modernColors so every ID resolves under
    /// either palette.
    /// </summary>
    private static Dictionary<int, Color> classicColors = new Dictionary<int, Color>()
    {
        {1, "FFAC725E".FromHexString() },
        {2, "FFD06B64".FromHexString() },
        {3, "FFDC2127".FromHexString() },
        {4, "FFFA573C".FromHexString() },
        {5, "FFFF7537".FromHexString() },
        {6, "FFFFAD46".FromHexString() },
        {7, "FF42D692".FromHexString() },
        {8, "FF16A765".FromHexString() },
        {9, "FFB3DC6C".FromHexString() },
        {10, "FF7BD148".FromHexString() },
        {11, "FFFBE983".FromHexString() },
        {12, "FFFAD165".FromHexString() },
        {13, "FF92E1C0".FromHexString() },
        {14, "FF9FE1E7".FromHexString() },
        {15, "FF9FC6E7".FromHexString() },
        {16, "FF0077FF".FromHexString() },
        {17, "FF9A9CFF".FromHexString() },
        {18, "FFB99AFF".FromHexString() },
        {19, "FFC2C2C2".FromHexString() },
        {20, "FFCABDBF".FromHexString() },
        {21, "FFCCA6AC".FromHexString() },
        {22, "FFF691B2".FromHexString() },
        {23, "FFCD74E6".FromHexString() },
        {24, "FFA47AE2".FromHexString() },

        {101, "FF007fff".FromHexString() },
        {102, "FF778899".FromHexString() },
        {103, "FF00c0c0".FromHexString() },
        {104, "FF00e0e0".FromHexString() },
        {105, "FF32CD32".FromHexString() },
        {106, "FFffd700".FromHexString() },
        {107, "FFffcb9c".FromHexString() },
        {108, "FFFF69B4".FromHexString() },
        {109, "FFFF0000".FromHexString() },
        {110, "FFFF00FF".FromHexString() },
        {111, "FF808080".FromHexString() }
    };

    /// <summary>
    /// Modern palette, keyed like classicColors; several entries above 100 repeat a value from 1 to
    /// 24, for example 16 and 101.
    /// </summary>
    private static Dictionary<int, Color> modernColors = new Dictionary<int, Color>()
    {
        {1, "FF795548".FromHexString() },
        {2, "FFE67C73".FromHexString() },
        {3, "FFD50000".FromHexString() },
        {4, "FFF4511E".FromHexString() },
        {5, "FFEF6C00".FromHexString() },
        {6, "FFF09300".FromHexString() },
        {7, "FF009688".FromHexString() },
        {8, "FF0B8043".FromHexString() },
        {9, "FF7CB342".FromHexString() },
        {10, "FFC0CA33".FromHexString() },
        {11, "FFE4C441".FromHexString() },
        {12, "FFF6BF26".FromHexString() },
        {13, "FF33B679".FromHexString() },
        {14, "FF039BE5".FromHexString() },
        {15, "FF4285F4".FromHexString() },
        {16, "FF3F51B5".FromHexString() },
        {17, "FF7986CB".FromHexString() },
        {18, "FFB39DDB".FromHexString() },
        {19, "FF616161".FromHexString() },
        {20, "FFA79B8E".FromHexString() },
        {21, "FFAD1457".FromHexString() },
        {22, "FFD81B60".FromHexString() },
        {23, "FF8E24AA".FromHexString() },
        {24, "FF9E69AF".FromHexString() },

        {101, "FF3F51B5".FromHexString() },
        {102, "FF7B86CD".FromHexString() },
        {103, "FF039BE5".FromHexString() },
        {104, "FF33B679".FromHexString() },
        {105, "FF0B8043".FromHexString() },
        {106, "FFF6BF26".FromHexString() },
        {107, "FFF4511E".FromHexString() },
        {108, "FFE67C73".FromHexString() },
        {109, "FFD50000".FromHexString() },
        {110, "FF8E24AA".FromHexString() },
        {111, "FF616161".FromHexString() }
    };

    private static Dictionary<int, Color> mColors
    {
        get
        {
            // ColorPalette Classic selects classicColors; any other value falls through to
            // modernColors.
            return (ApplicationSettings.Instance.ColorPalette == ColorPaletteType.Classic) ? classicColors : modernColors;
        }
    }


    public static Color GetColor(int colorID)
    {
        // IDs outside the table, such as 0, 25 or 112, throw ArgumentException instead of
        // returning a default color.
        if (mColors.TryGetValue(colorID, out Color color))
            return color;
        else
            throw new ArgumentException("Ongeldig colorID opgegeven");
    }

    public static int GetColorID(Color color)
    {
        // The ContainsValue check guarantees First finds a match; a miss throws a plain Exception
        // rather than ArgumentException.
        if (mColors.ContainsValue(color))
        {
            // Linear reverse search comparing with Color's == operator; where values repeat, as in
            // the modern table, the key returned is whichever the dictionary enumerates first.
            return mColors.Where(kvp => kvp.Value == color).First().Key;
        }
        else
        {
            throw new Exception("Unknown color");
        }
    }
}
