/*
 * Converts between Graph DateTimeTimeZone values and the app's TZDateTime, using TimeZoneHelper to
 * map zones. In both directions, all-day values are midnight dates with zone id 0. Timed values
 * carry the event's original zone, and going out they are written with that zone's Windows id.
 */
using System;
using BraneLin.Apps.Common.Diagnostics;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Common.TimeZones;
using ProviderTypes = XCalendarApp.MicrosoftProvider.ProviderTypes;

namespace XCalendarApp.MicrosoftGraphProvider
{
    public class DateTimeTimeZoneHelper
    {
        public static TZDateTime CreateTZDateTime(bool isAllDay, ProviderTypes.DateTimeTimeZone dttz, string originalTimeZone)
        {
            var dt = dttz.DateTime;
            DebugCheck.Assert(dt.Kind == DateTimeKind.Unspecified);

            if (isAllDay)
            {
                DebugCheck.Assert(dt.Date == dt);
                // All-day values become floating dates with zone 0. The provider's time zone
                // string and originalTimeZone are not used.
                return new TZDateTime(dt, 0);
            }

            var tzOriginal = TimeZoneHelper.Instance.GetTimeZone(originalTimeZone);

            // A UTC wall time is handed over as raw ticks with the original zone. Any other value
            // uses the DateTime constructor with that zone.
            if (dttz.TimeZone == "UTC")
            {
                return new TZDateTime(dt.Ticks, tzOriginal.DallaLinId);
            }
            else
            {
                return new TZDateTime(
                    dt,
                    tzOriginal.DallaLinId);
            }
        }

        /// <summary>
        /// All-day values go out as the bare date labelled "UTC". Timed values go out as the
        /// unspecified wall time with the Windows id of the TZDateTime's zone.
        /// </summary>
        public static ProviderTypes.DateTimeTimeZone CreateDateTimeTimeZone(bool isAllDay, TZDateTime dateTime)
        {
            var dt = dateTime.UnspecifiedDateTime;

            if (isAllDay)
            {
                DebugCheck.Assert(dateTime.TimeZoneId == 0);
                DebugCheck.Assert(dt.Date == dt);

                return new ProviderTypes.DateTimeTimeZone()
                {
                    DateTime = dt,
                    TimeZone = "UTC"
                };
            }
            else
            {
                var tz = TimeZoneHelper.Instance.GetTimeZone(dateTime.TimeZoneId).WindowsTimeZoneId;

                return new ProviderTypes.DateTimeTimeZone()
                {
                    DateTime = dt,
                    TimeZone = tz
                };
            }
        }
    }
}
