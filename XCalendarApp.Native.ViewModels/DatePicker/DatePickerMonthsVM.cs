/*
 * Provides date-picker month pages, one per month position in the application's date range.
 * CreatePage builds a month's week grid, applies the current selection and then loads calendar
 * items in the background. A tap on a day comes back through SetSelectedDate, which updates every
 * pooled month and raises SelectedDateChanged. The selected date is kept here so that pages
 * created later also show it. The minimum date disables earlier days when weeks are built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XCalendarApp.Common.Responsiveness;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Model.Updates;
using XCalendarApp.Native.ViewModels.Common;
using XCalendarApp.Native.ViewModels.Colors;
using XCalendarApp.Native.ViewModels.Main;
using XCalendarApp.Native.ViewModels.Views.ContentView;

namespace XCalendarApp.Native.ViewModels.DatePicker
{
	public class DatePickerMonthsVM : ContentViewPagesBase<DatePickerMonthVM>
	{
		private AppDate minimumDate;
		private AppDate selectedDate;
		public event Action<AppDate> SelectedDateChanged;

		/// <summary>
		/// This pager has no content view type; reading CurrentView throws NotSupportedException.
		/// </summary>
		public override ContentViewType CurrentView => throw new NotSupportedException();

		public DatePickerMonthsVM(AppDate initialDate, AppDate minimumDate) : base(initialDate)
		{
			this.selectedDate = initialDate;
			this.minimumDate = minimumDate;
		}

		protected override int PositionCount => ApplicationDates.TotalMonthCount;

		public override AppDate GetDate(int position)
		{
			return ApplicationDates.FirstMonthOfApplication.AddMonths(position);
		}

		/// <summary>
		/// Counts whole months between the first application month and dt, ignoring the day. For
		/// example, a first month of November in year Y and a dt of February in Y+1 give 1*12 +
		/// (2-11) = 3.
		/// </summary>
		public override int GetPagePosition(AppDate dt)
		{
			var deltaYear = dt.Year - ApplicationDates.FirstMonthOfApplication.Year;
			var deltaMonth = dt.Month - ApplicationDates.FirstMonthOfApplication.Month;
			return deltaYear * 12 + deltaMonth;
		}

		protected override DatePickerMonthVM CreatePage(AppDate dt)
		{
			// Any date is moved to the first of its month, so the page and its grid start there.
			dt = dt.GetFirstDayOfMonth();
			var month = new DatePickerMonthVM
			{
				FirstDayOfMonth = dt,
				MonthName = dt.ToString("MMMM"),
				YearName = dt.Year.ToString(),
				WeekHeaderDescription = WeekHeaderDescription.WeekHeaderOneLetterDescription,
				Weeks = null
			};

			month.Weeks = FillWeeks(month);

			// Selection is applied only after Weeks exists, because it searches the weeks' days.
			month.SetSelectedDate(selectedDate);

			// Calendar items load in the background, so the page is returned first with empty item
			// lists.
			ApplicationResponsiveness.RunInBackground(() =>
			{
				UpdateCalendarItems(month, UpdateRange.All);
			}, nameof(CreatePage));

			return month;
		}

		public DatePickerMonthWeekVM[] FillWeeks(DatePickerMonthVM month)
		{
			var allWeeks = CreateWeeks(month);

			month.FirstDayOfMonthFirstWeek = allWeeks[0].FirstDayOfWeek;
			// Holds the day after the last shown week ends, the exclusive end of the grid.
			month.LastDayOfMonthLastWeek = allWeeks[allWeeks.Count - 1].FirstDayOfWeek.AddDays(7);

			// Pads the list to six entries with nulls; code reading Weeks skips the null entries.
			while (allWeeks.Count < 6)
			{
				allWeeks.Add(null);
			}
			return allWeeks.ToArray();
		}

		private List<DatePickerMonthWeekVM> CreateWeeks(DatePickerMonthVM month)
		{
			var firstDayOfMonth = month.FirstDayOfMonth;
			var monthStartDate = firstDayOfMonth;
			// Steps back from the 1st to the configured first weekday. For example, a month
			// starting on a Wednesday with Monday as first day starts its grid two days earlier.
			while (monthStartDate.DayOfWeek != ApplicationSettings.Instance.FirstDayOfWeek)
			{
				monthStartDate = monthStartDate.AddDays(-1);
			}

			List<DatePickerMonthWeekVM> weeks = new List<DatePickerMonthWeekVM>();
			var nextMonth = firstDayOfMonth.AddMonths(1);
			// Adds weeks until the next one would start on or after the next month's 1st, which
			// gives four to six weeks.
			for (var weekStart = monthStartDate; weekStart < nextMonth; weekStart = weekStart.AddDays(7))
			{
				var week = BuildWeek(weekStart, firstDayOfMonth);
				weeks.Add(week);
			}
			return weeks;
		}

		internal void SetSelectedDate(AppDate date)
		{
			// Stored first so that pages created later by CreatePage pick up the new selection.
			this.selectedDate = date;
			foreach (var month in PagesPool.ToList())
			{
				month.SetSelectedDate(date);
			}
			SelectedDateChanged?.Invoke(date);
		}
		private DatePickerMonthWeekVM BuildWeek(AppDate firstDayOfWeekDate, AppDate firstDayOfMonthDate)
		{
			var showWeekNumbers = ApplicationSettings.Instance.ShowWeekNumbers;
			var week = new DatePickerMonthWeekVM(this)
			{
				FirstDayOfWeek = firstDayOfWeekDate,
				WeekNumber = showWeekNumbers ? (firstDayOfWeekDate.GetWeekNumber().ToString()) : "",
				MonthNumber = firstDayOfMonthDate.Month,
			};

			var today = AppDate.Today;
			for (var day = 0; day < 7; day++)
			{
				AppDate dt = firstDayOfWeekDate.AddDays(day);
				var dayVm = week.Days[day];
				dayVm.Day = dt;
				dayVm.IsLessThanMinimumDate = (dt < minimumDate);
				dayVm.IsToday = (dt == today);
			}
			return week;
		}

		protected override bool IsUpdated(DatePickerMonthVM pageVM, UpdateRange updateRange)
		{
			// Checks the range against the whole grid span, from the first shown day to one day
			// past its end.
			return updateRange.IsUpdated(pageVM.FirstDayOfMonthFirstWeek, pageVM.LastDayOfMonthLastWeek.AddDays(1));
		}

		protected override void UpdateCalendarItems(DatePickerMonthVM month, UpdateRange updateRange)
		{
			var weeks = month.Weeks;
			// A non-null week is rebuilt only if the update range touches it. Its list is replaced
			// rather than edited, so the setter notifies the view.
			for (var i = weeks.Length - 1; i >= 0; i--)
			{
				var week = weeks[i];
				if (week != null)
				{
					var weekStartDate = week.FirstDayOfWeek;
					var weekEndDate = weekStartDate.AddDays(7);
					if (updateRange.IsUpdated(weekStartDate, weekEndDate.AddDays(1)))
					{
						var calendarItems = BuildCalendarItemsForWeek(weekStartDate, weekEndDate);
						int[] columnChosenRow7;
						var locationInputs = new System.Collections.Generic.List<IWeekCalendarItemLocation>(calendarItems);
						// Sets each item's placement within the week before the list is assigned
						// to the week.
						new WeekCalendarItemLocationCalculator().Calculate(locationInputs, weekStartDate, weekEndDate, out columnChosenRow7);
						week.CalendarItems = calendarItems;
					}
				}
			}
		}

		private List<DatePickerMonthWeekCalendarItemVM> BuildCalendarItemsForWeek(AppDate weekStartDate, AppDate weekEndDate)
		{
			var calendarItems = new List<DatePickerMonthWeekCalendarItemVM>();
			foreach (var calendarItem in mModel.GetCalendarItems(weekStartDate, weekEndDate))
			{
				var vm = new DatePickerMonthWeekCalendarItemVM
				{
					UniqueModelID = calendarItem.UniqueModelID,
					AppStartDateTime = calendarItem.AppStartDateTime,
					AppEndDateTime = calendarItem.AppEndDateTime,
					Color = CategoryColors.GetColor(calendarItem.CategoryID),
					RsvpStatus = calendarItem.RsvpStatus
				};
				// An item that runs from one calendar day into the next for under 8 hours has its
				// end moved to midnight of the end date. For example, 22:00 to 03:00 becomes 22:00
				// to 00:00.
				if (vm.AppStartDateTime.Date.AddDays(1) == vm.AppEndDateTime.Date && vm.AppEndDateTime.Subtract(vm.AppStartDateTime).TotalHours < 8)
				{
					vm.AppEndDateTime = vm.AppEndDateTime.Date;
				}
				calendarItems.Add(vm);
			}
			return calendarItems;
		}
	}
}
