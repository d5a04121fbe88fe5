/*
 * Forces left-to-right layout for strings that start with a Hebrew or Arabic character.
 */
namespace XCalendarApp.Native.Droid.Util
{
    /// https://www.compart.com/en/unicode/block/U+0590
    public static class RtlHelper
    {
        public static string MakeLtr(this string str)
        {
            if (string.IsNullOrEmpty(str)) return str;

            if (checkRtl(str))
            {
                // Prefixes U+200E and U+200F and appends U+200E; for example "שלום" starts with
                // U+05E9, inside 0x0590–0x06FF, so it is wrapped, while "abc" is returned
                // unchanged.
                return "\u200E" + "\u200F" + str + "\u200E";
            }
            return str;
        }

        public static bool checkRtl(string str)
        {
            var firstChar = str[0];
            var rtl = firstChar >= 0x0590 && firstChar <= 0x06ff; // the hebrew and arabic blocks from 0590 to 06ff

            return rtl;
        }
    }
}
