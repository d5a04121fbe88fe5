/*
 * Person reference used for an event's creator and organizer; self marks the signed-in account.
 */
namespace XCalendarApp.GoogleProvider.ProviderTypes {
  public class EventContact {
    public string? id {
      get; set;
    }

    public string? email {
      get; set;
    }

    public string? displayName {
      get; set;
    }

    public bool? self {
      get; set;
    }
  }
}
