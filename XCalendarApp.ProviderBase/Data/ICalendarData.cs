/*
 * Read-only view of a calendar's identity, display flags, provider IDs, sync state, time zone ID
 * and notification subscription bookkeeping; both timestamps are nullable, so either may be
 * absent.
 */
using XCalendarApp.Common.Timezones.DateTimes;

namespace XCalendarApp.ProviderBase.Data
{
    public interface ICalendarData
    {
        Guid CalendarID { get; }
        int CategoryID { get; }
        bool Display { get; }
        bool HideOnWidget { get; }
        UtcDateTime? LastReceiveAttempt { get; }
        string Name { get; }
        UtcDateTime? NextNotificationSubscriptionDateTime { get; }
        int NotificationSubscriptionErrorCount { get; }
        string NotificationSubscriptionProviderID { get; }
        string ProviderCalendarID { get; }
        string SyncState { get; }
        string TimeZoneID { get; }
    }
}
