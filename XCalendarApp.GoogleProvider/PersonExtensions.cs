/*
 * Pulls the fields used by contact sync out of a People API Person. The id and last-update time
 * come from the first metadata source of type CONTACT. The name, email and birthday come from the
 * entry flagged primary. Most getters return null when the person or an intermediate list is
 * missing, and the Has methods test those results.
 */
using System.Linq;

using XCalendarApp.GoogleProvider.ProviderTypes;

namespace XCalendarApp.GoogleProvider {
  public static class PersonExtensions {
    public static string? GetID(this Person person) {
      // Only the CONTACT source is used, so ids from other source types are ignored.
      return person?.metadata?.sources?.Where(s => s.type == "CONTACT").FirstOrDefault()?.id;
    }

    public static string? GetLastUpdated(this Person person) {
      return person?.metadata?.sources?.Where(s => s.type == "CONTACT").FirstOrDefault()?.updateTime;
    }

    public static string? GetDisplayName(this Person person) {
      return person?.names?.FirstOrDefault(n => n.metadata.primary)?.displayName;
    }

    public static string? GetEMail(this Person person) {
      return person?.emailAddresses?.FirstOrDefault(n => n.metadata.primary)?.value;
    }
    public static bool HasEMail(this Person person) {
      return !string.IsNullOrEmpty(person.GetEMail());
    }

    public static Date? GetBirthDay(this Person person) {
      var date = person?.birthdays?.FirstOrDefault(b => b.metadata.primary)?.date;
      if (date == null)
        return null;
      // A birthday with a year but a zero day or month cannot be placed on a date, so it is
      // returned as null and HasBirthDay reports false.
      if (date.day <= 0 || date.month <= 0)//only a year without day&month --> do not show this birthday
        return null;
      return date;
    }
    public static bool HasBirthDay(this Person person) {
      return person.GetBirthDay() != null;
    }
  }
}
