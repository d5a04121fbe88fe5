/*
 * Null-tolerant string helpers: appending a space, null-aware equality, prefix and bounded
 * substring extraction, capitalization, decoding Base64 with missing padding into UTF-8 text, and
 * a Contains that takes a StringComparison.
 */
using System;
using System.Text;

namespace XCalendarApp.Common.Extensions
{
    /// <summary>
    /// Wrapper class for all the String extension functions.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Null and empty strings are returned as they are, so no stray space appears.
        /// </summary>
        public static string AppendSpaceIfNotEmpty(this string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return s;
            }
            else
            {
                return s + " ";
            }
        }

        /// <summary>
        /// Two nulls are equal and one null never equals a string; otherwise the ordinal value
        /// comparison of == decides.
        /// </summary>
        public static bool EqualNullAllowed(this string s1, string s2)
        {
            if (s1 == null && s2 == null)
            {
                return true;
            }
            else if (s1 == null && s2 != null)
            {
                return false;
            }
            else if (s1 != null && s2 == null)
            {
                return false;
            }
            else
            {
                return s1 == s2;
            }
        }

        public static string Left(this string s, int len)
        {
            if (String.IsNullOrEmpty(s))
                return s;
            // A len beyond the string's length is clipped, so "abc".Left(5) returns "abc".
            if (len > s.Length)
                len = s.Length;
            return s.Substring(0, len);
        }

        public static string CapitalizeFirstLetter(this string s)
        {
            if(string.IsNullOrEmpty(s))
                return s;

            // Upper-cases only the first character using the current culture and leaves the rest
            // unchanged.
            return s.Substring(0, 1).ToUpper() + s.Substring(1, s.Length-1);
        }

        public static string ConverFromBase64Utf8(this string s)
        {
            // Null or empty input gives null, not an empty string.
            if (string.IsNullOrEmpty(s))
                return null;

            // Restores stripped '=' padding: a length of 6 leaves remainder 2, so two '=' are
            // added to reach 8. A remainder of 1 gets three '=', which FromBase64String rejects
            // with a FormatException.
            var mod4 = s.Length % 4;
            if(mod4 > 0)
            {
                s += new String('=', 4 - mod4);
            }

            var bytes = System.Convert.FromBase64String(s);

            return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
        }

        public static string SafeSubstring(this string text, int start, int length)
        {
            // Returns "" when start is at or past the end, and the remainder when fewer than
            // length characters are left, so "abcdef".SafeSubstring(4, 10) gives "ef".
            return text.Length <= start
                ? ""
                : text.Length - start <= length
                    ? text.Substring(start)
                    : text.Substring(start, length);
        }


        #region Contains

        /// <summary>
        /// Inspired by: http://stackoverflow.com/questions/3542735/string-contains-ignore-case
        /// 
        /// This function handles cases where string could be null or empty without throwing exception
        /// </summary>
        public static bool Contains(this string source, string toCheck, StringComparison comp)
        {
            // A null or empty source never matches, even for an empty toCheck; otherwise an empty
            // toCheck always matches.
            if (string.IsNullOrEmpty(source))
                return false;

            if (string.IsNullOrEmpty(toCheck))
                return true;

            return source.IndexOf(toCheck, comp) >= 0;
        }

        #endregion
    }
}
