namespace XCalendarApp.GoogleProvider.ProviderTypes {
  /// <summary>
  /// Attendee list entry; responseStatus holds one of the Event RESPONSESTATUS values.
  /// </summary>
  public class EventAttendee {
    public string? id {
      get; set;
    }

    public string? email {
      get; set;
    }

    public string? displayName {
      get; set;
    }

    public bool organizer {
      get; set;
    }

    public bool? self {
      get; set;
    }

    public bool? resource {
      get; set;
    }

    /// <summary>
    /// Null means the field was not sent.
    /// </summary>
    public bool? optional {//The attendee's optional status. Optional.
      get; set;
    }

    public string? responseStatus {  // Chosen by the attendee, indicates the attendee response.
      get; set;
    }

    public string? comment {
      get; set;
    }

    public int? additionalGuests {
      get; set;
    }
  }
}
