using System;
using System.Globalization;

using BraneLin.Apps.Common.Diagnostics;
using BraneLin.Apps.Common.Extensions;

using Newtonsoft.Json;

using XCalendarApp.Common;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Common.TimeZones;

namespace XCalendarApp.GoogleProvider.ProviderTypes {
  public class EventDateTime {
    /// <summary>
    /// For Reading all day events
    /// for writing all day events use Create(TZDateTime from Calendar Event)
    /// </summary>
    public const string DateFormat = "yyyy-MM-dd";
    public const string DefaultDateTimeFormat = "yyyy-MM-ddTHH':'mm':'ssZ";

    /// <summary>
    /// Nulls are written out so a patch clears the other field when switching between all-day and
    /// timed.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Include)]
    public string? date {
      get; set;
    }

    [JsonProperty(NullValueHandling = NullValueHandling.Include)]
    public string? dateTime {
      get; set;
    }

    public string? timeZone {
      get; set;
    }

    /// <summary>
    /// Time-zone precedence: originalTimeZone, then the event's own zone, then the calendar's zone.
    /// </summary>
    public TZDateTime GetTZDateTime(string calendarTimeZone, string? originalTimeZone = null) {
      if (!string.IsNullOrEmpty(date))
        return new TZDateTime(DateTime.ParseExact(date, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None), 0);

      var formats = new string[] { DefaultDateTimeFormat };

      var tzId = originalTimeZone ?? timeZone ?? calendarTimeZone;
      var tzIdOneCal = TimeZoneHelper.Instance.GetTimeZone(tzId).DallaLinId;

      DateTime parsedDateTime;



      // The strict UTC format is tried first, then a general parse; both convert to UTC.
      if (DateTime.TryParseExact(dateTime, formats, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out parsedDateTime)) {
        //nothing more to do
      } else if (DateTime.TryParse(dateTime, null, DateTimeStyles.AdjustToUniversal, out parsedDateTime)) {
        //nothing more to do
      } else {
        //1. not official format but dateTime changed to earlier date
        //when user selects a DateTime & the change the event to a All Day event
        if (dateTime.StartsWith("0000-")) {
          parsedDateTime = DateTime.MinValue.SetKind(DateTimeKind.Utc);
        } else if (dateTime.Length > 9) {
          //2. Remove string in the end like "-09:000"
          if (dateTime[dateTime.Length - 9] == '+' || dateTime[dateTime.Length - 9] == '-') {
            dateTime = dateTime.Substring(0, dateTime.Length - 3); //without the timezone, the other 2 signs
            parsedDateTime = DateTime.Parse(dateTime, null, DateTimeStyles.AdjustToUniversal);
          }
        }
      }
      // When no branch succeeds, parsedDateTime stays default with an unspecified Kind, and this
      // assert flags it.
      DebugCheck.Assert(parsedDateTime.Kind == DateTimeKind.Utc);
      return new TZDateTime(parsedDateTime.Ticks, tzIdOneCal);
    }

    public static EventDateTime Create(TZDateTime tzDt) {
      var eventDateTime = new EventDateTime();
      // An all-day value writes only date, leaving dateTime and timeZone null.
      if (tzDt.TimeZoneId == 0) {
        eventDateTime.date = tzDt.UnspecifiedDateTime.ToString(DateFormat, CultureInfo.InvariantCulture);
        //no dateTime, no timeZone
      } else {
        var tzgg = TimeZoneHelper.Instance.GetTimeZone(tzDt.TimeZoneId);
        eventDateTime.timeZone = tzgg.DefaultOlsonId;
        // The time is always sent in UTC, while timeZone keeps the Olson ID for recurrence.
        eventDateTime.dateTime = tzDt.ToUtcDateTime().ToString(DefaultDateTimeFormat, CultureInfo.InvariantCulture);
      }
      return eventDateTime;
    }
  }// end class EventDateTime
}
