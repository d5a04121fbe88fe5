/*
 * Supplies month pages for the month widget on top of MonthsVM. GetMonth maps a date to its page
 * position and fetches that page; CreatePage builds the page for the month containing the date,
 * fills its weeks and loads items through the overridden GetCalendarItems, which applies the
 * widget's birthday-hiding setting.
 */
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Utils;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Settings;
using XCalendarApp.Native.ViewModels.Common;
using XCalendarApp.Native.ViewModels.MonthView;
using XCalendarApp.ApplicationControl;
using XCalendarApp.Model.Updates;
using System.Collections.Generic;

namespace XCalendarApp.Native.ViewModels.Widgets
{
    public class MonthWidgetVM : MonthsVM
    {
        public MonthWidgetVM(AppDate initialDate, bool? showTimes = null)
            : base(initialDate)
        {
            // A null showTimes leaves ShowTimesInMonthWeekViews unchanged.
            if (showTimes != null)
                ShowTimesInMonthWeekViews = showTimes.Value;
        }

        public MonthVM GetMonth(AppDate dt)
        {
            return GetPage(GetPagePosition(dt));
        }

        protected override MonthVM CreatePage(AppDate dt)
        {
            dt = dt.GetFirstDayOfMonth();
            // Months in the current year are named by full month name alone; other months use the
            // short month name with the year.
            MonthVM page = new MonthVM()
            {
                FirstDayOfMonth = dt,
                MonthName = dt.Year == AppDate.Today.Year ? dt.ToString("MMMM") : dt.ToString("MMM yyyy"),
				WeekHeaderDescription = WeekHeaderDescription.WeekHeaderShortDescription,
                Weeks = null
            };
            // Weeks are filled from the finished page, and items are loaded into them with
            // UpdateRange.All only afterwards.
            page.Weeks = FillWeeks(page);
            UpdateCalendarItems(page, UpdateRange.All);
            return page;
        }

        protected override List<ICalendarItem> GetCalendarItems(AppDate weekStartDate, AppDate weekEndDate)
        {
            ViewSettings viewSettings = new ViewSettings();
            if (ApplicationSettings.Instance.HideBirthdaysOnWidget)
            {
                viewSettings.ExcludedCategories.Add(-2);
            }

            return mModel.GetCalendarItems(weekStartDate, weekEndDate, viewSettings, true);
        }

        /// <summary>
        /// Unlike the agenda widget, item end times add no moments; with the default 3 it returns
        /// the starts of the next three days in UTC, each plus 5 seconds.
        /// </summary>
        public List<UtcDateTime> GenerateUpdateMoments(int notificationMomentsNumberOfDaysAhead = 3)
        {
            int bufferSeconds = 5;
            List<UtcDateTime> dates = new List<UtcDateTime>();
            for (int i = 1; i <= notificationMomentsNumberOfDaysAhead; i++)
            {
                dates.Add(AppDate.Today.AddDays(i).ToUtcDateTime().AddSeconds(bufferSeconds));
            }
            return dates;
        }
    }
}
