namespace XCalendarApp.Common.XML
{
    using System;
    using System.Text;

    /// <summary>
    /// Filtering for Non well-formed XML characters
    /// </summary>
    public class XmlCharacters
    {
        /// <summary>
        /// Filters the valid XML characters.
        /// </summary>
        /// <param name="str">The string.</param>
        /// <returns>A string for XML use</returns>
        public static String FilterValidXmlCharacters(String str)
        {
            // A null input stays null rather than becoming an empty string, so callers can still
            // tell the two apart.
            if (str == null)
            {
                return null;
            }

            StringBuilder sb = new StringBuilder();

            // Works per UTF-16 code unit, so surrogate halves (0xD800-0xDFFF) are removed and
            // characters outside the BMP are lost.
            for (int i = 0; i < str.Length; i++)
            {
                char ch = str[i];
    
                // These are the character ranges XML 1.0 allows; any other char, including control
                // characters and 0xFFFE/0xFFFF, is dropped instead of being replaced.
                if ((ch >= 0x0020 && ch <= 0xD7FF) ||
                    (ch >= 0xE000 && ch <= 0xFFFD) ||
                    ch == 0x0009 ||
                    ch == 0x000A ||
                    ch == 0x000D)
                {
                    sb.Append(ch);
                }
            }
            return sb.ToString();
        }
    }
}
