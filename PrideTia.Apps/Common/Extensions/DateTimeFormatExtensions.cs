/*
 * Maps weekdays and month numbers (1 to 13, else ArgumentOutOfRangeException) to full or short
 * names from the culture current at each call.
 */
using System.Globalization;

namespace PrideTia.Apps.Common.Extensions;

public static class DateTimeFormatExtensions
{
    public static string GetDayName(this DayOfWeek day) => CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(day);


    public static string GetMonthName(this int month) => CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(month);

    public static string GetMonthAbbreviation(this int month) =>
        CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(month);
}
