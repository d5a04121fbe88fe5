using System;
using XCalendarApp.Common;
using XCalendarApp.Common.Timezones.DateTimes;

namespace XCalendarApp.Native.Droid.Util
{
    public static class DateTimeExtensions
    {
        private static readonly DateTime BaseTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Milliseconds since the Unix epoch in UTC, the unit Android notification timestamps use;
        /// for example 1970-01-01 00:00:01 UTC gives 1000.
        /// </summary>
        public static long ToTimeStamp(this UtcDateTime utcDt)
        {
            TimeSpan diff = utcDt - new UtcDateTime(BaseTime);
            // The cast drops any fractional milliseconds.
            var timestamp = (long)diff.TotalMilliseconds;

            return timestamp;
        }

        /// <summary>
        /// The reverse of ToTimeStamp: milliseconds since the Unix epoch, as Android intents
        /// carry them, to a UTC date and time; for example 1000 gives 1970-01-01 00:00:01 UTC.
        /// </summary>
        public static UtcDateTime ToUtcDateTime(this long timestamp)
        {
            return new UtcDateTime(BaseTime.AddMilliseconds(timestamp));
        }
    }
}
