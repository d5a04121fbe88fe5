using XCalendarApp.Common.Colors;

namespace XCalendarApp.Native.ViewModels.Colors
{
    /// <summary>
    /// Palette of named colors shared by the view models. Every field is static readonly, so each
    /// name always refers to the same instance.
    /// </summary>
    public sealed class XColors
    {
        /// <summary>
        /// Built from a hex string rather than separate bytes like most entries below, so its
        /// channel layout depends on how XColor parses strings.
        /// </summary>
        public static readonly XColor DallaLinBlue = new XColor("ff2775ec");
        /// <summary>
        /// Dark-mode counterpart of DallaLinBlue. Change the two together so light and dark
        /// themes stay matched.
        /// </summary>
        public static readonly XColor DallaLinBlueForDarkMode = new XColor("FF6FA3FF");

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFF0F8FF.
        /// </summary>
        public static readonly XColor AliceBlue = new XColor((byte)240, (byte)248, (byte)255);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFFAEBD7.
        /// </summary>
        public static readonly XColor AntiqueWhite = new XColor((byte)250, (byte)235, (byte)215);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF00FFFF.
        /// </summary>
        public static readonly XColor Aqua = new XColor((byte)0, (byte)255, (byte)255);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF7FFFD4.
        /// </summary>
        public static readonly XColor Aquamarine = new XColor((byte)127, (byte)255, (byte)212);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFF0FFFF.
        /// </summary>
        public static readonly XColor Azure = new XColor((byte)240, (byte)255, (byte)255);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFF5F5DC.
        /// </summary>
        public static readonly XColor Beige = new XColor((byte)245, (byte)245, (byte)220);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFFFE4C4.
        /// </summary>
        public static readonly XColor Bisque = new XColor((byte)255, (byte)228, (byte)196);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF000000.
        /// </summary>
        public static readonly XColor Black = new XColor((byte)0, (byte)0, (byte)0);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFFFEBCD.
        /// </summary>
        public static readonly XColor BlanchedAlmond = new XColor((byte)255, (byte)235, (byte)205);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF0000FF.
        /// </summary>
        public static readonly XColor Blue = new XColor((byte)0, (byte)0, (byte)255);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF8A2BE2.
        /// </summary>
        public static readonly XColor BlueViolet = new XColor((byte)138, (byte)43, (byte)226);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFA52A2A.
        /// </summary>
        public static readonly XColor Brown = new XColor((byte)165, (byte)42, (byte)42);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFDEB887.
        /// </summary>
        public static readonly XColor BurlyWood = new XColor((byte)222, (byte)184, (byte)135);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF5F9EA0.
        /// </summary>
        public static readonly XColor CadetBlue = new XColor((byte)95, (byte)158, (byte)160);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF7FFF00.
        /// </summary>
        public static readonly XColor Chartreuse = new XColor((byte)127, (byte)255, (byte)0);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFD2691E.
        /// </summary>
        public static readonly XColor Chocolate = new XColor((byte)210, (byte)105, (byte)30);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFFF7F50.
        /// </summary>
        public static readonly XColor Coral = new XColor((byte)255, (byte)127, (byte)80);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF6495ED.
        /// </summary>
        public static readonly XColor CornflowerBlue = new XColor((byte)100, (byte)149, (byte)237);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFFFF8DC.
        /// </summary>
        public static readonly XColor Cornsilk = new XColor((byte)255, (byte)248, (byte)220);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFDC143C.
        /// </summary>
        public static readonly XColor Crimson = new XColor((byte)220, (byte)20, (byte)60);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF00FFFF.
        /// </summary>
        public static readonly XColor Cyan = new XColor((byte)0, (byte)255, (byte)255);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF00008B.
        /// </summary>
        public static readonly XColor DarkBlue = new XColor((byte)0, (byte)0, (byte)139);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF008B8B.
        /// </summary>
        public static readonly XColor DarkCyan = new XColor((byte)0, (byte)139, (byte)139);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFB8860B.
        /// </summary>
        public static readonly XColor DarkGoldenrod = new XColor((byte)184, (byte)134, (byte)11);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFA9A9A9.
        /// </summary>
        public static readonly XColor DarkGray = new XColor((byte)169, (byte)169, (byte)169);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF006400.
        /// </summary>
        public static readonly XColor DarkGreen = new XColor((byte)0, (byte)100, (byte)0);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFBDB76B.
        /// </summary>
        public static readonly XColor DarkKhaki = new XColor((byte)189, (byte)183, (byte)107);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF8B008B.
        /// </summary>
        public static readonly XColor DarkMagenta = new XColor((byte)139, (byte)0, (byte)139);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF556B2F.
        /// </summary>
        public static readonly XColor DarkOliveGreen = new XColor((byte)85, (byte)107, (byte)47);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFFF8C00.
        /// </summary>
        public static readonly XColor DarkOrange = new XColor((byte)255, (byte)140, (byte)0);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF9932CC.
        /// </summary>
        public static readonly XColor DarkOrchid = new XColor((byte)153, (byte)50, (byte)204);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF8B0000.
        /// </summary>
        public static readonly XColor DarkRed = new XColor((byte)139, (byte)0, (byte)0);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFE9967A.
        /// </summary>
        public static readonly XColor DarkSalmon = new XColor((byte)233, (byte)150, (byte)122);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF8FBC8F.
        /// </summary>
        public static readonly XColor DarkSeaGreen = new XColor((byte)143, (byte)188, (byte)143);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF483D8B.
        /// </summary>
        public static readonly XColor DarkSlateBlue = new XColor((byte)72, (byte)61, (byte)139);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF2F4F4F.
        /// </summary>
        public static readonly XColor DarkSlateGray = new XColor((byte)47, (byte)79, (byte)79);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF00CED1.
        /// </summary>
        public static readonly XColor DarkTurquoise = new XColor((byte)0, (byte)206, (byte)209);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF9400D3.
        /// </summary>
        public static readonly XColor DarkViolet = new XColor((byte)148, (byte)0, (byte)211);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFFF1493.
        /// </summary>
        public static readonly XColor DeepPink = new XColor((byte)255, (byte)20, (byte)147);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF00BFFF.
        /// </summary>
        public static readonly XColor DeepSkyBlue = new XColor((byte)0, (byte)191, (byte)255);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF696969.
        /// </summary>
        public static readonly XColor DimGray = new XColor((byte)105, (byte)105, (byte)105);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF1E90FF.
        /// </summary>
        public static readonly XColor DodgerBlue = new XColor((byte)30, (byte)144, (byte)255);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFB22222.
        /// </summary>
        public static readonly XColor Firebrick = new XColor((byte)178, (byte)34, (byte)34);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFFFFAF0.
        /// </summary>
        public static readonly XColor FloralWhite = new XColor((byte)255, (byte)250, (byte)240);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF228B22.
        /// </summary>
        public static readonly XColor ForestGreen = new XColor((byte)34, (byte)139, (byte)34);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFFF00FF.
        /// </summary>
        public static readonly XColor Fuchsia = new XColor((byte)255, (byte)0, (byte)255);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFDCDCDC.
        /// </summary>
        public static readonly XColor Gainsboro = new XColor((byte)220, (byte)220, (byte)220);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFF8F8FF.
        /// </summary>
        public static readonly XColor GhostWhite = new XColor((byte)248, (byte)248, (byte)255);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFFFD700.
        /// </summary>
        public static readonly XColor Gold = new XColor((byte)255, (byte)215, (byte)0);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFDAA520.
        /// </summary>
        public static readonly XColor Goldenrod = new XColor((byte)218, (byte)165, (byte)32);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF808080.
        /// </summary>
        public static readonly XColor Gray = new XColor((byte)128, (byte)128, (byte)128);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF008000.
        /// </summary>
        public static readonly XColor Green = new XColor((byte)0, (byte)128, (byte)0);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFADFF2F.
        /// </summary>
        public static readonly XColor GreenYellow = new XColor((byte)173, (byte)255, (byte)47);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFF0FFF0.
        /// </summary>
        public static readonly XColor Honeydew = new XColor((byte)240, (byte)255, (byte)240);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFFF69B4.
        /// </summary>
        public static readonly XColor HotPink = new XColor((byte)255, (byte)105, (byte)180);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFCD5C5C.
        /// </summary>
        public static readonly XColor IndianRed = new XColor((byte)205, (byte)92, (byte)92);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF4B0082.
        /// </summary>
        public static readonly XColor Indigo = new XColor((byte)75, (byte)0, (byte)130);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFFFFFF0.
        /// </summary>
        public static readonly XColor Ivory = new XColor((byte)255, (byte)255, (byte)240);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFF0E68C.
        /// </summary>
        public static readonly XColor Khaki = new XColor((byte)240, (byte)230, (byte)140);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFE6E6FA.
        /// </summary>
        public static readonly XColor Lavender = new XColor((byte)230, (byte)230, (byte)250);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFFFF0F5.
        /// </summary>
        public static readonly XColor LavenderBlush = new XColor((byte)255, (byte)240, (byte)245);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF7CFC00.
        /// </summary>
        public static readonly XColor LawnGreen = new XColor((byte)124, (byte)252, (byte)0);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFFFFACD.
        /// </summary>
        public static readonly XColor LemonChiffon = new XColor((byte)255, (byte)250, (byte)205);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFADD8E6.
        /// </summary>
        public static readonly XColor LightBlue = new XColor((byte)173, (byte)216, (byte)230);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFF08080.
        /// </summary>
        public static readonly XColor LightCoral = new XColor((byte)240, (byte)128, (byte)128);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFE0FFFF.
        /// </summary>
        public static readonly XColor LightCyan = new XColor((byte)224, (byte)255, (byte)255);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFFAFAD2.
        /// </summary>
        public static readonly XColor LightGoldenrodYellow = new XColor((byte)250, (byte)250, (byte)210);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFD3D3D3.
        /// </summary>
        public static readonly XColor LightGray = new XColor((byte)211, (byte)211, (byte)211);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF90EE90.
        /// </summary>
        public static readonly XColor LightGreen = new XColor((byte)144, (byte)238, (byte)144);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFFFB6C1.
        /// </summary>
        public static readonly XColor LightPink = new XColor((byte)255, (byte)182, (byte)193);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFFFA07A.
        /// </summary>
        public static readonly XColor LightSalmon = new XColor((byte)255, (byte)160, (byte)122);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF20B2AA.
        /// </summary>
        public static readonly XColor LightSeaGreen = new XColor((byte)32, (byte)178, (byte)170);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF87CEFA.
        /// </summary>
        public static readonly XColor LightSkyBlue = new XColor((byte)135, (byte)206, (byte)250);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF778899.
        /// </summary>
        public static readonly XColor LightSlateGray = new XColor((byte)119, (byte)136, (byte)153);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFB0C4DE.
        /// </summary>
        public static readonly XColor LightSteelBlue = new XColor((byte)176, (byte)196, (byte)222);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFFFFFE0.
        /// </summary>
        public static readonly XColor LightYellow = new XColor((byte)255, (byte)255, (byte)224);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF00FF00.
        /// </summary>
        public static readonly XColor Lime = new XColor((byte)0, (byte)255, (byte)0);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF32CD32.
        /// </summary>
        public static readonly XColor LimeGreen = new XColor((byte)50, (byte)205, (byte)50);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFFAF0E6.
        /// </summary>
        public static readonly XColor Linen = new XColor((byte)250, (byte)240, (byte)230);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFFF00FF.
        /// </summary>
        public static readonly XColor Magenta = new XColor((byte)255, (byte)0, (byte)255);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF800000.
        /// </summary>
        public static readonly XColor Maroon = new XColor((byte)128, (byte)0, (byte)0);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF66CDAA.
        /// </summary>
        public static readonly XColor MediumAquamarine = new XColor((byte)102, (byte)205, (byte)170);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF0000CD.
        /// </summary>
        public static readonly XColor MediumBlue = new XColor((byte)0, (byte)0, (byte)205);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFBA55D3.
        /// </summary>
        public static readonly XColor MediumOrchid = new XColor((byte)186, (byte)85, (byte)211);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF9370DB.
        /// </summary>
        public static readonly XColor MediumPurple = new XColor((byte)147, (byte)112, (byte)219);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF3CB371.
        /// </summary>
        public static readonly XColor MediumSeaGreen = new XColor((byte)60, (byte)179, (byte)113);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF7B68EE.
        /// </summary>
        public static readonly XColor MediumSlateBlue = new XColor((byte)123, (byte)104, (byte)238);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF00FA9A.
        /// </summary>
        public static readonly XColor MediumSpringGreen = new XColor((byte)0, (byte)250, (byte)154);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF48D1CC.
        /// </summary>
        public static readonly XColor MediumTurquoise = new XColor((byte)72, (byte)209, (byte)204);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFC71585.
        /// </summary>
        public static readonly XColor MediumVioletRed = new XColor((byte)199, (byte)21, (byte)133);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF191970.
        /// </summary>
        public static readonly XColor MidnightBlue = new XColor((byte)25, (byte)25, (byte)112);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFF5FFFA.
        /// </summary>
        public static readonly XColor MintCream = new XColor((byte)245, (byte)255, (byte)250);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFFFE4E1.
        /// </summary>
        public static readonly XColor MistyRose = new XColor((byte)255, (byte)228, (byte)225);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFFFE4B5.
        /// </summary>
        public static readonly XColor Moccasin = new XColor((byte)255, (byte)228, (byte)181);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFFFDEAD.
        /// </summary>
        public static readonly XColor NavajoWhite = new XColor((byte)255, (byte)222, (byte)173);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF000080.
        /// </summary>
        public static readonly XColor Navy = new XColor((byte)0, (byte)0, (byte)128);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFFDF5E6.
        /// </summary>
        public static readonly XColor OldLace = new XColor((byte)253, (byte)245, (byte)230);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF808000.
        /// </summary>
        public static readonly XColor Olive = new XColor((byte)128, (byte)128, (byte)0);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF6B8E23.
        /// </summary>
        public static readonly XColor OliveDrab = new XColor((byte)107, (byte)142, (byte)35);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFFFA500.
        /// </summary>
        public static readonly XColor Orange = new XColor((byte)255, (byte)165, (byte)0);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFFF4500.
        /// </summary>
        public static readonly XColor OrangeRed = new XColor((byte)255, (byte)69, (byte)0);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFDA70D6.
        /// </summary>
        public static readonly XColor Orchid = new XColor((byte)218, (byte)112, (byte)214);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFEEE8AA.
        /// </summary>
        public static readonly XColor PaleGoldenrod = new XColor((byte)238, (byte)232, (byte)170);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF98FB98.
        /// </summary>
        public static readonly XColor PaleGreen = new XColor((byte)152, (byte)251, (byte)152);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFAFEEEE.
        /// </summary>
        public static readonly XColor PaleTurquoise = new XColor((byte)175, (byte)238, (byte)238);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFDB7093.
        /// </summary>
        public static readonly XColor PaleVioletRed = new XColor((byte)219, (byte)112, (byte)147);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFFFEFD5.
        /// </summary>
        public static readonly XColor PapayaWhip = new XColor((byte)255, (byte)239, (byte)213);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFFFDAB9.
        /// </summary>
        public static readonly XColor PeachPuff = new XColor((byte)255, (byte)218, (byte)185);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFCD853F.
        /// </summary>
        public static readonly XColor Peru = new XColor((byte)205, (byte)133, (byte)63);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFFFC0CB.
        /// </summary>
        public static readonly XColor Pink = new XColor((byte)255, (byte)192, (byte)203);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFDDA0DD.
        /// </summary>
        public static readonly XColor Plum = new XColor((byte)221, (byte)160, (byte)221);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFB0E0E6.
        /// </summary>
        public static readonly XColor PowderBlue = new XColor((byte)176, (byte)224, (byte)230);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF800080.
        /// </summary>
        public static readonly XColor Purple = new XColor((byte)128, (byte)0, (byte)128);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFFF0000.
        /// </summary>
        public static readonly XColor Red = new XColor((byte)255, (byte)0, (byte)0);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFBC8F8F.
        /// </summary>
        public static readonly XColor RosyBrown = new XColor((byte)188, (byte)143, (byte)143);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF4169E1.
        /// </summary>
        public static readonly XColor RoyalBlue = new XColor((byte)65, (byte)105, (byte)225);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF8B4513.
        /// </summary>
        public static readonly XColor SaddleBrown = new XColor((byte)139, (byte)69, (byte)19);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFFA8072.
        /// </summary>
        public static readonly XColor Salmon = new XColor((byte)250, (byte)128, (byte)114);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFF4A460.
        /// </summary>
        public static readonly XColor SandyBrown = new XColor((byte)244, (byte)164, (byte)96);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF2E8B57.
        /// </summary>
        public static readonly XColor SeaGreen = new XColor((byte)46, (byte)139, (byte)87);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFFFF5EE.
        /// </summary>
        public static readonly XColor SeaShell = new XColor((byte)255, (byte)245, (byte)238);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFA0522D.
        /// </summary>
        public static readonly XColor Sienna = new XColor((byte)160, (byte)82, (byte)45);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFC0C0C0.
        /// </summary>
        public static readonly XColor Silver = new XColor((byte)192, (byte)192, (byte)192);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF87CEEB.
        /// </summary>
        public static readonly XColor SkyBlue = new XColor((byte)135, (byte)206, (byte)235);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF6A5ACD.
        /// </summary>
        public static readonly XColor SlateBlue = new XColor((byte)106, (byte)90, (byte)205);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF708090.
        /// </summary>
        public static readonly XColor SlateGray = new XColor((byte)112, (byte)128, (byte)144);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFFFFAFA.
        /// </summary>
        public static readonly XColor Snow = new XColor((byte)255, (byte)250, (byte)250);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF00FF7F.
        /// </summary>
        public static readonly XColor SpringGreen = new XColor((byte)0, (byte)255, (byte)127);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF4682B4.
        /// </summary>
        public static readonly XColor SteelBlue = new XColor((byte)70, (byte)130, (byte)180);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFD2B48C.
        /// </summary>
        public static readonly XColor Tan = new XColor((byte)210, (byte)180, (byte)140);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF008080.
        /// </summary>
        public static readonly XColor Teal = new XColor((byte)0, (byte)128, (byte)128);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFD8BFD8.
        /// </summary>
        public static readonly XColor Thistle = new XColor((byte)216, (byte)191, (byte)216);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFFF6347.
        /// </summary>
        public static readonly XColor Tomato = new XColor((byte)255, (byte)99, (byte)71);

        public static readonly XColor Transparent = new XColor("00000000");

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF40E0D0.
        /// </summary>
        public static readonly XColor Turquoise = new XColor((byte)64, (byte)224, (byte)208);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFEE82EE.
        /// </summary>
        public static readonly XColor Violet = new XColor((byte)238, (byte)130, (byte)238);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFF5DEB3.
        /// </summary>
        public static readonly XColor Wheat = new XColor((byte)245, (byte)222, (byte)179);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFFFFFFF.
        /// </summary>
        public static readonly XColor White = new XColor((byte)255, (byte)255, (byte)255);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFF5F5F5.
        /// </summary>
        public static readonly XColor WhiteSmoke = new XColor((byte)245, (byte)245, (byte)245);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FFFFFF00.
        /// </summary>
        public static readonly XColor Yellow = new XColor((byte)255, (byte)255, (byte)0);

        /// <summary>
        /// Gets a system-defined color that has an ARGB value of #FF9ACD32.
        /// </summary>
        public static readonly XColor YellowGreen = new XColor((byte)154, (byte)205, (byte)50);

        /// <summary>
        /// App-specific dark theme surface color, not one of the system-defined names above.
        /// </summary>
        public static readonly XColor DarkThemeBlack = new XColor((byte)32, (byte)33, (byte)36);
        /// <summary>
        /// Paired with DarkThemeBlack as the next surface layer. Its bytes are 22 higher on each
        /// channel.
        /// </summary>
        public static readonly XColor DarkThemeBlackSecondary = new XColor((byte)54, (byte)55, (byte)58);
    }
}
