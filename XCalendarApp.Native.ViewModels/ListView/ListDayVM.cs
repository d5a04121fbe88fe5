/*
 * Describes one day of the list view and its rows, plus a list type with ordered, element-wise
 * equality. ListVM builds these days, sets MonthName only on the first listed day of each month,
 * and compares a fresh ListDayVMList with the current one to decide whether to publish it.
 */
namespace XCalendarApp.Native.ViewModels.ListView
{
    using System.Collections.Generic;
    using XCalendarApp.Common.Timezones;
    using XCalendarApp.Native.ViewModels.Themes;
    using XCalendarApp.Common.Colors;

    public class ListDayVM
    {
        public static XColor ChromeTextColor => ThemeController.Instance.GetChromeTextColor();
        public static XColor ChromeSignalTextColor => ThemeController.Instance.SignalColor;
       
        public string MonthName { get; set; }
        /// <summary>
        /// MonthName is filled only on a month's first listed day, so this flags where a month
        /// label is drawn.
        /// </summary>
        public bool MonthVisible { get => !string.IsNullOrEmpty(MonthName); }
        public bool DayVisible { get => !string.IsNullOrEmpty(DayName); }
        public AppDate Date { get; set; }
        public string DayName { get; set; }
        public bool IsToday { get; set; }

        public List<ListCalendarItemVM> CalendarItems { get; set; }

        public bool Equals(ListDayVM y)
        {
            var x = this;
            if (x.MonthName != y.MonthName)
            {
                return false;
            }
            if (x.Date != y.Date)
            {
                return false;
            }
            if (x.DayName != y.DayName)
            {
                return false;
            }
            // Two null item lists count as equal here, returning before IsToday is compared.
            if (x.CalendarItems == null && y.CalendarItems == null)
            {
                return true;
            }
            if (x.CalendarItems.Count != y.CalendarItems.Count)
            {
                return false;
            }
            if (x.IsToday != y.IsToday)
            {
                return false;
            }
            // Rows are compared by position, so the same rows in a different order count as a
            // change.
            for (int k = 0; k < x.CalendarItems.Count; k++)
            {
                if (!x.CalendarItems[k].Equals(y.CalendarItems[k]))
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Equality is order-sensitive: days are matched by index, and any count difference returns
    /// false at once.
    /// </summary>
    public class ListDayVMList : List<ListDayVM>
    {
        public bool Equals(ListDayVMList y)
        {
            var x = this;
            if (x.Count != y.Count)
            {
                return false;
            }
            for (int k = 0; k < x.Count; k++)
            {
                if (!x[k].Equals(y[k]))
                {
                    return false;
                }
            }
            return true;
        }
    }

}
