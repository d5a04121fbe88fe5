/*
 * Produces the seven weekday labels for a week header, ordered to begin at the configured first
 * day of the week. Each static property builds a fresh instance with its own pattern, so the
 * labels reflect the setting and the current culture at the moment of the call.
 */
using System;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Extensions;

namespace XCalendarApp.Native.ViewModels.Common
{
	public class WeekHeaderDescription
	{
		private WeekHeaderDescription(string datePattern)
		{
			// 1 April 2013 is a Monday, so by default the labels run Monday to Sunday; the switch
			// moves the start back to a Sunday or a Saturday, and any other FirstDayOfWeek value
			// keeps Monday.
			DateTime start = new DateTime(2013, 04, 01);

			switch (ApplicationSettings.Instance.FirstDayOfWeek)
			{
				case DayOfWeek.Sunday:
					start = start.AddDays(-1);
					break;
				case DayOfWeek.Saturday:
					start = start.AddDays(-2);
					break;
			}

			// "1" is not a date pattern but a marker for one-letter labels: the short weekday name
			// is formatted and only its first character is kept.
			if (datePattern == "1")
			{
				this.FirstDayOfWeek = start.AddDays(0).ToString(ShortWeekdayPattern).SafeSubstring(0, 1);
				this.SecondDayOfWeek = start.AddDays(1).ToString(ShortWeekdayPattern).SafeSubstring(0, 1);
				this.ThirdDayOfWeek = start.AddDays(2).ToString(ShortWeekdayPattern).SafeSubstring(0, 1);
				this.FourthDayOfWeek = start.AddDays(3).ToString(ShortWeekdayPattern).SafeSubstring(0, 1);
				this.FifthDayOfWeek = start.AddDays(4).ToString(ShortWeekdayPattern).SafeSubstring(0, 1);
				this.SixthDayOfWeek = start.AddDays(5).ToString(ShortWeekdayPattern).SafeSubstring(0, 1);
				this.SeventhDayOfWeek = start.AddDays(6).ToString(ShortWeekdayPattern).SafeSubstring(0, 1);
			}
			else
			{
				// Other patterns go straight to DateTime.ToString, so "ddd" and "dddd" give
				// abbreviated and full day names in the current culture.
				this.FirstDayOfWeek = start.AddDays(0).ToString(datePattern);
				this.SecondDayOfWeek = start.AddDays(1).ToString(datePattern);
				this.ThirdDayOfWeek = start.AddDays(2).ToString(datePattern);
				this.FourthDayOfWeek = start.AddDays(3).ToString(datePattern);
				this.FifthDayOfWeek = start.AddDays(4).ToString(datePattern);
				this.SixthDayOfWeek = start.AddDays(5).ToString(datePattern);
				this.SeventhDayOfWeek = start.AddDays(6).ToString(datePattern);
			}
		}

		public static WeekHeaderDescription WeekHeaderLongDescription
		{
			get
			{
				return new WeekHeaderDescription(LongWeekdayPattern);
			}
		}

		public static WeekHeaderDescription WeekHeaderShortDescription
		{
			get
			{
				return new WeekHeaderDescription(ShortWeekdayPattern);
			}
		}

		public static WeekHeaderDescription WeekHeaderOneLetterDescription
		{
			get
			{
				return new WeekHeaderDescription("1");
			}
		}

		public string FirstDayOfWeek { get; protected set; }
		public string SecondDayOfWeek { get; protected set; }
		public string ThirdDayOfWeek { get; protected set; }
		public string FourthDayOfWeek { get; protected set; }
		public string FifthDayOfWeek { get; protected set; }
		public string SixthDayOfWeek { get; protected set; }
		public string SeventhDayOfWeek { get; protected set; }


		private const string ShortWeekdayPattern = "ddd";
		private const string LongWeekdayPattern = "dddd";
	}
}
