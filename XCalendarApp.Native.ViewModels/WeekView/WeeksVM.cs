/*
 * Maps a scrolling page position to one week and builds a WeekVM for each week shown. Position n
 * is the week starting n*7 days after the application's first day, and a date maps back through
 * the start of its own week. Creating a page fills in the headers and seven day columns at once,
 * then loads calendar items on a background task. Later updates rebuild the items of weeks whose
 * range the update touches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Responsiveness;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Updates;
using XCalendarApp.Native.ViewModels.Colors;
using XCalendarApp.Native.ViewModels.Common;
using XCalendarApp.Native.ViewModels.DayView;
using XCalendarApp.Native.ViewModels.Main;
using XCalendarApp.Native.ViewModels.Views.ContentView;
using XCalendarApp.Native.ViewModels.Views.DayView;
using XCalendarApp.Native.ViewModels.Views.WeekView;

namespace XCalendarApp.Native.ViewModels.WeekView
{
	public class WeeksVM : ContentViewPagesBase<WeekVM>
	{
		#region Constructors

		public override ContentViewType CurrentView
		{
			get { return ContentViewType.Week; }
		}

		public WeeksVM(AppDate initialDate) : base(initialDate)
		{
		}

		#endregion

		#region Base class abstract method implementations

		protected override int PositionCount
		{
			get { return ApplicationDates.TotalWeekCount; }
		}

		public override AppDate GetDate(int position)
		{
			return ApplicationDates.FirstDayOfApplication.AddDays(position * 7);
		}

		public override int GetPagePosition(AppDate dt)
		{
			var dtFirstDayOfWeek = dt.GetFirstDayOfWeek();
			// The cast applies to TotalDays before the integer division, which truncates; if the
			// week containing dt starts 14 days after FirstDayOfApplication, the position is 2.
			var weekCount = (int)(dtFirstDayOfWeek - ApplicationDates.FirstDayOfApplication).TotalDays / 7;
			return weekCount;
		}

		protected override WeekVM CreatePage(AppDate dt)
		{
			var today = AppDate.Today;
			var dtFirstDayOfWeek = dt.GetFirstDayOfWeek();
			var dtLastDayOfWeek = dt.GetLastDayOfWeek();
			// Half-open range: the seventh day after the week start already belongs to the next
			// week. Only the week containing today gets the time ticker.
			var hasToday = today >= dtFirstDayOfWeek && today < dtFirstDayOfWeek.AddDays(7);
			var week = new WeekVM()
			{
				FirstDayOfWeek = dtFirstDayOfWeek,
				TimeTickerVM = hasToday ? TimeTickerVM.Instance : null,
				WeekNumber = ApplicationSettings.Instance.ShowWeekNumbers ? Localizer.GetString("WeekNumberTitle") + " " + dt.GetWeekNumber() : string.Empty,
			};

			var weekName = "";
			// A week spanning two months shows both abbreviated month names, with the last day's
			// year when that is not the current year. Otherwise it shows the full month name, or
			// the abbreviated name with its year when outside the current year.
			if (dtFirstDayOfWeek.Month != dtLastDayOfWeek.Month)
			{
				weekName = dtFirstDayOfWeek.ToString("MMM") + " / " + dtLastDayOfWeek.ToString("MMM");
				if (dtLastDayOfWeek.Year != AppDate.Today.Year)
				{
					weekName += " " + dtLastDayOfWeek.ToString("yyyy");
				}
			}
			else
			{
				weekName = (dtFirstDayOfWeek.Year == AppDate.Today.Year) ? dtFirstDayOfWeek.ToString("MMMM") : dtFirstDayOfWeek.ToString("MMM yyyy");
			}
			week.WeekName = weekName;

			week.Days = GetDays(dtFirstDayOfWeek);

			// Not awaited: the page is returned at once, and the whole-day and hourly items are
			// assigned when the background update finishes.
			ApplicationResponsiveness.RunInBackground(() =>
			{
				UpdateCalendarItems(week, UpdateRange.All);
			});

			return week;
		}

		private List<WeekDayVM> GetDays(AppDate dtStart)
		{
			var today = AppDate.Today;

			var weekdays = new List<WeekDayVM>();
			for (var i = 0; i < 7; ++i)
			{
				var dt = dtStart.AddDays(i);
				weekdays.Add(new WeekDayVM()
				{
					Date = dt,
					IsToday = dt == today,
					TimeTickerVM = dt == today ? TimeTickerVM.Instance : null,
					Weekday = dt.DayOfWeek,
					Name = dt.GetCustomizedShortDayNameWithNumber(),
					Column = i,
				});
			}

			return weekdays;
		}

		protected override bool IsUpdated(WeekVM pageVM, UpdateRange updateRange)
		{
			// Same half-open week range as CreatePage.
			return updateRange.IsUpdated(pageVM.FirstDayOfWeek, pageVM.FirstDayOfWeek.AddDays(7));
		}

		protected override void UpdateCalendarItems(WeekVM week, UpdateRange updateRange)
		{
			var weekStartDate = week.Date;
			var weekEndDate = weekStartDate.AddDays(7);

			var wholeDayItems = BuildWholeDayCalendarItemsForWeek(weekStartDate, weekEndDate);
			var wholeDayLocations = new List<IWeekCalendarItemLocation>(wholeDayItems);
			// The location calculator runs only when there are whole-day items, and its output
			// parameter is discarded.
			if (wholeDayLocations.Count > 0)
			{
				var calculator = new WeekCalendarItemLocationCalculator();
				calculator.Calculate(wholeDayLocations, weekStartDate, weekEndDate, out var _);
			}
			// The lists are complete before they are assigned, so the view never reads a
			// half-filled list.
			week.WholeDayCalendarItems = wholeDayItems;

			foreach (var day in week.Days)
			{
				var dayStartDate = day.Date;
				// Each day is queried with its own one-day range; clipping in
				// BuildCalendarItemsForDay cuts any item crossing midnight to that day's bounds.
				var dayEndDate = dayStartDate.AddDays(1);

				var hourItems = BuildCalendarItemsForDay(dayStartDate, dayEndDate);
				var hourLocations = new List<IDayCalendarItemLocation>(hourItems);
				if (hourLocations.Count > 0)
				{
					new DayCalendarItemLocationCalculator().Calculate(hourLocations);
				}

				day.HourCalendarItems = hourItems;
			}
		}

		List<WeekViewWholeDayCalendarItemVM> BuildWholeDayCalendarItemsForWeek(AppDate weekStartDate, AppDate weekEndDate)
		{
			// Only all-day items are kept. Start and end are clipped to the week, so an item
			// beginning before the week starts on the week's first day.
			var items = mModel.GetCalendarItems(weekStartDate, weekEndDate).Where((a) => { return a.IsAllDay; }).ToList();
			var itemsVM = new List<WeekViewWholeDayCalendarItemVM>();
			foreach (var item in items)
			{
				var itemVM = new WeekViewWholeDayCalendarItemVM()
				{
					AppStartDateTime = item.AppStartDateTime < weekStartDate ? weekStartDate.ToAppDateTime() : item.AppStartDateTime,
					AppEndDateTime = item.AppEndDateTime > weekEndDate ? weekEndDate.ToAppDateTime() : item.AppEndDateTime,
					Text = item.Subject,
					IsAllDay = item.IsAllDay,
					UniqueModelID = item.UniqueModelID,
					CalendarItemType = item.CalendarItemType,
					Color = CategoryColors.GetColor(item.CategoryID),
					RsvpStatus = item.RsvpStatus,
				};

				itemsVM.Add(itemVM);
			}

			return itemsVM;
		}

		List<DayViewCalendarItemVM> BuildCalendarItemsForDay(AppDate dayStartDate, AppDate dayEndDate)
		{
			// Timed items are sorted by start, and for equal starts by later end first; this is
			// the order handed to the location calculator.
			var items = mModel.GetCalendarItems(dayStartDate, dayEndDate).Where((a) => { return !a.IsAllDay; }).OrderBy((a) => { return a.AppStartDateTime; }).ThenByDescending((a) => { return a.AppEndDateTime; }).ToList();
			var itemsVM = new List<DayViewCalendarItemVM>();
			foreach (var item in items)
			{
				string timeString = null;
				// The time prefix is added only when the item starts within this day and the
				// setting is on; a part carried over from the previous day shows just the subject.
				if (!item.IsAllDay && item.AppStartDateTime >= dayStartDate && ApplicationSettings.Instance.ShowTimesInMonthWeekViews)
				{
					timeString = item.AppStartDateTime.ToTimeFormatH();
				}

				var itemVM = new DayViewCalendarItemVM()
				{
					AppStartDateTime = item.AppStartDateTime < dayStartDate ? dayStartDate.ToAppDateTime() : item.AppStartDateTime,
					AppEndDateTime = item.AppEndDateTime > dayEndDate ? dayEndDate.ToAppDateTime() : item.AppEndDateTime,
					Text = string.IsNullOrEmpty(timeString) ? item.Subject : timeString + " " + item.Subject,
					IsAllDay = item.IsAllDay,
					UniqueModelID = item.UniqueModelID,
					CalendarItemType = item.CalendarItemType,
					Color = CategoryColors.GetColor(item.CategoryID),
					RsvpStatus = item.RsvpStatus,
				};

				itemsVM.Add(itemVM);
			}

			return itemsVM;
		}

		#endregion
	}
}
