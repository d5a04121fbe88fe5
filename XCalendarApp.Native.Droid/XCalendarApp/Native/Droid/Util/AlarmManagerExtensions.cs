/*
 * Schedules an exact alarm for a UTC time by converting it to the device's elapsed-realtime clock.
 * It uses the variant that may fire in idle mode where the platform supports it.
 */
namespace XCalendarApp.Native.Droid.Util {
    using System;
    using Android.App;
    using Android.OS;
    using XCalendarApp.Common.Timezones.DateTimes;

    public static class AlarmManagerExtensions {

        public static void SetExact(this AlarmManager alarmManager, UtcDateTime dtAlarm, PendingIntent pendingIntent, bool allowWhileIdle) {
            // Converts to an offset from now. For example, an alarm 90 s ahead gives 90000, added
            // to the current elapsed realtime. A past time gives a negative offset, and Android
            // fires past-due alarms at once.
            long triggerAt = (long)(dtAlarm.DateTime - DateTime.UtcNow).TotalMilliseconds;
            long wakeup = SystemClock.ElapsedRealtime() + triggerAt;

            // SetExactAndAllowWhileIdle exists from API 23 (M), so older devices, or callers
            // passing false, use plain SetExact.
            if((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.M && allowWhileIdle) {
                alarmManager.SetExactAndAllowWhileIdle(AlarmType.ElapsedRealtimeWakeup, wakeup, pendingIntent);
            } else {
                alarmManager.SetExact(AlarmType.ElapsedRealtimeWakeup, wakeup, pendingIntent);
            }
        }
    }
}
