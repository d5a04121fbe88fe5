/*
 * Holds a URI as a separate scheme and data string, alongside the scheme constants the app
 * recognizes, and pulls out the last slash-separated segment of the data.
 */
using System;
namespace XCalendarApp.Native.XGui.Common
{
    public class XUri
    {
        public const string OpenAppointmentScheme = "biz.branelin.appointment";
        public const string OpenWidgetSettings = "biz.branelin.widgetsettings";
        public const string OpenDayScheme = "biz.branelin.day";
        public const string OpenMonthScheme = "biz.branelin.month";
        public const string OpenScheme = "biz.branelin.open";
        public const string OAuthUrlScheme = "biz.branelin.dallalin";

        public const string WebcalScheme = "webcal";
        public const string WebcalsScheme = "webcals";
        public const string IcsScheme = "ics";

        public string Scheme { get; private set; }
        public string Data { get; private set; }

        public XUri(string scheme, string data)
        {
            Scheme = scheme;
            Data = data;
        }

        /// <summary>
        /// Gets the string after last occurance of '/'
        /// </summary>
        public string GetLastSegment()
        {
            if (Data == null)
                return null;

            // Only the last slash counts, so earlier segments are dropped.
            var i = Data.LastIndexOf("/");
            // With no slash the whole data is the segment, e.g. "abc" gives "abc".
            if (i < 0)
                return Data;

            // Skips the slash itself; "a/b/c" gives "c", and a trailing slash gives an empty
            // string.
            return Data.Substring(i + 1);
        }
    }
}
