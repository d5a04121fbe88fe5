/*
 * Provides the pages of a week view, one page per week counted from the application's first day.
 * Creating a page fills in the week's title, its seven day slots and a six-row mini month at once.
 * Each day's items are then loaded in the background. Later updates reload only the days whose
 * range was touched. Day items are sorted and clipped to their day. They get a start time only
 * when they are not all-day and begin on that day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Responsiveness;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Updates;
using XCalendarApp.Native.ViewModels.Colors;
using XCalendarApp.Native.ViewModels.Common;
using XCalendarApp.Native.ViewModels.Themes;
using XCalendarApp.Native.ViewModels.Views.ContentView;
using XCalendarApp.Native.ViewModels.Views.WeekView.Settings;
using XCalendarApp.Native.ViewModels.Main;

namespace XCalendarApp.Native.ViewModels.Views.WeekView2
{
    public class WeeksVM : ContentViewPagesBase<WeekVM>
    {
        public override ContentViewType CurrentView => ContentViewType.Week;

        public static bool ShowWeekNumbers => ApplicationSettings.Instance.ShowWeekNumbers; 

        public WeeksVM(AppDate initialDate) : base(initialDate)
        {

        }

        protected override int PositionCount => ApplicationDates.TotalWeekCount;

        /// <summary>
        /// Position to date: position 3 is FirstDayOfApplication plus 21 days.
        /// </summary>
        public override AppDate GetDate(int position) => ApplicationDates.FirstDayOfApplication.AddDays(position * 7);

        public override int GetPagePosition(AppDate dt)
        {
            // Date to position, the inverse of GetDate. The cast applies to TotalDays before the
            // integer division, so a week start 20 days after the first day gives 20 / 7 = 2.
            return (int) (dt.GetFirstDayOfWeek() - ApplicationDates.FirstDayOfApplication).TotalDays / 7;
        }

        /// <summary>
        /// Uses column-first placement only when the stored layout is ColumnsWithSubRows.
        /// </summary>
        public static (short Row, short Column) CalculatePosition(int i, int rowSize, int columnSize)
        {
            return CalculatePosition(i,
                WeekViewSettings.Instance.DefaultWeekViewType == WeekViewType.ColumnsWithSubRows, rowSize,
                columnSize);
        }

        
        /// <summary>
        /// Column-first fills a row before moving down: i = 9 with columnSize 4 gives row 2, column
        /// 1. Otherwise cells fill a column first: i = 9 with rowSize 4 gives row 1, column 2. Each
        /// branch reads only one of the two sizes.
        /// </summary>
        public static (short Row, short Column) CalculatePosition(int i, bool columnFirst, int rowSize, int columnSize)
        {
            if (columnFirst)
            {
                return ((short) (i / columnSize), (short) (i % columnSize));
            }

            return ((short) (i % rowSize), (short) (i / rowSize));
        }
        
        protected override WeekVM CreatePage(AppDate dt)
        {
            // Captured once, so every day slot compares against the same date.
            var today = AppDate.Today; 
            var dtStart = dt.GetFirstDayOfWeek();
            var dtEnd = dt.GetLastDayOfWeek(); 

            var week = new WeekVM()
            {
                FirstDayOfWeek = dtStart,
                WeekNumber = ApplicationSettings.Instance.ShowWeekNumbers ? Localizer.GetString("WeekNumberTitle") + " " + dt.GetWeekNumber() : string.Empty,
            };

            // Week name
            var weekNameMonthText = "";
            // A week spanning two months is named with both abbreviated month names, e.g. "Jan /
            // Feb", and the end year is appended when it is not the current year.
            if (dtStart.Month != dtEnd.Month)
            {
                weekNameMonthText = dtStart.ToString("MMM") + " / " + dtEnd.ToString("MMM");

                if (dtEnd.Year != AppDate.Today.Year)
                {
                    weekNameMonthText = $"{weekNameMonthText} {dtEnd.ToString("yyyy")}";
                }
            }
            else
            {
                // Within one month the full month name is used in the current year; otherwise the
                // abbreviated name plus the year.
                weekNameMonthText = dtStart.Year == AppDate.Today.Year ? dtStart.ToString("MMMM") : dtStart.ToString("MMM yyyy");
            }
            week.WeekName = weekNameMonthText; 

            week.Days = BuildDaysForWeek(dtStart);
            week.Month = CreateWeekMonth(dtStart);
            // The page is returned with empty item lists; the background pass fills each day, and
            // the day's setter notifies the view.
            ApplicationResponsiveness.RunInBackground(() =>
            {
                UpdateCalendarItems(week, UpdateRange.All);
            }, "CreatePage");
            
            return week; 

            WeekDayVM[] BuildDaysForWeek(AppDate startDate)
            {
                var days = new WeekDayVM[7];
                for (int i = 0; i < 7; i++)
                {
                    var date = startDate.AddDays(i);
                    days[i] = new WeekDayVM()
                    {
                        Date = date,
                        IsToday = date == today,
                        Weekday = date.DayOfWeek,
                        Name = $"{date.Day} {date.ToString("dddd")}",
                        ScreenIndex = i
                    };
                }
                return days;
            }
        }

        /// <summary>
        /// Builds the mini month for the month containing the week's first day. It is padded with
        /// the shared EmptyWeek instance, so the grid always has six rows.
        /// </summary>
        private WeekMonthVM CreateWeekMonth(AppDate startOfWeekSelectedDate)
        {
            var firstDayOfMonth = startOfWeekSelectedDate.GetFirstDayOfMonth(); 
            WeekMonthVM weekMonthVM = new WeekMonthVM()
            {
                Title = firstDayOfMonth.ToString("MMMM"),
                FirstDayOfMonth = firstDayOfMonth,
                WeekHeaderDescription = ViewModels.Common.WeekHeaderDescription.WeekHeaderOneLetterDescription
            };

            var weeks = CreateMonthWeeks(firstDayOfMonth, startOfWeekSelectedDate);

            while (weeks.Count() < 6)
            {
                weeks.Add(WeekMonthVM.WeekMonthWeekVM.EmptyWeek); 
            }

            weekMonthVM.Weeks = weeks.ToArray();

            return weekMonthVM; 
        }

        private List<WeekMonthVM.WeekMonthWeekVM> CreateMonthWeeks(AppDate firstDayOfMonth, AppDate startOfWeekSelectedDate)
        {
            AppDate monthDate = firstDayOfMonth; 
            AppDate date = monthDate;
            // Walks back from the 1st of the month to the configured first weekday; e.g. with
            // Monday first and a month starting on a Wednesday, it steps back two days. All the
            // work happens in the loop header.
            for (var firstDay = ApplicationSettings.Instance.FirstDayOfWeek; date.DayOfWeek != firstDay; date = date.AddDays(-1))
            {
            };

            List<WeekMonthVM.WeekMonthWeekVM> weeks = new List<WeekMonthVM.WeekMonthWeekVM>();

            var nextMonthDate = monthDate.AddMonths(1);
            // Adds one row per week until a row start reaches the next month, which gives four to
            // six rows.
            while( date < nextMonthDate)
            {
                // A row is flagged as selected when its first day equals the selected week's start
                // date.
                var week = BuildMonthWeek(date, date == startOfWeekSelectedDate);
                weeks.Add(week);
                date = date.AddDays(7);
            }

            return weeks;
        }

        private WeekMonthVM.WeekMonthWeekVM BuildMonthWeek(AppDate firstDayOfWeekDate, bool selectedWeek)
        {
            WeekMonthVM.WeekMonthWeekVM week = new WeekMonthVM.WeekMonthWeekVM()
            {
                FirstDayOfWeek = firstDayOfWeekDate, 
                WeekNumber = firstDayOfWeekDate.GetWeekNumber().ToString()
            };

            // One call per column, 0 to 6.
            SetDay(week, 0, firstDayOfWeekDate, selectedWeek);
            SetDay(week, 1, firstDayOfWeekDate, selectedWeek);
            SetDay(week, 2, firstDayOfWeekDate, selectedWeek);
            SetDay(week, 3, firstDayOfWeekDate, selectedWeek);
            SetDay(week, 4, firstDayOfWeekDate, selectedWeek);
            SetDay(week, 5, firstDayOfWeekDate, selectedWeek);
            SetDay(week, 6, firstDayOfWeekDate, selectedWeek);

            return week; 
        }

        private void SetDay(WeekMonthVM.WeekMonthWeekVM week, int i, AppDate firstDayOfWeekDate, bool selectedWeek)
        {
            var day = firstDayOfWeekDate.AddDays(i);
            week.Day[i] = day.Day.ToString();

            // Today's number takes precedence over the selection. The other days of the selected
            // week use the normal chrome text color, and all remaining days use the disabled
            // color.
            if (day == AppDate.Today)
            {
                week.DayColor[i] = ThemeController.Instance.SignalColor;
            }
            else if( selectedWeek)
            {
                week.DayColor[i] = ThemeController.Instance.GetChromeTextColor();
            }
            else
            {
                week.DayColor[i] = ThemeController.Instance.GetDisabledChromeTextColor();
            }
        }

        protected override bool IsUpdated(WeekVM pageVM, UpdateRange updateRange)
        {
            // A page counts as updated when the change touches the seven days starting at its
            // first day.
            return updateRange.IsUpdated(pageVM.FirstDayOfWeek, pageVM.FirstDayOfWeek.AddDays(7));
        }

        protected override void UpdateCalendarItems(WeekVM week, UpdateRange updateRange)
        {
            foreach (var weekDay in week.Days)
            {
                AppDate astart = weekDay.Date;
                AppDate aend = astart.AddDays(1);

                // Only days whose own one-day range was touched are rebuilt; the other days keep
                // their lists.
                if (updateRange.IsUpdated(astart, aend))
                {
                    var calendarItems = BuildCalendarItemsForDay(astart, aend);
                    weekDay.CalendarItems = calendarItems;
                }
            }
        }

        private List<WeekDayCalendarItemVM> BuildCalendarItemsForDay(AppDate dayStartDate, AppDate dayEndDate)
        {
            List<WeekDayCalendarItemVM> calendarItems = new List<WeekDayCalendarItemVM>();

            // Sorted by start, then by end descending, so longer items come first among equal
            // starts.
            var items = mModel.GetCalendarItems(dayStartDate, dayEndDate).OrderBy(a => a.AppStartDateTime).ThenByDescending(a => a.AppEndDateTime).ToList();

            foreach (var calendarItem in items)
            {
                string time = null;

                // Time stays null for all-day items and for items that began before this day, so
                // an item carried over from an earlier day shows no start time.
                if (!calendarItem.IsAllDay)
                {
                    if (calendarItem.AppStartDateTime >= dayStartDate)
                    {
                        time = calendarItem.AppStartDateTime.ToTimeFormatH();
                    }
                }

                WeekDayCalendarItemVM event2Vm = new WeekDayCalendarItemVM()
                {
                    AppStartDateTime = calendarItem.AppStartDateTime < dayStartDate ? dayStartDate.ToAppDateTime() : calendarItem.AppStartDateTime,
                    AppEndDateTime = calendarItem.AppEndDateTime > dayEndDate ? dayEndDate.ToAppDateTime() : calendarItem.AppEndDateTime,
                    Time = time,
                    Text = calendarItem.Subject ?? "",
                    IsAllDay = calendarItem.IsAllDay,
                    UniqueModelID = calendarItem.UniqueModelID,
                    CalendarItemType = calendarItem.CalendarItemType,
                    Color = CategoryColors.GetColor(calendarItem.CategoryID),
                    RsvpStatus = calendarItem.RsvpStatus
                };

                calendarItems.Add(event2Vm);
            }

            return calendarItems;
        }
    }
}
