/*
 * Provides day-view pages, one per day of the application's date range. CreatePage fills a day's
 * labels and starts a background load. UpdateCalendarItems reads the model's items for the day and
 * splits them into whole-day and hourly lists. It lays out only the hourly ones before assigning
 * both lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Responsiveness;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Updates;
using XCalendarApp.Native.ViewModels.Common;
using XCalendarApp.Native.ViewModels.Main;
using XCalendarApp.Native.ViewModels.Views.ContentView;
using XCalendarApp.Native.ViewModels.Views.DayView;

namespace XCalendarApp.Native.ViewModels.DayView
{
    public class DaysVM : ContentViewPagesBase<DayVM>
	{
		public override ContentViewType CurrentView => ContentViewType.Day;

		public DaysVM(AppDate initialDate) : base(initialDate)
		{
		}

		protected override int PositionCount => ApplicationDates.TotalDayCount;

		public override AppDate GetDate(int position)
		{
			return ApplicationDates.FirstDayOfApplication.AddDays(position);
		}

		public override int GetPagePosition(AppDate dt)
		{
			// Counts the days from the first application day to dt, truncated to an int.
			return (int)(dt - ApplicationDates.FirstDayOfApplication).TotalDays;
		}

		protected override DayVM CreatePage(AppDate dt)
		{
			var today = AppDate.Today;
			// Only today's page gets the shared time ticker. The month label includes the year
			// only outside the current year, and the week label is empty when week numbers are
			// off.
			var day = new DayVM
			{
				DayDate = dt,
				IsToday = (dt == today),
				TimeTickerVM = (dt == today ? TimeTickerVM.Instance : null),
				DayName = dt.GetCustomizedDayNameWithNumber(),
				MonthName = ((dt.Year == today.Year) ? (dt.ToString("MMMM")) : (dt.ToString("MMM yyyy"))),
				WeekNumber = ApplicationSettings.Instance.ShowWeekNumbers ? Localizer.GetString("WeekNumberTitle") + " " + dt.GetWeekNumber().ToString() : string.Empty
			};

			// Items load in the background, after the page has already been returned.
			ApplicationResponsiveness.RunInBackground(() =>
			{
				UpdateCalendarItems(day, UpdateRange.All);
			}, nameof(CreatePage));

			return day;
		}

		protected override bool IsUpdated(DayVM pageVM, UpdateRange updateRange)
		{
			// Checks the range against this day, from its start to the next day's start.
			return updateRange.IsUpdated(pageVM.DayDate, pageVM.DayDate.AddDays(1));
		}

		protected override void UpdateCalendarItems(DayVM day, UpdateRange updateRange)
		{
			var dayStartDate = day.DayDate;
			var dayEndDate = dayStartDate.AddDays(1);
			var allCalendarItems = BuildCalendarItemsForDay(dayStartDate, dayEndDate);
			day.WholeDayCalendarItems = allCalendarItems.Where(a => a.IsAllDay).ToList();

			var hourCalendarItems = allCalendarItems.Where(a => !a.IsAllDay).ToList();
			var locationInputs = new List<IDayCalendarItemLocation>(hourCalendarItems);
			// The layout calculator runs only when there are hourly items.
			if (locationInputs.Count > 0)
			{
				new DayCalendarItemLocationCalculator().Calculate(locationInputs);
			}
			day.HourCalendarItems = hourCalendarItems;
		}

		private List<DayViewCalendarItemVM> BuildCalendarItemsForDay(AppDate dayStartDate, AppDate dayEndDate)
		{
			var calendarItems = new List<DayViewCalendarItemVM>();
			// Sorted by start, and among equal starts the longest item comes first; row indexes
			// follow this order.
			List<ICalendarItem> data = mModel.GetCalendarItems(dayStartDate, dayEndDate).OrderBy(a => a.AppStartDateTime).ThenByDescending(a => a.AppEndDateTime).ToList();
			var rowIndexWholeDayGrid = 0;
			foreach (var calendarItem in data)
			{
				string text = null;
				// A time prefix is added only for timed items that start on or after this day's
				// start. An item from 22:00 the day before shows only its subject.
				if (!calendarItem.IsAllDay && calendarItem.AppStartDateTime >= dayStartDate)
				{
					text = calendarItem.AppStartDateTime.ToTimeFormatH();
				}

				// Start and end are clamped to this day, so an item from 22:00 yesterday to 09:00
				// today shows from 00:00 to 09:00.
				var vm = new DayViewCalendarItemVM
				{
					AppStartDateTime = (calendarItem.AppStartDateTime < dayStartDate ? dayStartDate.ToAppDateTime() : calendarItem.AppStartDateTime),
					AppEndDateTime = (calendarItem.AppEndDateTime > dayEndDate ? dayEndDate.ToAppDateTime() : calendarItem.AppEndDateTime),
					Text = (string.IsNullOrEmpty(text) ? (calendarItem.Subject) : (text + " " + calendarItem.Subject)),
					IsAllDay = calendarItem.IsAllDay,
					UniqueModelID = calendarItem.UniqueModelID,
					CalendarItemType = calendarItem.CalendarItemType,
					RowIndexWholeDayGrid = rowIndexWholeDayGrid,
					Color = Colors.CategoryColors.GetColor(calendarItem.CategoryID),
					RsvpStatus = calendarItem.RsvpStatus
				};
				// A non-empty location goes on its own line below the text.
				if (!string.IsNullOrEmpty(calendarItem.Location))
				{
					vm.Text += Environment.NewLine + calendarItem.Location;
				}
				// Only all-day items advance the counter, so they get rows 0, 1, 2 in sort order.
				// A timed item carries the count of all-day items sorted before it.
				if (calendarItem.IsAllDay)
				{
					rowIndexWholeDayGrid++;
				}
				calendarItems.Add(vm);
			}
			return calendarItems;
		}
	}
}
