/*
 * Reminder settings of an event: either the calendar defaults or the override list.
 */
using System.Collections.Generic;

namespace XCalendarApp.GoogleProvider.ProviderTypes {
  public class EventReminder {
    public bool useDefault {
      get; set;
    }

    public List<Reminder>? overrides {
      get; set;
    }
  }
}
