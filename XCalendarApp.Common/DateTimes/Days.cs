/*
 * Parses space-separated day names, ignoring case, into DayOfWeek values, and looks up localized
 * names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XCalendarApp.Common.Localization;

namespace XCalendarApp.Common.DateTimes
{
  public class Days
  {
    public static List<DayOfWeek> ParseDayString(string dayString)
    {
      // Two consecutive spaces yield an empty entry, which fails to parse and throws.
      return ParseDayString(dayString.Split(' ').ToList());
    }

    public static List<DayOfWeek> ParseDayString(List<string> days)
    {
      DayOfWeek dayOfWeek;

      var result = new List<DayOfWeek>();

      foreach (var day in days)
      {
        // Numeric text such as "1" also parses, here as Monday.
        if (!Enum.TryParse(day, true, out dayOfWeek))
        {
          throw new ArgumentOutOfRangeException("Unknown day: " + day);
        }
        result.Add(dayOfWeek);
      }

      return result;
    }

    public static string GetLocalizedDayOfWeekName(DayOfWeek dayOfWeek)
    {
      return Localizer.GetString("DayOfWeek" + dayOfWeek.ToString());
    }
  }
}
