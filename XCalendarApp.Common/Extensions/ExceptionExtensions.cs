/*
 * Makes an exception's ToString text easier to read by putting each " at " frame on its own line
 * and deleting runtime address fragments; if any replacement throws, the text changed so far is
 * returned.
 */
using System;
using System.Text.RegularExpressions;
using XCalendarApp.Common.Localization;

namespace XCalendarApp.Common.Extensions
{
    public static class ExceptionExtensions
    {
        public static string ToReadableString(this Exception ex)
        {
            var str = ex.ToString();

            try
            {
                // Matches " at " anywhere, so the word inside a message is also broken onto a new
                // line.
                str = str.Replace(" at ", Environment.NewLine + " at ");
                // The lazy ".+?" keeps each match to a single fragment instead of stretching to
                // the last matching one on the line.
                str = Regex.Replace(str, @"<0x.+?> in <.+?>:0", "");                // remove memory code
                str = Regex.Replace(str, @"\[0x.+?\] in <.+?>:0", "");               // remove memory code
                str = Regex.Replace(str, @"UidRecord{.+?}", "");                    // remove memory code from app_process64
            }
            catch
            {
                // Do nothing
            }

            return str;
        }
    }
}
