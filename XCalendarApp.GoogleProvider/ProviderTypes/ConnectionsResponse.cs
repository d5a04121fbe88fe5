/*
 * One page of People API connections returned by GetApi's contacts call, with tokens for paging
 * and incremental sync.
 */
using System.Collections.Generic;

using XCalendarApp.GoogleProvider.ProviderTypes;

namespace XCalendarApp.GoogleProvider.ProviderTypes {
  public class ConnectionsResponse {
    public string? nextPageToken {
      get; set;
    }

    public string? nextSyncToken {
      get; set;
    }

    public int totalPeople {
      get; set;
    }

    public int totalItems {
      get; set;
    }

    /// <summary>
    /// Defaults to an empty list, so a page without connections can still be iterated.
    /// </summary>
    public List<Person> connections { get; set; } = [];

  }
}
