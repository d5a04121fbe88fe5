/*
 * Converts between UTC and the app's time, taken as the device's local zone, and clears cached
 * culture and time zone data.
 */
using System.Diagnostics.Contracts;
using BraneLin.Apps.Common.Extensions;

namespace BraneLin.Apps.Common.Timezones
{
	public abstract class TimeZoneServiceBase : ITimeZoneService
	{


		public abstract string GetCurrentIanaTimezoneId();
		public abstract string GetCurrenWindowsTimezoneId();

		public void ClearCachedData()
		{
			System.Globalization.CultureInfo.CurrentCulture?.ClearCachedData();
			System.Globalization.CultureInfo.CurrentUICulture?.ClearCachedData();
			System.Globalization.CultureInfo.DefaultThreadCurrentCulture?.ClearCachedData();
			System.Globalization.CultureInfo.DefaultThreadCurrentUICulture?.ClearCachedData();
			// Clearing lets the next use of TimeZoneInfo.Local pick up a changed system zone.
			TimeZoneInfo.ClearCachedData();
		}

		//dateTime - app tid, låt appen vara ansvarig för appens tz
		public DateTime AppToUtcDateTime(DateTime dateTime)
		{
            // Example: in a zone at UTC+2, 12:00 becomes 10:00 UTC.
            return TimeZoneInfo.ConvertTimeToUtc(dateTime, TimeZoneInfo.Local);
        }

		//utcDateTime - omvandla till app tz
		public DateTime UtcToAppDateTime(DateTime utcDateTime)
		{
			return TimeZoneInfo.ConvertTimeFromUtc(utcDateTime, TimeZoneInfo.Local);
        }
    }
}
