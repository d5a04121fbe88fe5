/*
 * Groups a list view's entries under one day, with optional month and day captions and chrome
 * colours taken from the theme. Each caption is visible only when its name is set. Equals compares
 * two days, including their item lists, so callers can tell whether a rebuilt day differs from the
 * old one.
 */
using System.Collections.Generic;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.ViewModels.Themes;
using BraneLin.Apps.Common.Drawing;

namespace XCalendarApp.ViewModels.Views.ListView
{
    public class ListDayVM
    {
        public static Color ChromeTextColor
        {
            get
            {
                return ThemeController.Instance.GetChromeTextColor();
            }
        }

        public static Color ChromeSignalTextColor
        {
            get
            {
                return ThemeController.Instance.SignalColor;
            }
        }

        public string MonthName { get; set; }

        /// <summary>
        /// Any non-empty MonthName makes this true, so leaving the name null or empty hides the
        /// month caption.
        /// </summary>
        public bool MonthVisible
        {
            get
            {
                return !string.IsNullOrEmpty(MonthName);
            }
        }

        public bool DayVisible
        {
            get
            {
                return !string.IsNullOrEmpty(DayName);
            }
        }

        public AppDate Date { get; set; }

        public string DayName { get; set; }

        public bool IsToday { get; set; }

        public List<ListCalendarItemVM> CalendarItems { get; set; }

        /// <summary>
        /// Item lists are compared position by position through ListCalendarItemVM.Equals, so the
        /// same items in another order count as different.
        /// </summary>
        public bool Equals(ListDayVM y)
        {
            var x = this;
            if (x.MonthName != y.MonthName) return false;
            if (x.Date != y.Date) return false;
            if (x.DayName != y.DayName) return false;
            if (x.CalendarItems == null && y.CalendarItems == null) return true;
            if (x.CalendarItems == null || y.CalendarItems == null) return false;
            if (x.CalendarItems.Count != y.CalendarItems.Count) return false;
            if (x.IsToday != y.IsToday) return false;
            for(var i=0;i<x.CalendarItems.Count;i++)
            {
                if (!x.CalendarItems[i].Equals(y.CalendarItems[i])) return false;
            }
            return true;
        }
    }
}
