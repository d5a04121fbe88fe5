using XCalendarApp.Common;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.TimeZones;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.MicrosoftProvider.ProviderTypes;

namespace XCalendarApp.MicrosoftProvider
{
	public class DateTimeTimeZoneHelper
	{
        /// <summary>
        /// Turns a service date and zone into the app's date. All-day values stay as local midnight
        /// with no conversion, and other times are tied to the event's original time zone.
        /// </summary>
        public static TZDateTime CreateTZDateTime(bool isAllDay, DateTimeTimeZone dttz, string originalTimeZone)
        {
            // Service dates are expected to carry no kind; the zone comes only from the separate
            // field.
            System.DateTime dt = dttz.DateTime;
            BraneLin.Apps.Common.Diagnostics.DebugCheck.Assert(dt.Kind == System.DateTimeKind.Unspecified);
            if (isAllDay)
            {
                //Android source for all day is local time midnight... so we don't need todo conversions either.
                BraneLin.Apps.Common.Diagnostics.DebugCheck.Assert(dt.Date == dt);
                return new TZDateTime(
                    dt,
                    WdsDateTime.AllDayTimeZoneId);
            }
            else
            {
                //for non-all day, we'll just force it into the webservice's timezone 
                XTimeZone originalTz = TimeZoneHelper.Instance.GetTimeZone(originalTimeZone);
                // For a value marked "UTC", the ticks are passed on their own rather than as a
                // DateTime. That makes TZDateTime build a different value from the wall-clock path
                // below.
                if (dttz.TimeZone == "UTC")
                {
                    return new TZDateTime(dt.Ticks, originalTz.DallaLinId);
                }
                else
                {
                    return new TZDateTime(dt, originalTz.DallaLinId);
                }
            }
        }

		/// <summary>
		/// The reverse of CreateTZDateTime. All-day dates go out as midnight marked "UTC", and
		/// other dates go out with the Windows id of their own zone.
		/// </summary>
		public static DateTimeTimeZone CreateDateTimeTimeZone(bool isAllDay, TZDateTime dateTime)
		{
			System.DateTime dateTimeValue = dateTime.UnspecifiedDateTime;
			if (isAllDay)
			{
				//Android source for all day is local time midnight... so we don't need todo conversions either.
				BraneLin.Apps.Common.Diagnostics.DebugCheck.Assert(dateTime.TimeZoneId == WdsDateTime.AllDayTimeZoneId); 
				BraneLin.Apps.Common.Diagnostics.DebugCheck.Assert(dateTimeValue.Date == dateTimeValue);
				return new DateTimeTimeZone { DateTime = dateTimeValue, TimeZone = "UTC" };
			}
			else
			{
				//for non-all day, we'll send it in its own timezone...
				string winTZID = TimeZoneHelper.Instance.GetTimeZone(dateTime.TimeZoneId).WindowsTimeZoneId;
				return new DateTimeTimeZone { DateTime = dateTimeValue, TimeZone = winTZID };
			}
		}
	}
}
