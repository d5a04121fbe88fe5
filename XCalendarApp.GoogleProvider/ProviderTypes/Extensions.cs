/*
 * Helpers on a reminder list. GetPopupReminderInMinutes calls GetFirstPopupReminder to find the
 * first entry whose method equals popup, ignoring case, and returns null when the list is null or
 * has no such entry.
 */
using System.Collections.Generic;
using System.Linq;

namespace XCalendarApp.GoogleProvider.ProviderTypes
{
    public static class Extensions
    {
        public static Reminder GetFirstPopupReminder(this List<Reminder> reminders)
        {
            if (reminders == null) return null;

            return reminders.FirstOrDefault(r => "popup".Equals(r.method, System.StringComparison.OrdinalIgnoreCase));
        }

        public static int? GetPopupReminderInMinutes(this List<Reminder> reminders)
        {
            var r = reminders.GetFirstPopupReminder();
            if (r == null) return null;

            return r.minutes;
        }
    }
}
