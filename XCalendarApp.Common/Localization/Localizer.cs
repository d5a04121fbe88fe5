/*
 * Static helpers for localized text and culture-dependent calendar facts: GetString looks a key up
 * through the ILocalization service, and the date helpers read the current culture on each call,
 * so their results follow culture changes.
 */
using System;
using System.Globalization;
using XCalendarApp.Common.DependencyServices;
using BraneLin.Apps.Common.Localization;

namespace XCalendarApp.Common.Localization
{
    public static class Localizer
    {
        private static Lazy<ILocalization> _localizer = new Lazy<ILocalization>(() => XDependencyService.Get<ILocalization>());
        private static ILocalization localizer => _localizer.Value;

        public static string GetString(string identifier, params object[] parameters)
        {
            var localizedText = localizer.GetString(identifier);
            if (localizedText == null)
            {
                // A missing key shows as the key in brackets, e.g. "Save" gives "[Save]"; the
                // parameters are not applied in that case.
                return "[" + identifier + "]";
            }
            return string.Format(localizedText, parameters);
        }

        public static int GetDaysInMonth(int year, int month)
        {
            return CultureInfo.CurrentCulture.Calendar.GetDaysInMonth(year, month);
        }

        public static string GetMonthName(int month)
        {
            var dt = new DateTime(2013, month, 1);
            return dt.ToString("MMMM");
        }

        public static bool IsDayBeforeMonthInFormat()
        {
            var format = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
            // Example: "dd.MM.yyyy" gives day index 0 and month index 3, so the result is true;
            // "M/d/yyyy" gives month 0 and day 2, so it is false.
            var indexOfDay = format.ToLower().IndexOf("d");
            var indexOfMonth = format.ToLower().IndexOf("m");
            return indexOfDay < indexOfMonth;
        }
    }
}
