/*
 * Supplies the year view: one page per year in the application's range, each holding twelve month
 * grids and the coloured bars drawn over them. A page's position is its year minus the first
 * application year. CreatePage fills the months and weeks at once, then loads calendar items in
 * the background. UpdateCalendarItems turns the year's items into per-month, per-week-row bar
 * segments, each with a start column and a day count. It hands each month its complete list in one
 * step at the end. The month, week and item classes are the bound data for those grids.
 */
using System;
using XCalendarApp.Common.Diagnostics;
using XCalendarApp.Common.Responsiveness;
using XCalendarApp.Native.ViewModels.Common;
using XCalendarApp.Native.ViewModels.Main;
using XCalendarApp.Native.ViewModels.Themes;
using System.Collections.Generic;
using XCalendarApp.Common.DateTimes;
using XCalendarApp.Common.Colors;
using XCalendarApp.Native.ViewModels.Colors;
using XCalendarApp.Model.Data;
using System.Linq;
using XCalendarApp.Model.Updates;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;

namespace XCalendarApp.Native.ViewModels.Views.YearView
{
	public class YearsVM : ContentView.ContentViewPagesBase<YearVM>
	{
		#region Properties

		public override ContentViewType CurrentView => ContentViewType.Year;
		public static bool ShowWeekNumbers => ApplicationSettings.Instance.ShowWeekNumbers;
		#endregion Properties

		#region Constructors
		public YearsVM(AppDate initialDate)
			: base(initialDate)
		{
		}
		#endregion Constructors

		#region Private methods

		protected override int PositionCount => ApplicationDates.TotalYearCount;

		/// <summary>
		/// Position 0 is 1 January of the first application year. GetPagePosition below is the
		/// inverse, and it ignores month and day.
		/// </summary>
		public override AppDate GetDate(int position)
		{
			return new AppDate(ApplicationDates.FirstYearOfApplication + position, 1, 1);
		}

		public override int GetPagePosition(AppDate dt)
		{
			return dt.Year - ApplicationDates.FirstYearOfApplication;
		}

		protected override YearVM CreatePage(AppDate dt)
		{
			using (new DebugTimer("YearsVM.CreatePage: " + dt.ToString("yyyy-MM-dd")))
			{
				// EndDayOfYear is exclusive: it is 1 January of the following year.
				YearVM pageVM = new YearVM()
				{
					FirstDayOfYear = dt,
					EndDayOfYear = dt.AddYears(1),
					Title = dt.ToString("yyyy"),
					Months = null
				};

				pageVM.Months = FillMonths(pageVM);

				// Months must already be filled when this runs, because item placement indexes
				// Months and their Weeks.
				ApplicationResponsiveness.RunInBackground(() => UpdateCalendarItems(pageVM, UpdateRange.All), "CreatePage");

				return pageVM;
			}
		}

		YearViewMonthVM[] FillMonths(YearVM pageVM)
		{
			var result = new List<YearViewMonthVM>();

			AppDate now = AppDate.Today;

			for (int month = 0; month < 12; month++)
			{
				var firstDayOfMonth = new AppDate(pageVM.FirstDayOfYear.Year, month + 1, 1);

				var mvm = new YearViewMonthVM()
				{
					Title = firstDayOfMonth.ToString("MMMM"),
					FirstDayOfMonth = firstDayOfMonth,
					WeekHeaderDescription = WeekHeaderDescription.WeekHeaderOneLetterDescription,
					CurrentMonth = now.Year == firstDayOfMonth.Year && now.Month == firstDayOfMonth.Month,
				};

				var weeks = CreateWeeks(firstDayOfMonth);

				// Pads every month to six rows so all grids have the same height. Padding rows are
				// the single shared EmptyWeek instance.
				while (weeks.Count() < 6)
				{
					weeks.Add(YearViewWeekVM.EmptyWeek);
				}

				mvm.Weeks = weeks.ToArray();

				result.Add(mvm);
			}

			return result.ToArray();
		}

		/// <summary>
		/// Fills seven consecutive days from the week start. MonthNumber lets GetDayText blank the
		/// days that belong to neighbouring months.
		/// </summary>
		YearViewWeekVM BuildWeek(AppDate firstDayOfWeekDate, AppDate firstDayOfMonthDate)
		{
			var result = new YearViewWeekVM()
			{
				FirstDayOfWeek = firstDayOfWeekDate,
				WeekNumber = firstDayOfWeekDate.GetWeekNumber().ToString(),
				MonthNumber = firstDayOfMonthDate.Month
			};

			result.Day[0] = firstDayOfWeekDate.AddDays(0);
			result.Day[1] = firstDayOfWeekDate.AddDays(1);
			result.Day[2] = firstDayOfWeekDate.AddDays(2);
			result.Day[3] = firstDayOfWeekDate.AddDays(3);
			result.Day[4] = firstDayOfWeekDate.AddDays(4);
			result.Day[5] = firstDayOfWeekDate.AddDays(5);
			result.Day[6] = firstDayOfWeekDate.AddDays(6);

			return result;
		}

		List<YearViewWeekVM> CreateWeeks(AppDate firstDayOfMonth)
		{
			var firstDayOfWeekDay = ApplicationSettings.Instance.FirstDayOfWeek;

			var startingDate = firstDayOfMonth;
			var currentDate = startingDate;
			// Steps back from the 1st to the configured first weekday. If the 1st is a Wednesday
			// and weeks start on Monday, the first row starts two days earlier.
			while (currentDate.DayOfWeek != firstDayOfWeekDay)
			{
				currentDate = currentDate.AddDays(-1);
			}

			var result = new List<YearViewWeekVM>();

			var stoppingDay = startingDate.AddMonths(1);
			// Adds rows until a row would start in the next month, which yields four to six rows.
			while (currentDate < stoppingDay)
			{
				var week = BuildWeek(currentDate, startingDate);
				result.Add(week);
				currentDate = currentDate.AddDays(7);
			}

			return result;
		}

		protected override bool IsUpdated(YearVM pageVM, UpdateRange updateRange)
		{
			return updateRange.IsUpdated(pageVM.FirstDayOfYear, pageVM.EndDayOfYear);
		}

		protected override void UpdateCalendarItems(YearVM pageVM, UpdateRange updateRange)
		{
			// Sorted by start, then by the later end first, so the longer of two items starting
			// together is placed first and claims the shared days.
			var calItems = mModel.GetCalendarItems(pageVM.FirstDayOfYear, pageVM.EndDayOfYear)
                .OrderBy(ci => ci.AppStartDateTime)
                .ThenByDescending(ci => ci.AppEndDateTime)
                .ToList();

			List<YearViewCalendarItemVM>[] resultPerMonth = new List<YearViewCalendarItemVM>[12];

            for (int m = 0; m < 12; m++)
            {
                resultPerMonth[m] = new List<YearViewCalendarItemVM>();
            }

			// minDate is the exclusive end of the last placed item, and later items are clipped to
			// start there, so placed items do not overlap. Take A from 1 to 4 March and B from 2
			// to 6 March, both with exclusive ends. B is drawn from 4 March, and an item lying
			// within 1 to 4 March is skipped.
			var minDate = pageVM.FirstDayOfYear;

			foreach (var ci in calItems)
			{
				var startDt = ci.AppStartDateTime;
				var endDt = ci.AppEndDateTime;

				if (startDt < pageVM.FirstDayOfYear)
				{
					startDt = pageVM.FirstDayOfYear.ToAppDateTime();
				}

				if (endDt > pageVM.EndDayOfYear)
				{
					endDt = pageVM.EndDayOfYear.ToAppDateTime();
				}

				// A span that crosses one midnight and lasts less than eight hours is cut back to
				// its start day. For example, 20:00 to 02:00 the next day would cover two days; it
				// now ends at midnight and covers one.
				if (startDt.Date.AddDays(1) == endDt.Date)
                {
                    if (endDt.Subtract(startDt).TotalHours < 8)
                    {
                        endDt = endDt.Date; //a half-day event is not displayed in Year view, even if it was entered as all-day
                    }
                }

				AppDate firstDate = startDt.Date.ToAppDate();
				// lastDate is an exclusive day bound. An end past midnight rounds up to the next
				// day, while an end exactly at midnight stays on that day.
				AppDate lastDate = ((endDt > endDt.Date) ? endDt.Date.AddDays(1) : endDt.Date).ToAppDate();

                if (firstDate < minDate)
                {
                    firstDate = minDate;
                }

				if (firstDate >= lastDate)
                {
                    continue;
                }

				var firstMonth = firstDate.Month;
				// One day is taken off lastDate because it is exclusive, so an item ending on 1
				// February reaches only January.
				var lastMonth = lastDate.AddDays(-1).Month;
				for (int m = firstMonth; m <= lastMonth; m++)
				{
					YearViewMonthVM monthVM = pageVM.Months[m - 1];
					List<YearViewCalendarItemVM> resultList = resultPerMonth[m - 1];
					for (int row = 0; row < monthVM.Weeks.Length; row++)
					{
						YearViewWeekVM weekVM = monthVM.Weeks[row];

						AppDate firstDayOfWeek = weekVM.FirstDayOfWeek;
						// Week bounds are clipped to the month, so days shown from neighbouring
						// months get no bar in this month's grid. Each of those days gets its bar
						// in its own month's grid.
						AppDate lastDayOfWeek = weekVM.FirstDayOfWeek.AddDays(7);

						if (firstDayOfWeek < monthVM.FirstDayOfMonth)
						{
							firstDayOfWeek = monthVM.FirstDayOfMonth;
						}
						if (lastDayOfWeek > monthVM.FirstDayOfMonth.AddMonths(1))
						{
							lastDayOfWeek = monthVM.FirstDayOfMonth.AddMonths(1);
						}

						if (DateTimeRange.IsInRange(firstDate, lastDate, firstDayOfWeek, lastDayOfWeek))
						{
							AppDate calItemFirstDate = firstDate;
							AppDate calItemLastDate = lastDate;

							if (calItemFirstDate < firstDayOfWeek)
							{
								calItemFirstDate = firstDayOfWeek;
							}

							if (calItemLastDate > lastDayOfWeek)
							{
								calItemLastDate = lastDayOfWeek;
							}

							// StartDay is the column offset from the row's first day, and
							// NumberOfDays is the clipped length. An item from 3 to 6 March in a
							// row starting on 2 March gives StartDay 1 and NumberOfDays 3.
							YearViewCalendarItemVM item = new YearViewCalendarItemVM()
							{
								Row = row,
								StartDay = (int)(calItemFirstDate - weekVM.FirstDayOfWeek).TotalDays,
								NumberOfDays = (int)(calItemLastDate - calItemFirstDate).TotalDays,
								Color = CategoryColors.GetColor(ci.CategoryID),
								RsvpStatus = ci.RsvpStatus
							};

							resultList.Add(item);
						}
					}
				}

				minDate = lastDate;
				// Once an item has been placed up to the next year, every later item would be
				// clipped to start in that year and then skipped, so the loop stops.
				if (minDate.Year > pageVM.FirstDayOfYear.Year)
                {
                    break;
                }
			}

			for (int m = 0; m < 12; m++)
            {
                // Lists are assigned only after all items are placed, so each month receives its
                // complete list in one assignment.
                pageVM.months[m].CalendarItems = resultPerMonth[m];
            }
		}

		#endregion Private methods
	}

	public class YearViewCalendarItemVM
	{
		public int StartDay { get; set; }
		public int NumberOfDays { get; set; }
		public int Row { get; set; }

		public XColor Color { get; set; }

		public RsvpType RsvpStatus { get; set; }
	}

	public class YearViewMonthVM : BindableBase
	{
		#region Properties

		public string Title { get; set; }
		public AppDate FirstDayOfMonth { get; set; }
		public WeekHeaderDescription WeekHeaderDescription { get; set; }
		public YearViewWeekVM[] Weeks { get; set; }

		public bool CurrentMonth { get; set; }

		List<YearViewCalendarItemVM> calendarItems = new List<YearViewCalendarItemVM>();
		public List<YearViewCalendarItemVM> CalendarItems
		{
			get
			{
				return calendarItems;
			}

			set
			{
				SetProperty(ref calendarItems, value);
			}
		}

		#endregion Properties

		public void OnMonthSelectedCommand()
		{
			MainVM.Instance.NavigateToView(ContentViewType.Month, FirstDayOfMonth);
		}

		/// <summary>
		/// Returns the row and column of today in this grid, or null. Rows include days of adjacent
		/// months, so today can also be found in a neighbouring month's grid.
		/// </summary>
		public (int row, int col)? GetCurrentMonth()
		{
			var now = AppDate.Today;
			for (var row = 0; row < Weeks.Length; row++)
			{
				var week = Weeks[row];
				for (var col = 0; col < week.Day.Length; col++)
				{
					if(week.Day[col] == now)
					{
						return (row, col);
					}
				}
			}
			return null;
		}

		public static XColor ChromeTextColor => ThemeController.Instance.GetChromeTextColor();

		public static XColor ChromeTransparentBackgroundColor => ThemeController.Instance.ChromeTransparentBackgroundColor;

		public static XColor SignalColor => ThemeController.Instance.SignalColor;
	}

	public class YearViewWeekVM
	{
		#region Properties

		/// <summary>
		/// One instance is shared by every padding row in every month, and its Day entries hold
		/// default dates.
		/// </summary>
		public static readonly YearViewWeekVM EmptyWeek = new YearViewWeekVM();

		public AppDate FirstDayOfWeek { get; set; }
		public string WeekNumber { get; set; }

		public AppDate[] Day = new AppDate[7];
		public int MonthNumber { get; set; }

		#endregion Properties

		/// <summary>
		/// Returns an empty string for days outside MonthNumber, which hides the leading and
		/// trailing days of neighbouring months.
		/// </summary>
		public string GetDayText(int daynr)
		{
			AppDate dt = Day[daynr];
			if (dt.Month != MonthNumber)
			{
				return "";
			}
			else
			{
				return dt.Day.ToString();
			}
		}
	}

	public class YearVM : ContentView.ContentViewPageBase
	{
		#region Properties

		public override AppDate Date => FirstDayOfYear;

		public AppDate FirstDayOfYear { get; set; }
		public AppDate EndDayOfYear { get; set; }
		public string Title { get; set; }

		/// <summary>
		/// Public so that the final loop of UpdateCalendarItems can read it directly, bypassing the
		/// property.
		/// </summary>
		public YearViewMonthVM[] months;
		public YearViewMonthVM[] Months
		{
			get
			{
				return months;
			}

			set
			{
				SetProperty(ref months, value);
			}
		}

		public static XColor HeaderTextColor => ThemeController.Instance.GetHeaderTextXColor();

		#endregion Properties
	}
}
