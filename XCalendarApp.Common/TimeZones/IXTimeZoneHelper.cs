/*
 * Platform time zone services: map an XTimeZone to a system TimeZoneInfo, convert DateTimes
 * between zones or to and from UTC, read the local Olson id, and clear cached zone data.
 */
using System;

namespace XCalendarApp.Common.Timezones
{
  public interface IXTimeZoneHelper
  {
    TimeZoneInfo GetSystemTimeZoneInfo(XTimeZone xTimeZoneMapper);
    DateTime ConvertTime(DateTime dateTime, TimeZoneInfo sourceTimeZone, TimeZoneInfo destinationTimeZone);
    DateTime ConvertTimeToUtc(DateTime dateTime, TimeZoneInfo sourceTimeZone);
    DateTime ConvertTimeFromUtc(DateTime dateTime, TimeZoneInfo destinationTimeZone);
    string GetLocalOlsonId();
    void ClearCachedData();
  }
}
