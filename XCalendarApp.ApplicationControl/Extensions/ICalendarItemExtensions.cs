/*
 * Calendar item helpers: a birthday type test and the reminder's UTC firing time.
 */
using XCalendarApp.Model.Data;

namespace XCalendarApp.ApplicationControl.Extensions
{
	public static class ICalendarItemExtensions
	{
		public static bool IsBirthday (this ICalendarItem calendarItem)
		{
			return calendarItem.CalendarItemType == CalendarItemType.Birthday;
		}

		public static Common.Timezones.DateTimes.UtcDateTime? ReminderTime(this ICalendarItem ci)
		{
			if (ci.ReminderMinutesBeforeStart.HasValue)
			{
				if (ci.AppStartDateTime.IsValidTime())
				{
					var start = ci.AppStartDateTime.ToUtcDateTime();
					// A start of 10:00 UTC with 15 minutes before gives 09:45; a missing offset or
					// invalid start returns null.
					return start.AddMinutes(-1* ci.ReminderMinutesBeforeStart.Value);
				}
			}

			return null;
		}
	}
}
