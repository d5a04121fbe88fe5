/*
 * Supplies the pages of the month view. Each page position is a month counted from the
 * application's first month, and CreatePage builds a MonthVM whose week rows are padded to six.
 * The rows and days are built at once, while each week's calendar items are filled in the
 * background through UpdateCalendarItems. That same override skips weeks that a given update range
 * does not touch. Items for a week come from the model, get a start-time prefix when the setting
 * is on, and are passed with the week bounds to WeekCalendarItemLocationCalculator. The other
 * classes hold month, week, day and item state plus the colors and commands bound to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XCalendarApp.Common.Colors;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.Globalization;
using XCalendarApp.Common.Responsiveness;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Updates;
using XCalendarApp.Native.ViewModels.Colors;
using XCalendarApp.Native.ViewModels.Common;
using XCalendarApp.Native.ViewModels.Main;
using XCalendarApp.Native.ViewModels.Themes;
using XCalendarApp.Native.ViewModels.Views.ContentView;
using XCalendarApp.Native.ViewModels.Views.MonthView.MonthDayPopup;
using XCalendarApp.Native.ViewModels.Widgets;
using XCalendarApp.Native.XGui;
using XCalendarApp.Resources;

namespace XCalendarApp.Native.ViewModels.MonthView
{
    public class MonthsVM : ContentViewPagesBase<MonthVM>
    {
        /// <summary>
        /// This setting is read once in the constructor, so a change made later is not picked up by
        /// this instance.
        /// </summary>
        protected bool ShowTimesInMonthWeekViews;

        public override ContentViewType CurrentView { get { return ContentViewType.Month; } }

        public MonthsVM(AppDate initialDate)
            : base(initialDate)
        {
            ShowTimesInMonthWeekViews = ApplicationSettings.Instance.ShowTimesInMonthWeekViews;
        }

        /// <summary>
        /// There is one page position per month the application covers.
        /// </summary>
        protected override int PositionCount { get { return ApplicationDates.TotalMonthCount; } }

        public override AppDate GetDate(int position)
        {
            return ApplicationDates.FirstMonthOfApplication.AddMonths(position);
        }

        /// <summary>
        /// This is the inverse of GetDate, and the day of the month is ignored. For example, if the
        /// first month is March of year Y, then January of Y+1 gives 1*12 + (1-3) = 10, and
        /// GetDate(10) returns January again. Dates before the first month give negative positions.
        /// </summary>
        public override int GetPagePosition(AppDate dt)
        {
            var yearsDifference = dt.Year - ApplicationDates.FirstMonthOfApplication.Year;
            var monthsDifference = dt.Month - ApplicationDates.FirstMonthOfApplication.Month;
            return yearsDifference * 12 + monthsDifference;
        }

        protected override MonthVM CreatePage(AppDate dt)
        {
            // Any date within the month maps to the same page start.
            dt = dt.GetFirstDayOfMonth();

            var month = new MonthVM
            {
                FirstDayOfMonth = dt,
                MonthName = (dt.Year == AppDate.Today.Year)
                                ? dt.ToString("MMMM")
                                : dt.ToString("MMM yyyy"),
                WeekHeaderDescription = ApplicationSettings.Instance.UseShortDayNames
                                            ? WeekHeaderDescription.WeekHeaderShortDescription
                                            : WeekHeaderDescription.WeekHeaderLongDescription,
                Weeks = null,
            };

            // Weeks is filled after the initializer because FillWeeks reads month.FirstDayOfMonth
            // from the object that is already built.
            month.Weeks = FillWeeks(month);

            // The page is returned before its items exist. The background run fills every week,
            // because UpdateRange.All is passed.
            ApplicationResponsiveness.RunInBackground(() =>
            {
                UpdateCalendarItems(month, UpdateRange.All);
                return;
            }, "CreatePage");

            return month;
        }



        /// <summary>
        /// The result always has six slots, and months that need only four or five week rows get
        /// null entries at the end. LastDayOfMonthLastWeek is set to the day after the last shown
        /// day, which is the start of the last week plus seven days.
        /// </summary>
        public MonthWeekVM[] FillWeeks(MonthVM month)
        {
            var weeks = CreateWeeks(month);
            month.FirstDayOfMonthFirstWeek = weeks[0].FirstDayOfWeek;
            month.LastDayOfMonthLastWeek = weeks[weeks.Count - 1].FirstDayOfWeek.AddDays(7);
            while (weeks.Count < 6)
            {
                weeks.Add((MonthWeekVM)null);
            }
            return weeks.ToArray();
        }

        private List<MonthWeekVM> CreateWeeks(MonthVM month)
        {
            var dtCurrentMonth = month.FirstDayOfMonth;
            var dtCurrent = dtCurrentMonth;

            // Adjust to the first day of week.
            for (var firstDayOfWeek = ApplicationSettings.Instance.FirstDayOfWeek; dtCurrent.DayOfWeek != firstDayOfWeek; dtCurrent = dtCurrent.AddDays(-1)) ;

            var weeks = new List<MonthWeekVM>();
            // A new row is added while its start is still before the first of the next month, so
            // the last row may run into that month.
            for (var dtNextMonth = dtCurrentMonth.AddMonths(1); dtCurrent < dtNextMonth; dtCurrent = dtCurrent.AddDays(7))
            {
                var weekVM = BuildWeek(dtCurrent, dtCurrentMonth);
                weeks.Add(weekVM);
            }

            return weeks;
        }

        private MonthWeekVM BuildWeek(AppDate firstDayOfWeekDate, AppDate firstDayOfMonthDate)
        {
            var weekVM = new MonthWeekVM
            {
                FirstDayOfWeek = firstDayOfWeekDate,
                WeekNumber = firstDayOfWeekDate.GetWeekNumber().ToString(),
                MonthNumber = firstDayOfMonthDate.Month,
            };

            var today = AppDate.Today;

            for (var i = 0; i < 7; i++)
            {
                var dt = firstDayOfWeekDate.AddDays(i);
                var day = weekVM.Days[i];

                day.Day = dt;

                // Only the month number is compared, so the leading and trailing days from
                // neighbouring months are marked as outside the month.
                day.IsDayInMonth = (weekVM.MonthNumber == dt.Month);
                day.IsToday = (dt == today);
            }

            return weekVM;
        }

        protected override bool IsUpdated(MonthVM pageVM, UpdateRange updateRange)
        {
            // The page counts as touched if the range meets the span from its first shown day to
            // one day past LastDayOfMonthLastWeek. The per-week check below uses the same extra
            // day.
            return updateRange.IsUpdated(pageVM.FirstDayOfMonthFirstWeek, pageVM.LastDayOfMonthLastWeek.AddDays(1));
        }

        protected override void UpdateCalendarItems(MonthVM month, UpdateRange updateRange)
        {
            var weeks = month.Weeks;

            // The null padding rows from FillWeeks are skipped.
            for (var i = weeks.Length - 1; i >= 0; i--)
            {
                var week = weeks[i];
                if (week == null)
                    continue;

                var weekStartDate = week.FirstDayOfWeek;
                // weekEndDate is the day after the week's seventh day.
                var weekEndDate = weekStartDate.AddDays(7);

                if (!updateRange.IsUpdated(weekStartDate, weekEndDate.AddDays(1)))
                    continue;

                var calendarItems = BuildCalendarItemsForWeek(weekStartDate, weekEndDate);
                int[] totalAppointments;
                // The items are copied into a list of the interface type because List<T> is not
                // covariant.
                var appointments = new List<IWeekCalendarItemLocation>(calendarItems);
                var locationCalculator = new WeekCalendarItemLocationCalculator();
                // The calculator gets the week's items and bounds, and its out array of per-day
                // totals is stored next to the items.
                locationCalculator.Calculate(appointments, weekStartDate, weekEndDate, out totalAppointments);
                week.CalendarItems.TotalAppointments = totalAppointments;
                week.CalendarItems.Items = calendarItems;
            }
        }

        private List<MonthWeekCalendarItemVM> BuildCalendarItemsForWeek(AppDate weekStartDate, AppDate weekEndDate)
        {
            var calendarItems = new List<MonthWeekCalendarItemVM>();

            var startDate = weekStartDate;
            var endDate = weekEndDate;

            var calItems = GetCalendarItems(startDate, endDate);

            foreach (var calItem in calItems)
            {
                var itemVM = new MonthWeekCalendarItemVM
                {
                    CalendarItemType = calItem.CalendarItemType,
                    Text = calItem.Subject,
                    UniqueModelID = calItem.UniqueModelID,
                    AppStartDateTime = calItem.AppStartDateTime,
                    AppEndDateTime = calItem.AppEndDateTime,
                    IsAllDay = calItem.IsAllDay,
                    Color = CategoryColors.GetColor(calItem.CategoryID),
                    RsvpStatus = calItem.RsvpStatus,
                };

                // An item that ends on the next calendar day and lasts under 8 hours has its end
                // moved to that midnight, so it stays on its start day. For example, 22:00 to
                // 03:00 becomes 22:00 to 00:00, while 20:00 to 06:00 (10 hours) is kept as it is.
                if (itemVM.AppStartDateTime.Date.AddDays(1) == itemVM.AppEndDateTime.Date)
                    if (itemVM.AppEndDateTime.Subtract(itemVM.AppStartDateTime).TotalHours < 8)
                        itemVM.AppEndDateTime = itemVM.AppEndDateTime.Date;

                if (!calItem.IsAllDay)
                {
                    // Timed items that start before this week get no time prefix, so a
                    // carried-over item shows only its subject.
                    if ((calItem.AppStartDateTime.Date >= weekStartDate) && ShowTimesInMonthWeekViews)
                        itemVM.Text = calItem.AppStartDateTime.ToTimeFormatH() + " " + itemVM.Text;
                }

                calendarItems.Add(itemVM);
            }

            return calendarItems;
        }

        /// <summary>
        /// Subclasses can override this to supply items from somewhere other than the model.
        /// </summary>
        protected virtual List<ICalendarItem> GetCalendarItems(AppDate weekStartDate, AppDate weekEndDate)
        {
            return mModel.GetCalendarItems(weekStartDate, weekEndDate);
        }
    }

    public class MonthVM : ContentViewPageBase
    {
        public override AppDate Date { get { return FirstDayOfMonth; } }
        public AppDate FirstDayOfMonth { get; set; }

        /// <summary>
        /// FirstDayOfMonthFirstWeek is the first day shown in the grid. LastDayOfMonthLastWeek is
        /// the day after the last shown day, as set by FillWeeks.
        /// </summary>
        public AppDate FirstDayOfMonthFirstWeek { get; set; }
        public AppDate LastDayOfMonthLastWeek { get; set; }

        public WeekHeaderDescription WeekHeaderDescription { get; set; }

        public MonthWeekVM[] Weeks { get; set; }

        public string MonthName { get; set; }

        /// <summary>
        /// These static properties read the theme and settings on every access.
        /// </summary>
        public static XColor HeaderTextColor { get { return ThemeController.Instance.GetHeaderTextXColor(); } }
        public static bool ShowWeekNumbers { get { return ApplicationSettings.Instance.ShowWeekNumbers; } }

        public void OnTitleClickCommand()
        {
            MainVM.Instance.NavigateToView(ContentViewType.Year, null);
        }

    }

    public class MonthWeekCalendarItemsVM : BindableBase
    {
        /// <summary>
        /// There are seven slots, one per day of the week, until the location calculator's result
        /// replaces the array.
        /// </summary>
        private int[] mTotalAppointments = new int[7];
        public int[] TotalAppointments
        {
            get { return mTotalAppointments; }
            set { SetProperty(ref mTotalAppointments, value); }
        }

        public List<MonthWeekCalendarItemVM> items = new List<MonthWeekCalendarItemVM>();
        public List<MonthWeekCalendarItemVM> Items
        {
            get { return items; }
            set { SetProperty(ref items, value); }
        }
    }

    /// <summary>
    /// StartDay, NumberOfDays and Row are the IWeekCalendarItemLocation members that the week's
    /// location calculator receives.
    /// </summary>
    public class MonthWeekCalendarItemVM : CalendarItemBase, IWeekCalendarItemLocation
    {
        public short StartDay { get; set; }
        public short NumberOfDays { get; set; }
        public short Row { get; set; }
    }

    public class MonthWeekDayVM
    {
        public AppDate Day { get; set; }
        public int DayNumber { get { return Day.Day; } }

        public bool IsDayInMonth { get; set; }
        public bool IsToday { get; set; }

        public XColor DayHeaderTextColor
        {
            get
            {
                // The checks run in order, so today's color wins over the in-month color, and days
                // outside the month get the disabled chrome color.
                if (IsToday)
                    return ThemeController.Instance.SignalColor;
                if (IsDayInMonth)
                    return ThemeController.Instance.GetChromeTextColor();
                return ThemeController.Instance.GetDisabledChromeTextColor();
            }
        }

        public XColor WidgetDayHeaderTextColor
        {
            get
            {
                // The widget version uses the widget text color for days in the month and a fixed
                // gray for the rest.
                if (IsToday)
                    return ThemeController.Instance.SignalColor;
                if (IsDayInMonth)
                    return WidgetSettings.Instance.GetTextXColor();
                return XColors.Gray;
            }
        }

        public void OnDaySelectedCommand()
        {
            var monthDayPopupVM = new MonthDayPopupVM(Day);

            XDependencyService.Get<IXNavigationManager>().Show(monthDayPopupVM);
        }

        public void OnDropCommand(string modelId, Action onCloseAction)
        {
            XCalendarApp.Native.ViewModels.Views.DragAndDropOptionPickerVM.HandleDropOnDay(modelId, onCloseAction, Day);
        }

        public static XColor DayBackgroundColor { get { return ThemeController.Instance.ChromeTransparentBackgroundColor; } }
    }

    public class MonthWeekVM
    {
        public MonthWeekCalendarItemsVM CalendarItems { get; set; } = new MonthWeekCalendarItemsVM();

        public MonthWeekVM()
        {
            // All seven day objects are created up front, so BuildWeek can fill Days[i] directly
            // without null checks.
            Days = new MonthWeekDayVM[7];
            for (var i = 0; i < 7; i++)
            {
                Days[i] = new MonthWeekDayVM();
            }
        }

        public AppDate FirstDayOfWeek { get; set; }
        public string WeekNumber { get; set; }
        public int MonthNumber { get; set; }

        public MonthWeekDayVM[] Days { get; set; }

        public void OnWeekSelectedCommand()
        {
            // Opens the week view at this row's first day.
            MainVM.Instance.NavigateToView(ContentViewType.Week, FirstDayOfWeek);
        }

        public override string ToString()
        {
            return FirstDayOfWeek.ToString();
        }

        public static XColor ChromeTextColor { get { return ThemeController.Instance.GetChromeTextColor(); } }
        public static XColor ChromeGrayTextColor { get { return ThemeController.Instance.GetDisabledChromeTextColor(); } }
        public static XColor ChromeTransparentBackgroundColor { get { return ThemeController.Instance.ChromeTransparentBackgroundColor; } }
        public static XColor ChromeSignalBackgroundColor { get { return ThemeController.Instance.ChromeSignalBackgroundColor; } }

        public static bool ShowDayLines { get { return ThemeController.Instance.ShowDayLines; } }
        public static bool ShowDayPopup { get { return ApplicationSettings.Instance.ShowMonthDayPopup; } }
    }
}
