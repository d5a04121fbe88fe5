using System;
using BraneLin.Apps.Common.Timezones;
using TimeZoneConverter;

namespace BraneLin.Apps.Common.Droid.Timezones
{
	class TimeZoneService : TimeZoneServiceBase
	{
		public TimeZoneService() : base()
		{
			this.ClearCachedData();

			try
			{
				// Read only to initialize TimeZoneConverter early; the value is discarded.
				var _ = TZConvert.KnownIanaTimeZoneNames;
			}
			catch (TimeZoneNotFoundException)
			{
				// Known Android bug in fetching timezone: http://stackoverflow.com/questions/23034085/android-timezone-not-found-exception
				// This should catch this problem in a subsequent call by initializing TimeZoneConverter.
			}
		}

		public override string GetCurrentIanaTimezoneId()
		{
			return TimeZoneInfo.Local.Id;
		}

		public override string GetCurrenWindowsTimezoneId()
		{
			// Returns null when the IANA id has no Windows mapping.
			if (TZConvert.TryIanaToWindows(GetCurrentIanaTimezoneId(), out string windowsZone))
			{
				return windowsZone;
			}

			return null;
		}
	}
}
