/*
 * Maps numeric color IDs to XColor values in two palettes, classic and modern, which share the
 * same ID set (1–24 and 101–111). mColors picks one palette from the application settings on every
 * access. As a result, GetColor and GetColorID always work against the palette selected at that
 * moment, and changing the setting changes their results with no reset. GetColor turns an ID into
 * a color, GetColorID goes the other way, and both throw when the lookup fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XCalendarApp.Common.Colors;
using XCalendarApp.Common.Settings;

namespace XCalendarApp.Native.ViewModels.Colors
{
	public class CalendarColors
	{
		/// <summary>
		/// Classic palette; its keys must match those of modernColors so that a stored ID stays
		/// valid after the palette setting changes.
		/// </summary>
		private static Dictionary<int, XColor> classicColors = new Dictionary<int, XColor>()
		{
			{ 1, new XColor("FFAC725E") },
			{ 2, new XColor("FFD06B64") },
			{ 3, new XColor("FFDC2127") },
			{ 4, new XColor("FFFA573C") },
			{ 5, new XColor("FFFF7537") },
			{ 6, new XColor("FFFFAD46") },
			{ 7, new XColor("FF42D692") },
			{ 8, new XColor("FF16A765") },
			{ 9, new XColor("FFB3DC6C") },
			{ 10, new XColor("FF7BD148") },
			{ 11, new XColor("FFFBE983") },
			{ 12, new XColor("FFFAD165") },
			{ 13, new XColor("FF92E1C0") },
			{ 14, new XColor("FF9FE1E7") },
			{ 15, new XColor("FF9FC6E7") },
			{ 16, new XColor("FF0077FF") },
			{ 17, new XColor("FF9A9CFF") },
			{ 18, new XColor("FFB99AFF") },
			{ 19, new XColor("FFC2C2C2") },
			{ 20, new XColor("FFCABDBF") },
			{ 21, new XColor("FFCCA6AC") },
			{ 22, new XColor("FFF691B2") },
			{ 23, new XColor("FFCD74E6") },
			{ 24, new XColor("FFA47AE2") },
			{ 101, new XColor("FF007fff") },
			{ 102, new XColor("FF778899") },
			{ 103, new XColor("FF00c0c0") },
			{ 104, new XColor("FF00e0e0") },
			{ 105, new XColor("FF32CD32") },
			{ 106, new XColor("FFffd700") },
			{ 107, new XColor("FFffcb9c") },
			{ 108, new XColor("FFFF69B4") },
			{ 109, new XColor("FFFF0000") },
			{ 110, new XColor("FFFF00FF") },
			{ 111, new XColor("FF808080") }
		};

		/// <summary>
		/// Modern palette; some values appear twice, for example IDs 16 and 101 hold the same
		/// color, which affects the reverse lookup in GetColorID.
		/// </summary>
		private static Dictionary<int, XColor> modernColors = new Dictionary<int, XColor>()
		{
			{ 1, new XColor("FF795548") }, //	Chocolate
			{ 2, new XColor("FFE67C73") }, //	Tomato
			{ 3, new XColor("FFD50000") }, //	Cherry tomato
			{ 4, new XColor("FFF4511E") }, //	Carrot
			{ 5, new XColor("FFEF6C00") }, //	Wokka
			{ 6, new XColor("FFF09300") }, //	Marigold
			{ 7, new XColor("FF009688") }, //	Teal
			{ 8, new XColor("FF0B8043") }, //	Sage
			{ 9, new XColor("FF7CB342") }, //	Olive
			{ 10, new XColor("FFC0CA33")}, //	Lime
			{ 11, new XColor("FFE4C441") }, //	Butter
			{ 12, new XColor("FFF6BF26") }, //	Banana
			{ 13, new XColor("FF33B679") }, //	Basil
			{ 14, new XColor("FF039BE5") }, //	Peacock
			{ 15, new XColor("FF4285F4") }, //	Cerulean
			{ 16, new XColor("FF3F51B5") }, //	Blueberry
			{ 17, new XColor("FF7986CB") }, //	Lavender
			{ 18, new XColor("FFB39DDB") }, //	Plum
			{ 19, new XColor("FF616161") }, //	Graphite
			{ 20, new XColor("FFA79B8E") }, //	Birch
			{ 21, new XColor("FFAD1457") }, //	Cocoa
			{ 22, new XColor("FFD81B60") }, //	Flamingo
			{ 23, new XColor("FF8E24AA") }, //	Grape
			{ 24, new XColor("FF9E69AF") }, //	Prairie Clover
			{ 101, new XColor("FF3F51B5") }, //	Blueberry
			{ 102, new XColor("FF7B86CD") }, //	Iris
			{ 103, new XColor("FF039BE5") }, //	Peacock
			{ 104, new XColor("FF33B679") }, //	Basil
			{ 105, new XColor("FF0B8043") }, //	Sage
			{ 106, new XColor("FFF6BF26") }, //	Banana
			{ 107, new XColor("FFF4511E") }, //	Carrot
			{ 108, new XColor("FFE67C73") }, //	Tomato
			{ 109, new XColor("FFD50000") }, //	Cherry tomato
			{ 110, new XColor("FF8E24AA") }, //	Grape
			{ 111, new XColor("FF616161") }  //	Graphite
		};

		/// <summary>
		/// Evaluated on each call: Classic returns classicColors, and any other ColorPalette value
		/// returns modernColors.
		/// </summary>
		private static Dictionary<int, XColor> mColors
		{
			get
			{
				if (ApplicationSettings.Instance.ColorPalette == ColorPaletteType.Classic)
				{
					return classicColors;
				}
				else
				{
					return modernColors;
				}
			}
		}

		/// <summary>
		/// Throws ArgumentException for any ID outside the active palette's keys, such as 0 or 25,
		/// rather than returning a default color.
		/// </summary>
		public static XColor GetColor(int colorID)
		{
			XColor result;
			if (!mColors.TryGetValue(colorID, out result))
			{
				throw new ArgumentException("Ongeldig colorID opgegeven");
			}

			return result;
		}

		/// <summary>
		/// Reverse lookup that scans every entry and throws for a color not in the active palette.
		/// When a color is stored under two IDs, as with 16 and 101 in the modern palette, the
		/// first match in enumeration order wins, so the ID returned need not be the one the color
		/// was fetched with.
		/// </summary>
		public static int GetColorID(XColor color)
		{
			if (mColors.ContainsValue(color))
			{
				return mColors.Where(kvp => kvp.Value == color).First().Key;
			}
			else
			{
				throw new Exception("Unknown color");
			}
		}
	}
}
