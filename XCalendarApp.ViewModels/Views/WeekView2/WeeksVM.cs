/*
 * Supplies the pages of the paged week view, where page position N is the week starting N*7 days
 * after the first application date. Creating a page fills in its header texts, seven empty day
 * models and a six-row month overview. It then starts a background load of each day's calendar
 * items and returns without waiting for it. Later updates reload only the days whose range
 * overlaps the changed range. Each day's items come from a date-range query and are sorted and
 * clipped to that day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrideTia.Apps.ViewModels;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;
using BraneLin.Apps.Common.Threading;
using XCalendarApp.Model.Updates;
using XCalendarApp.Queries.CalendarItems;
using XCalendarApp.ViewModels.Colors;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Extensions;
using XCalendarApp.ViewModels.Main;
using XCalendarApp.ViewModels.Themes;
using XCalendarApp.ViewModels.Views.ContentView;
using XCalendarApp.ViewModels.Views.WeekView.Settings;
using XCalendarApp.ViewModels.Views.WeekView;

namespace XCalendarApp.ViewModels.Views.WeekView2;

/// <summary>
/// View for a single week, displays that weeks calendar items.
/// </summary>
public class WeeksVM : ContentViewPagesBase<WeekVM>
{
	#region Abstract methods implementation
	public override ContentViewType CurrentView => ContentViewType.Week;

	public static bool ShowWeekNumbers => ApplicationSettings.Instance.ShowWeekNumbers;

	public WeeksVM(AppDate initialDate) : base(initialDate)
	{}

	protected override int PositionCount => ApplicationDates.TotalWeekCount;

	/// <summary>
	/// Inverse of CalculatePagePosition: position 2 gives the first application date plus 14 days.
	/// </summary>
	public override AppDate GetDate(int position) => ApplicationDates.FirstDayOfApplication.AddDays(position * 7);

	/// <summary>
	/// The cast applies to TotalDays before the integer division, so only whole weeks are counted:
	/// a week start 15 days after the first application date gives position 2.
	/// </summary>
	protected override int CalculatePagePosition(AppDate dt) => (int) (dt.GetFirstDayOfWeek() - ApplicationDates.FirstDayOfApplication).TotalDays / 7; 
	#endregion

	/// <summary>
	/// Column-first ordering is chosen when the configured default layout is ColumnsWithSubRows.
	/// </summary>
	public static (short row, short column) CalculatePosition(int i, int rowSize, int columnSize) => CalculatePosition(i, WeekViewSettings.Instance.DefaultWeekViewType == WeekViewType.ColumnsWithSubRows, rowSize, columnSize);

	/// <summary>
	/// Maps a running index to a grid cell. Column-first fills each row across, so i = 5 with
	/// columnSize 3 gives row 1, column 2. Otherwise cells fill down each column, so i = 5 with
	/// rowSize 3 gives row 2, column 1.
	/// </summary>
	public static (short row, short column) CalculatePosition(int i, bool columnFirst, int rowSize, int columnSize)
	{
		if (columnFirst)
		{
			return ((short) (i / columnSize), (short) (i % columnSize));
		}
	
		return ((short) (i % rowSize), (short) (i / rowSize));
	}

	protected override WeekVM CreatePage(AppDate dt)
	{
		// Create the specific week
		AppDate today = AppDate.Today;
		// The page covers the whole week that contains dt, whichever day of that week dt is.
		AppDate startDay = dt.GetFirstDayOfWeek();
		AppDate endDay = dt.GetLastDayOfWeek();

		WeekVM week = new()
		{
			FirstDayOfWeek = startDay,
			WeekNumber = ApplicationSettings.Instance.ShowWeekNumbers ? VMBase.Localizer.GetString("WeekNumberTitle") + " " + dt.GetWeekNumber() : string.Empty,
		};

		// Calculate the week name text
		string weekName = "";

		// Different month: worst case "mmmmmm / mmmmmmmm" 18 char (without year)
		if (startDay.Month != endDay.Month)
		{
			// A week that crosses a month boundary gets both short month names, with the end year
			// added when that year is not the current one.
			weekName = startDay.ToString("MMM") + " / " + endDay.ToString("MMM");

			if (endDay.Year != AppDate.Today.Year)
			{
				weekName += " " + endDay.ToString("yyyy");
			}
		}
		// Same month: worst case "MMMMMMMMMMMM" 12 char (without year)
		else
		{
			// Within one month, the full month name is enough for the current year; other years
			// use the short name plus the year.
			weekName = startDay.Year == AppDate.Today.Year ? startDay.ToString("MMMM") : startDay.ToString("MMM yyyy");
		}

		week.WeekName = weekName;

		// Add all of the days for this week (empty)
		week.Days = BuildWeekDays(startDay);
			
		// Add the month overview for this week
		week.Month = CreateWeekMonth(startDay);

		// This load is not awaited, so the page is returned with empty days and the items are
		// filled in later; UpdateRange.All makes every day qualify for loading.
		ThreadHelper.RunInBackground(() => UpdateCalendarItems(week, UpdateRange.All));

		return week;

		WeekDayVM[] BuildWeekDays(AppDate dtStart)
		{
			// today is captured once in CreatePage, so all seven IsToday flags compare against the
			// same date.
			WeekDayVM[] days = new WeekDayVM[7];

			for (int i = 0; i < 7; i++)
			{
				AppDate day = dtStart.AddDays(i);

				days[i] = new WeekDayVM
				{
					Date = day,
					IsToday = day == today,
					Weekday = day.DayOfWeek,
					Name = $"{day.Day} {day.ToString("dddd")}",
					ScreenIndex = i,
				};
			}

			return days;
		}
	}

	private WeekMonthVM CreateWeekMonth(AppDate startOfWeekSelectedDate)
	{
		AppDate dtFirstDay = startOfWeekSelectedDate.GetFirstDayOfMonth();

		WeekMonthVM month = new()
		{
			Title = dtFirstDay.ToString("MMMM"),
			FirstDayOfMonth = dtFirstDay,
			WeekHeaderDescription = WeekHeaderDescription.WeekHeaderOneLetterDescription,
		};

		List<WeekMonthVM.WeekMonthWeekVM> weeks = CreateMonthWeeks(dtFirstDay, startOfWeekSelectedDate);

		// Pads the overview to six rows so its grid has the same height whatever the month length.
		while(weeks.Count() < 6 )
		{
			weeks.Add(WeekMonthVM.WeekMonthWeekVM.EmptyWeek);
		}

		month.Weeks = weeks.ToArray();
		return month;
	}

	private List<WeekMonthVM.WeekMonthWeekVM> CreateMonthWeeks(AppDate firstDayOfMonth, AppDate startOfWeekSelectedDate)
	{
		//Find the first day of a week that precedes or is the first day of this month
		AppDate firstDayOfLast = firstDayOfMonth;
		AppDate firstDayOfWeekDate = firstDayOfLast;

		var dowFirst = ApplicationSettings.Instance.FirstDayOfWeek;                                     // day of week to use as start of the week

		// Walks back from the first of the month to the configured first weekday; for example, a
		// month starting on Wednesday with Monday as week start begins its first row two days
		// earlier.
		while (firstDayOfWeekDate.DayOfWeek != dowFirst)
		{
			firstDayOfWeekDate = firstDayOfWeekDate.AddDays(-1);
		}

		var monthWeeks = new List<WeekMonthVM.WeekMonthWeekVM>();

		AppDate lastDay = firstDayOfLast.AddMonths(1);

		 //Create the weeks for this month 
		for (; firstDayOfWeekDate < lastDay; firstDayOfWeekDate = firstDayOfWeekDate.AddDays(7))
		{
			// Rows are added while their start lies before the first day of the next month, so the
			// last row can run into the following month; the row whose start equals the selected
			// week's start is highlighted.
			var weekToAdd = BuildMonthWeek(firstDayOfWeekDate, firstDayOfWeekDate == startOfWeekSelectedDate);

			monthWeeks.Add(weekToAdd);
		}

		return monthWeeks;
	}

	private WeekMonthVM.WeekMonthWeekVM BuildMonthWeek(AppDate firstDayOfWeekDate, bool selectedWeek)
	{
		var monthWeek = new WeekMonthVM.WeekMonthWeekVM
		{
			FirstDayOfWeek = firstDayOfWeekDate,
			WeekNumber = firstDayOfWeekDate.GetWeekNumber().ToString(),
		};

		SetDay(monthWeek, 0, firstDayOfWeekDate, selectedWeek);
		SetDay(monthWeek, 1, firstDayOfWeekDate, selectedWeek);
		SetDay(monthWeek, 2, firstDayOfWeekDate, selectedWeek);
		SetDay(monthWeek, 3, firstDayOfWeekDate, selectedWeek);
		SetDay(monthWeek, 4, firstDayOfWeekDate, selectedWeek);
		SetDay(monthWeek, 5, firstDayOfWeekDate, selectedWeek);
		SetDay(monthWeek, 6, firstDayOfWeekDate, selectedWeek);

		return monthWeek;
	}

	/// <summary>
	/// Today's number uses the signal colour in any week; other days use normal chrome text in the
	/// selected week and the dimmed colour elsewhere.
	/// </summary>
	private void SetDay(WeekMonthVM.WeekMonthWeekVM week, int i, AppDate firstDayOfWeekDate, bool selectedWeek)
	{
		AppDate day = firstDayOfWeekDate.AddDays(i);
		week.Day[i] = day.Day.ToString();
		if (day == AppDate.Today)
		{
			week.DayColor[i] = ThemeController.Instance.SignalColor;
		}
		else
		{
			week.DayColor[i] = (selectedWeek) ? ThemeController.Instance.GetChromeTextColor() : ThemeController.Instance.GetDisabledChromeTextColor();
		}
	}

	protected override bool IsUpdated(WeekVM pageVM, UpdateRange updateRange)
	{
		// A page needs reloading when the update range touches its seven days, from the first day
		// up to the first day of the next week.
		return updateRange.IsUpdated(pageVM.FirstDayOfWeek, pageVM.FirstDayOfWeek.AddDays(7));
	}

	protected override void UpdateCalendarItems(WeekVM week, UpdateRange updateRange)
	{
		// Update the data per day
		foreach (WeekDayVM day in week.Days)
		{
			AppDate dayStartDate = day.Date;
			AppDate dayEndDate = dayStartDate.AddDays(1);

			// Only update the day if required
			if (updateRange.IsUpdated(dayStartDate, dayEndDate))
			{
				// Days outside the update range keep their existing list; each affected day gets a
				// freshly built list that replaces the old one.
				List<WeekDayCalendarItemVM> calendarItems = BuildCalendarItemsForDay(dayStartDate, dayEndDate);

				day.CalendarItems = calendarItems;
			}
		}
	}

	private List<WeekDayCalendarItemVM> BuildCalendarItemsForDay(AppDate dayStartDate, AppDate dayEndDate)
	{
		List<WeekDayCalendarItemVM> calendarItems = new List<WeekDayCalendarItemVM>();

		// Items are sorted by start time, and for equal starts the item that ends later comes
		// first.
		foreach (ICalendarItem item in Mediator.Send<CalendarItemsByDateRangeQuery, List<ICalendarItem>>(
					new CalendarItemsByDateRangeQuery(dayStartDate, dayEndDate))
				.OrderBy(a => a.AppStartDateTime).ThenByDescending(a => a.AppEndDateTime)
				.ToList())
		{
			string? time = null;

			// Items carried over from an earlier day and all-day items get no time label.
			if (!item.IsAllDay && item.AppStartDateTime >= dayStartDate)
			{
				time = item.AppStartDateTime.ToTimeFormatH();
			}

			// Start and end are clipped to this day, so an item from 22:00 to 02:00 that the query
			// returns for both days appears as 22:00 to midnight on the first day and midnight to
			// 02:00 on the second.
			WeekDayCalendarItemVM vm = new()
			{
				AppStartDateTime = item.AppStartDateTime < dayStartDate ? dayStartDate.ToAppDateTime() : item.AppStartDateTime,
				AppEndDateTime = item.AppEndDateTime > dayEndDate ? dayEndDate.ToAppDateTime() : item.AppEndDateTime,
				Time = time,
				Text = item.Subject ?? "",
				IsAllDay = item.IsAllDay,
				UniqueModelID = item.UniqueModelID,
				CalendarItemType = item.CalendarItemType,
				Color = CategoryColors.GetColor(item.CategoryID),
				RsvpStatus = item.RsvpStatus,
			};

			calendarItems.Add(vm);
		}

		return calendarItems;
	}

}
