/*
 * Overlap tests between an element's start and end and a query range. One overload compares zoned
 * date-times in UTC; the other compares dates.
 */
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;

namespace XCalendarApp.Common.DateTimes
{
    public static class DateTimeRange
  {
    public static bool IsInRange(TZDateTime elementStartDateTime, TZDateTime elementEndDateTime, UtcDateTime rangeStartDate,
      UtcDateTime rangeEndDate)
    {
      // An element with an invalid time at either end is never in range.
      if (elementStartDateTime.IsInvalidTime() || elementEndDateTime.IsInvalidTime())
      {
        return false;
      }

      UtcDateTime startElementDateTime = elementStartDateTime.ToUtcDateTime();
      UtcDateTime endElementDateTime = elementEndDateTime.ToUtcDateTime();

      //Make it one millisecond longer, so if the range only exists of the start date, it still counts as it's in that range
      if (startElementDateTime == endElementDateTime)
      {
        endElementDateTime = endElementDateTime.AddMilliseconds(1);
      }

      // The comparisons are strict, so an element ending exactly at rangeStart, or starting
      // exactly at rangeEnd, does not overlap.
      if ((startElementDateTime < rangeEndDate) && (endElementDateTime > rangeStartDate))
      {
        
        return true;
      }
      return false;
    }

    public static bool IsInRange(AppDate elementStartDateTime, AppDate elementEndDateTime, AppDate rangeStartDate,
      AppDate rangeEndDate)
    {
      if (elementStartDateTime == elementEndDateTime)
      {
        // A zero-length date element is widened to one day, e.g. 5th to 5th becomes 5th to 6th, so
        // a range covering the 5th matches.
        elementEndDateTime = elementEndDateTime.AddDays(1);
      }

      if ((elementStartDateTime < rangeEndDate) && (elementEndDateTime > rangeStartDate))
      {

        return true;
      }
      return false;
    }
  }
}
