/*
 * Gives the current time zone in IANA and Windows forms and converts between UTC and app times.
 */
using System;

namespace BraneLin.Apps.Common.Timezones;

public interface ITimeZoneService
{
	void ClearCachedData();
	string GetCurrentIanaTimezoneId();
	string GetCurrenWindowsTimezoneId();
	DateTime UtcToAppDateTime(DateTime utcDateTime);
	DateTime AppToUtcDateTime(DateTime utcDateTime);
}
