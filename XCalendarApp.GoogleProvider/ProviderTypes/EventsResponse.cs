/*
 * One page of an events listing or instances query. Callers follow nextPageToken to get more pages
 * within a pass and store nextSyncToken for the next incremental GetEvents call.
 */
using System.Collections.Generic;

namespace XCalendarApp.GoogleProvider.ProviderTypes {
  public class EventsResponse {
    public string? kind {
      get; set;
    }

    public string? etag {
      get; set;
    }

    public string? summary {
      get; set;
    }

    public string? description {
      get; set;
    }

    public string? updated {
      get; set;
    }

    public string? timeZone {
      get; set;
    }

    public string? accessRole {
      get; set;
    }

    public List<Reminder>? defaultReminders {
      get; set;
    }

    /// <summary>
    /// Present while more pages remain; passed back as pageToken.
    /// </summary>
    public string? nextPageToken {
      get; set;
    }

    /// <summary>
    /// Comes with the final page; passed back as syncToken to fetch only changes.
    /// </summary>
    public string? nextSyncToken {
      get; set;
    }

    public List<Event>? items {
      get; set;
    }
  }
}
