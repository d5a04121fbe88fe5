/*
 * Wraps date construction and exact parsing so that any failure surfaces as
 * ParseDateTimeException. The exception carries the inputs in its message and the original
 * exception as its inner exception.
 */
using System;
using System.Globalization;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;

namespace XCalendarApp.Common.DateTimes
{
  public class DateTimeParser
  {
    public static TZDateTime Create(int year, int month, int day)
    {
      try
      {
        return new TZDateTime(year, month, day, 0);
      }
      catch (Exception ex)
      {
        throw new ParseDateTimeException(ex, year, month, day);
      }
    }

    public static DateTime ParseExact(string datetimeString, string[] formats, IFormatProvider formatProvider,
      DateTimeStyles datetimeStyle)
    {
      try
      {
        // Throws when no format matches, e.g. "31-02-2020" with "dd-MM-yyyy" fails and is rethrown
        // wrapped.
        return DateTime.ParseExact(datetimeString, formats, formatProvider, datetimeStyle);
      }
      catch (Exception ex)
      {
        throw new ParseDateTimeException(ex, datetimeString);
      }
    }

    /// <summary>
    /// Nested, so callers catch it as DateTimeParser.ParseDateTimeException.
    /// </summary>
    public class ParseDateTimeException : Exception
    {
      public ParseDateTimeException(Exception ex, int year, int month, int day) : base(
        string.Format("Failed to create DateTime from year {0}, month {1}, day {2}", year, month, day), ex)
      {
      }

      public ParseDateTimeException(Exception ex, string stringToParse) : base(
        string.Format("Failed to create DateTime from string {0}", stringToParse), ex)
      {
      }
    }
  }
}
