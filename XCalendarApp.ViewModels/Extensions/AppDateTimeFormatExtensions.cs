/*
 * Gives AppDateTime an hour-format time string by passing its wrapped DateTime to the existing
 * DateTime formatting extension.
 */
using XCalendarApp.Common.Timezones.DateTimes;
using PrideTia.Apps.ViewModels.Extensions;

namespace XCalendarApp.ViewModels.Extensions
{
    public static class AppDateTimeFormatExtensions
    {
        public static string ToTimeFormatH(this AppDateTime appDateTime)
        {
            return appDateTime.DateTime.ToTimeFormatH();
        }
    }
}
