/*
 * Envelope of the calendar-list response; GetCalendars keeps only items.
 */
namespace XCalendarApp.GoogleProvider.ProviderTypes {
  using System.Collections.Generic;

  public class CalendarsResponse {
    public string? kind {
      get; set;
    }

    public string? etag {
      get; set;
    }

    public List<Calendar>? items {
      get; set;
    }
  }
}
