/*
 * Mirrors one calendar-list entry from the Calendar API as returned by GetCalendars and sent by
 * InserCalendar. Property names match the JSON fields, hence the lowercase names.
 */
namespace XCalendarApp.GoogleProvider.ProviderTypes {
  using System.Collections.Generic;

  public class Calendar {
    public string? kind {
      get; set;
    }

    public string? etag {
      get; set;
    }

    public string? id {
      get; set;
    }

    public string? summary {
      get; set;
    }

    public string? description {
      get; set;
    }

    public string? timeZone {
      get; set;
    }

    public string? colorId {
      get; set;
    }

    public string? backgroundColor {
      get; set;
    }

    public string? foregroundColor {
      get; set;
    }

    public bool selected {
      get; set;
    }

    public string? accessRole {
      get; set;
    }

    public List<Reminder>? defaultReminders {
      get; set;
    }

    public bool primary {
      get; set;
    }

    /// <summary>
    /// Reports whether the calendar-list entry has been deleted; it defaults to false when the
    /// field is absent.
    /// </summary>
    public bool deleted {
      get; set;
    }
  }
}
