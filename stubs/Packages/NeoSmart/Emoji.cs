// Stand-in for the NeoSmart.Unicode package (not served): a small emoji table (the named emojis the app uses plus common ones per group) and an emoji check.
namespace NeoSmart.Unicode;

public static class Emoji
{
    private const string SmileysAndPeople = "Smileys & People";
    private const string AnimalsAndNature = "Animals & Nature";
    private const string FoodAndDrink = "Food & Drink";
    private const string TravelAndPlaces = "Travel & Places";
    private const string Activities = "Activities";
    private const string Objects = "Objects";
    private const string Symbols = "Symbols";
    private const string Flags = "Flags";

    private static SingleEmoji E(int sortOrder, string group, string name, params int[] codepoints)
    {
        return new SingleEmoji(new UnicodeSequence(codepoints), name, group, sortOrder);
    }

    public static readonly SingleEmoji GrinningFace = E(100, SmileysAndPeople, "grinning face", 0x1F600);
    public static readonly SingleEmoji Baby = E(120, SmileysAndPeople, "baby", 0x1F476);

    public static readonly SingleEmoji Dog = E(202, AnimalsAndNature, "dog", 0x1F415);
    public static readonly SingleEmoji BearFace = E(205, AnimalsAndNature, "bear face", 0x1F43B);
    public static readonly SingleEmoji PalmTree = E(212, AnimalsAndNature, "palm tree", 0x1F334);

    public static readonly SingleEmoji Hamburger = E(303, FoodAndDrink, "hamburger", 0x1F354);
    public static readonly SingleEmoji HotBeverage = E(308, FoodAndDrink, "hot beverage", 0x2615);
    public static readonly SingleEmoji ForkAndKnife = E(311, FoodAndDrink, "fork and knife", 0x1F374);

    public static readonly SingleEmoji GlobeShowingAmericas = E(400, TravelAndPlaces, "globe showing Americas", 0x1F30E);
    public static readonly SingleEmoji OfficeBuilding = E(403, TravelAndPlaces, "office building", 0x1F3E2);
    public static readonly SingleEmoji Automobile = E(408, TravelAndPlaces, "automobile", 0x1F697);
    public static readonly SingleEmoji Airplane = E(411, TravelAndPlaces, "airplane", 0x2708, 0xFE0F);

    public static readonly SingleEmoji PartyPopper = E(503, Activities, "party popper", 0x1F389);
    public static readonly SingleEmoji SoccerBall = E(506, Activities, "soccer ball", 0x26BD);
    public static readonly SingleEmoji Basketball = E(508, Activities, "basketball", 0x1F3C0);
    public static readonly SingleEmoji AmericanFootball = E(510, Activities, "american football", 0x1F3C8);

    public static readonly SingleEmoji MusicalNote = E(600, Objects, "musical note", 0x1F3B5);
    public static readonly SingleEmoji MovieCamera = E(603, Objects, "movie camera", 0x1F3A5);
    public static readonly SingleEmoji LightBulb = E(604, Objects, "light bulb", 0x1F4A1);
    public static readonly SingleEmoji Pill = E(614, Objects, "pill", 0x1F48A);

    public static readonly SingleEmoji BallotBoxWithCheck = E(705, Symbols, "check box with check", 0x2611, 0xFE0F);
    public static readonly SingleEmoji InputSymbols = E(710, Symbols, "input symbols", 0x1F523);

    public static readonly SingleEmoji CrossedFlags = E(802, Flags, "crossed flags", 0x1F38C);

    /// <summary>
    /// The NeoSmart.Unicode package's Basic set holds the full basic emoji list of its Unicode
    /// release; this one holds only the entries below, so code that searches Basic for any other
    /// emoji finds nothing here.
    /// </summary>
    public static readonly SortedSet<SingleEmoji> Basic = new SortedSet<SingleEmoji>
    {
        GrinningFace,
        E(101, SmileysAndPeople, "grinning face with big eyes", 0x1F603),
        E(102, SmileysAndPeople, "grinning face with smiling eyes", 0x1F604),
        E(103, SmileysAndPeople, "beaming face with smiling eyes", 0x1F601),
        E(104, SmileysAndPeople, "face with tears of joy", 0x1F602),
        E(105, SmileysAndPeople, "slightly smiling face", 0x1F642),
        E(106, SmileysAndPeople, "winking face", 0x1F609),
        E(107, SmileysAndPeople, "smiling face with heart-eyes", 0x1F60D),
        E(108, SmileysAndPeople, "thinking face", 0x1F914),
        E(109, SmileysAndPeople, "sleeping face", 0x1F634),
        E(110, SmileysAndPeople, "waving hand", 0x1F44B),
        E(111, SmileysAndPeople, "thumbs up", 0x1F44D),
        E(112, SmileysAndPeople, "clapping hands", 0x1F44F),
        Baby,
        E(121, SmileysAndPeople, "woman technologist", 0x1F469, 0x200D, 0x1F4BB),

        E(200, AnimalsAndNature, "monkey face", 0x1F435),
        E(201, AnimalsAndNature, "dog face", 0x1F436),
        Dog,
        E(203, AnimalsAndNature, "cat", 0x1F408),
        E(204, AnimalsAndNature, "horse", 0x1F40E),
        BearFace,
        E(206, AnimalsAndNature, "bird", 0x1F426),
        E(207, AnimalsAndNature, "fish", 0x1F41F),
        E(208, AnimalsAndNature, "butterfly", 0x1F98B),
        E(209, AnimalsAndNature, "rose", 0x1F339),
        E(210, AnimalsAndNature, "sunflower", 0x1F33B),
        E(211, AnimalsAndNature, "deciduous tree", 0x1F333),
        PalmTree,
        E(213, AnimalsAndNature, "cactus", 0x1F335),

        E(300, FoodAndDrink, "red apple", 0x1F34E),
        E(301, FoodAndDrink, "banana", 0x1F34C),
        E(302, FoodAndDrink, "croissant", 0x1F950),
        Hamburger,
        E(304, FoodAndDrink, "french fries", 0x1F35F),
        E(305, FoodAndDrink, "pizza", 0x1F355),
        E(306, FoodAndDrink, "spaghetti", 0x1F35D),
        E(307, FoodAndDrink, "birthday cake", 0x1F382),
        HotBeverage,
        E(309, FoodAndDrink, "wine glass", 0x1F377),
        E(310, FoodAndDrink, "beer mug", 0x1F37A),
        ForkAndKnife,

        GlobeShowingAmericas,
        E(401, TravelAndPlaces, "beach with umbrella", 0x1F3D6, 0xFE0F),
        E(402, TravelAndPlaces, "house", 0x1F3E0),
        OfficeBuilding,
        E(404, TravelAndPlaces, "hospital", 0x1F3E5),
        E(405, TravelAndPlaces, "school", 0x1F3EB),
        E(406, TravelAndPlaces, "train", 0x1F686),
        E(407, TravelAndPlaces, "bus", 0x1F68C),
        Automobile,
        E(409, TravelAndPlaces, "bicycle", 0x1F6B2),
        E(410, TravelAndPlaces, "ship", 0x1F6A2),
        Airplane,
        E(412, TravelAndPlaces, "rocket", 0x1F680),
        E(413, TravelAndPlaces, "alarm clock", 0x23F0),
        E(414, TravelAndPlaces, "sun", 0x2600, 0xFE0F),

        E(500, Activities, "jack-o-lantern", 0x1F383),
        E(501, Activities, "Christmas tree", 0x1F384),
        E(502, Activities, "balloon", 0x1F388),
        PartyPopper,
        E(504, Activities, "wrapped gift", 0x1F381),
        E(505, Activities, "trophy", 0x1F3C6),
        SoccerBall,
        E(507, Activities, "baseball", 0x26BE),
        Basketball,
        E(509, Activities, "volleyball", 0x1F3D0),
        AmericanFootball,
        E(511, Activities, "tennis", 0x1F3BE),
        E(512, Activities, "video game", 0x1F3AE),

        MusicalNote,
        E(601, Objects, "mobile phone", 0x1F4F1),
        E(602, Objects, "laptop", 0x1F4BB),
        MovieCamera,
        LightBulb,
        E(605, Objects, "books", 0x1F4DA),
        E(606, Objects, "money bag", 0x1F4B0),
        E(607, Objects, "envelope", 0x2709, 0xFE0F),
        E(608, Objects, "pencil", 0x270F, 0xFE0F),
        E(609, Objects, "briefcase", 0x1F4BC),
        E(610, Objects, "calendar", 0x1F4C5),
        E(611, Objects, "scissors", 0x2702, 0xFE0F),
        E(612, Objects, "key", 0x1F511),
        E(613, Objects, "syringe", 0x1F489),
        Pill,

        E(700, Symbols, "red heart", 0x2764, 0xFE0F),
        E(701, Symbols, "warning", 0x26A0, 0xFE0F),
        E(702, Symbols, "recycling symbol", 0x267B, 0xFE0F),
        E(703, Symbols, "check mark button", 0x2705),
        E(704, Symbols, "cross mark", 0x274C),
        BallotBoxWithCheck,
        E(706, Symbols, "red question mark", 0x2753),
        E(707, Symbols, "red exclamation mark", 0x2757),
        E(708, Symbols, "keycap: 1", 0x31, 0xFE0F, 0x20E3),
        E(709, Symbols, "keycap: #", 0x23, 0xFE0F, 0x20E3),
        InputSymbols,

        E(800, Flags, "chequered flag", 0x1F3C1),
        E(801, Flags, "triangular flag", 0x1F6A9),
        CrossedFlags,
        E(803, Flags, "white flag", 0x1F3F3, 0xFE0F),
        E(804, Flags, "rainbow flag", 0x1F3F3, 0xFE0F, 0x200D, 0x1F308),
        E(805, Flags, "flag: Belgium", 0x1F1E7, 0x1F1EA),
        E(806, Flags, "flag: Germany", 0x1F1E9, 0x1F1EA),
        E(807, Flags, "flag: Spain", 0x1F1EA, 0x1F1F8),
        E(808, Flags, "flag: France", 0x1F1EB, 0x1F1F7),
        E(809, Flags, "flag: United Kingdom", 0x1F1EC, 0x1F1E7),
        E(810, Flags, "flag: Italy", 0x1F1EE, 0x1F1F9),
        E(811, Flags, "flag: Netherlands", 0x1F1F3, 0x1F1F1),
        E(812, Flags, "flag: United States", 0x1F1FA, 0x1F1F8),
    };

    // Extended_Pictographic code point ranges of the Unicode emoji data (emoji-data.txt).
    private static readonly int[][] PictographicRanges =
    {
        new[] { 0x00A9, 0x00A9 }, new[] { 0x00AE, 0x00AE }, new[] { 0x203C, 0x203C }, new[] { 0x2049, 0x2049 },
        new[] { 0x2122, 0x2122 }, new[] { 0x2139, 0x2139 }, new[] { 0x2194, 0x2199 }, new[] { 0x21A9, 0x21AA },
        new[] { 0x231A, 0x231B }, new[] { 0x2328, 0x2328 }, new[] { 0x2388, 0x2388 }, new[] { 0x23CF, 0x23CF },
        new[] { 0x23E9, 0x23F3 }, new[] { 0x23F8, 0x23FA }, new[] { 0x24C2, 0x24C2 }, new[] { 0x25AA, 0x25AB },
        new[] { 0x25B6, 0x25B6 }, new[] { 0x25C0, 0x25C0 }, new[] { 0x25FB, 0x25FE }, new[] { 0x2600, 0x2605 },
        new[] { 0x2607, 0x2612 }, new[] { 0x2614, 0x2685 }, new[] { 0x2690, 0x2705 }, new[] { 0x2708, 0x2712 },
        new[] { 0x2714, 0x2714 }, new[] { 0x2716, 0x2716 }, new[] { 0x271D, 0x271D }, new[] { 0x2721, 0x2721 },
        new[] { 0x2728, 0x2728 }, new[] { 0x2733, 0x2734 }, new[] { 0x2744, 0x2744 }, new[] { 0x2747, 0x2747 },
        new[] { 0x274C, 0x274C }, new[] { 0x274E, 0x274E }, new[] { 0x2753, 0x2755 }, new[] { 0x2757, 0x2757 },
        new[] { 0x2763, 0x2767 }, new[] { 0x2795, 0x2797 }, new[] { 0x27A1, 0x27A1 }, new[] { 0x27B0, 0x27B0 },
        new[] { 0x27BF, 0x27BF }, new[] { 0x2934, 0x2935 }, new[] { 0x2B05, 0x2B07 }, new[] { 0x2B1B, 0x2B1C },
        new[] { 0x2B50, 0x2B50 }, new[] { 0x2B55, 0x2B55 }, new[] { 0x3030, 0x3030 }, new[] { 0x303D, 0x303D },
        new[] { 0x3297, 0x3297 }, new[] { 0x3299, 0x3299 }, new[] { 0x1F000, 0x1F0FF }, new[] { 0x1F10D, 0x1F10F },
        new[] { 0x1F12F, 0x1F12F }, new[] { 0x1F16C, 0x1F171 }, new[] { 0x1F17E, 0x1F17F }, new[] { 0x1F18E, 0x1F18E },
        new[] { 0x1F191, 0x1F19A }, new[] { 0x1F1AD, 0x1F1E5 }, new[] { 0x1F201, 0x1F20F }, new[] { 0x1F21A, 0x1F21A },
        new[] { 0x1F22F, 0x1F22F }, new[] { 0x1F232, 0x1F23A }, new[] { 0x1F23C, 0x1F23F }, new[] { 0x1F249, 0x1F3FA },
        new[] { 0x1F400, 0x1F53D }, new[] { 0x1F546, 0x1F64F }, new[] { 0x1F680, 0x1F6FF }, new[] { 0x1F774, 0x1F77F },
        new[] { 0x1F7D5, 0x1F7FF }, new[] { 0x1F80C, 0x1F80F }, new[] { 0x1F848, 0x1F84F }, new[] { 0x1F85A, 0x1F85F },
        new[] { 0x1F888, 0x1F88F }, new[] { 0x1F8AE, 0x1F8FF }, new[] { 0x1F90C, 0x1F93A }, new[] { 0x1F93C, 0x1F945 },
        new[] { 0x1F947, 0x1FAFF }, new[] { 0x1FC00, 0x1FFFD },
    };

    private const int VariationSelector16 = 0xFE0F;
    private const int ZeroWidthJoiner = 0x200D;
    private const int CombiningEnclosingKeycap = 0x20E3;

    private static bool IsPictographic(int codepoint)
    {
        return PictographicRanges.Any(r => codepoint >= r[0] && codepoint <= r[1]);
    }

    private static bool IsSkinToneModifier(int codepoint) => codepoint >= 0x1F3FB && codepoint <= 0x1F3FF;

    private static bool IsRegionalIndicator(int codepoint) => codepoint >= 0x1F1E6 && codepoint <= 0x1F1FF;

    private static bool IsTag(int codepoint) => codepoint >= 0xE0020 && codepoint <= 0xE007F;

    private static bool IsKeycapBase(int codepoint) => (codepoint >= '0' && codepoint <= '9') || codepoint == '#' || codepoint == '*';

    /// <summary>
    /// True when the text consists of emoji only (single emojis, flags, keycaps, skin-tone, tag and
    /// ZWJ sequences), at least one and at most maxSymbolCount of them.
    /// </summary>
    public static bool IsEmoji(string message, int maxSymbolCount = int.MaxValue)
    {
        if (string.IsNullOrEmpty(message))
        {
            return false;
        }

        var codepoints = message.EnumerateRunes().Select(r => r.Value).ToArray();
        var index = 0;
        var symbolCount = 0;
        while (index < codepoints.Length)
        {
            if (!ReadEmoji(codepoints, ref index))
            {
                return false;
            }

            symbolCount++;
            if (symbolCount > maxSymbolCount)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Reads one emoji starting at index and moves index past it; false when no emoji starts there.
    /// </summary>
    private static bool ReadEmoji(int[] codepoints, ref int index)
    {
        var first = codepoints[index];

        if (IsRegionalIndicator(first))
        {
            if (index + 1 < codepoints.Length && IsRegionalIndicator(codepoints[index + 1]))
            {
                index += 2;
                return true;
            }
            return false;
        }

        if (IsKeycapBase(first))
        {
            index++;
            if (index < codepoints.Length && codepoints[index] == VariationSelector16)
            {
                index++;
            }
            if (index < codepoints.Length && codepoints[index] == CombiningEnclosingKeycap)
            {
                index++;
                return true;
            }
            return false;
        }

        if (!IsPictographic(first) && !IsSkinToneModifier(first))
        {
            return false;
        }

        index++;
        while (true)
        {
            while (index < codepoints.Length && (codepoints[index] == VariationSelector16 || IsSkinToneModifier(codepoints[index])))
            {
                index++;
            }
            while (index < codepoints.Length && IsTag(codepoints[index]))
            {
                index++;
            }
            if (index + 1 < codepoints.Length && codepoints[index] == ZeroWidthJoiner && IsPictographic(codepoints[index + 1]))
            {
                index += 2;
                continue;
            }
            return true;
        }
    }
}
