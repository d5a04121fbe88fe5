/*
 * Null-tolerant string helpers for equality, prefixes, capitalisation and substrings that clamp on
 * short input.
 */
namespace BraneLin.Apps.Common.Extensions
{
    public static class StringExtensions
    {
        public static bool EqualNullAllowed(this string s1, string s2)
        {
            if (s1 == null && s2 == null)
                return true;
            if (s1 == null && s2 != null)
                return false;
            if (s1 != null && s2 == null)
                return false;
            return s1 == s2;
        }

        public static string Left(this string s, int len)
        {
            // Null or empty input comes back unchanged, and a len past the end is clamped; a
            // negative len still reaches Substring and throws.
            if (string.IsNullOrEmpty(s))
                return s;
            else if (len > s.Length)
                len = s.Length;
            return s.Substring(0, len);
        }

        public static string CapitalizeFirstLetter(this string s)
        {
            if (string.IsNullOrEmpty(s))
                return s;
            // Uppercases using the current culture.
            return s.Substring(0, 1).ToUpper() + s.Substring(1, s.Length - 1);
        }

        public static string SafeSubstring(this string text, int start, int length)
        {
            // "abcdef" with start 4 and length 5 gives "ef"; a start at or past the end gives an
            // empty string.
            if (text.Length > start)
            {
                if (text.Length - start > length)
                    return text.Substring(start, length);
                else
                    return text.Substring(start);
            }

            return "";
        }
    }
}
