/*
 * Maps weekdays and month numbers to full or abbreviated names using the current culture's date
 * format, read at each call.
 */
using System.Globalization;

namespace PrideTia.Apps.ViewModels.Extensions;

public static class DateTimeFormatExtensions {
   public static string GetDayName(this DayOfWeek day) {
      return CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(day);
   }

   /// <summary>
   /// Month is 1-based; values outside 1 to 13 throw ArgumentOutOfRangeException.
   /// </summary>
   public static string GetMonthName(this int month) {
      return CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(month);
   }

   public static string GetMonthAbbreviation(this int month) {
      return CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(month);
   }
}
