/*
 * DateTime extensions that format times by the 12- or 24-hour setting in ApplicationSettings. The
 * patterns are built from the culture's time separator, and the setting is read on every call, so
 * a change applies at once.
 */
using System;
using System.Globalization;
using XCalendarApp.Common.Extensions;
using XCalendarApp.Common.Settings;

namespace XCalendarApp.Common.Configuration
{
  public enum TimeDisplayFormat
  {
    Hours24,
    Hours12AmPm
  };

  public static class TimeConfiguration
  {
    private static string TimeFormatStringHH
    {
      get
      {
        // "%:" is the custom specifier for the culture's time separator; the '%' makes the single
        // character a valid custom format.
        string timeSep =
            DateTime.Now.ToString("%:", DateTimeFormatInfo.CurrentInfo);

        if (ApplicationSettings.Instance.TimeDisplayFormat != BraneLin.Apps.Common.DateTimes.TimeDisplayFormat.Hours24)
        {
          return "hh" + timeSep + "mmt";
        }

        return "HH" + timeSep + "mm";
      }
    }

    private static string TimeFormatStringH
    {
      get
      {
        string timeSep =
            DateTime.Now.ToString("%:", DateTimeFormatInfo.CurrentInfo);

        if (ApplicationSettings.Instance.TimeDisplayFormat != BraneLin.Apps.Common.DateTimes.TimeDisplayFormat.Hours24)
        {
          // The 't' gives the first letter of the AM/PM designator, e.g. 14:05 in en-US gives
          // "2:05P", which callers lowercase to "2:05p".
          return "h" + timeSep + "mmt";
        }

        return "H" + timeSep + "mm";
      }
    }

    public static string ToTimeFormatH(this DateTime dt)
    {
      return dt.ToString(TimeFormatStringH).ToLower();
    }

    public static string ToTimeFormatHwithDayName(this DateTime dt)
    {
      var dayName = dt.DayOfWeek.GetDayName().ToLower();
      return $"{dayName} {dt.ToString(TimeFormatStringH).ToLower()}";
    }

    public static string ToTimeFormat(this DateTime dt)
    {
      if (ApplicationSettings.Instance.TimeDisplayFormat != BraneLin.Apps.Common.DateTimes.TimeDisplayFormat.Hours24)
      {
        // This uses a fixed ':' rather than the culture separator, and designators such as "p.m."
        // lose their dots.
        return dt.ToString("h:mm") + dt.ToString(" tt").Replace(".", "");
      }
      return dt.ToString("H:mm");
    }
  }
}
