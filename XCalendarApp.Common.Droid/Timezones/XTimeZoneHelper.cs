/*
 * Maps the app's time zone descriptions to the platform's TimeZoneInfo, using a dictionary of
 * system zones keyed by Id and built once per instance. It also wraps the TimeZoneInfo
 * conversions. ClearCachedData resets culture and time zone caches so later lookups see device
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using XCalendarApp.Common.Timezones;

namespace XCalendarApp.Common.Droid.Timezones
{
	public class XTimeZoneHelper : IXTimeZoneHelper
	{
		private Dictionary<string, TimeZoneInfo> lookupTimeZone = TimeZoneInfo.GetSystemTimeZones().ToDictionary(tzi => tzi.Id);

		public TimeZoneInfo GetSystemTimeZoneInfo(XTimeZone xTimeZoneMapper)
		{
			// Candidate ids are tried in order and the first present on the device wins; null
			// means none matched.
			foreach (var windowsTimeZone in xTimeZoneMapper.OlsonTimeZones)
			{
				if (lookupTimeZone.TryGetValue(windowsTimeZone, out var googleTimeZone))
				{
					return googleTimeZone;
				}
			}
			return null;
		}
		public DateTime ConvertTime(DateTime dateTime, TimeZoneInfo sourceTimeZone, TimeZoneInfo destinationTimeZone)
		{
			// TimeZoneInfo throws ArgumentException when the Kind of dateTime conflicts with the
			// source zone, for example Utc Kind with a non-UTC source.
			return TimeZoneInfo.ConvertTime(dateTime, sourceTimeZone, destinationTimeZone);
		}
		public DateTime ConvertTimeToUtc(DateTime dateTime, TimeZoneInfo sourceTimeZone)
		{
			return TimeZoneInfo.ConvertTimeToUtc(dateTime, sourceTimeZone);
		}
		public DateTime ConvertTimeFromUtc(DateTime dateTime, TimeZoneInfo destinationTimeZone)
		{
			return TimeZoneInfo.ConvertTimeFromUtc(dateTime, destinationTimeZone);
		}
		public string GetLocalOlsonId()
		{
			return TimeZoneInfo.Local.Id;
		}
		public void ClearCachedData()
		{
			CultureInfo.CurrentCulture?.ClearCachedData();
			CultureInfo.CurrentUICulture?.ClearCachedData();
			CultureInfo.DefaultThreadCurrentCulture?.ClearCachedData();
			CultureInfo.DefaultThreadCurrentUICulture?.ClearCachedData();
			TimeZoneInfo.ClearCachedData();
		}
	}
}
