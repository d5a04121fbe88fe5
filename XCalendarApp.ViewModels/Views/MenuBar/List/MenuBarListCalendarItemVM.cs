/*
 * A row in the menu-bar day list. MenuBarListVM sets First and Last on the first and last rows it
 * builds, and sets both on a single row.
 */
using BraneLin.Apps.Common.Drawing;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Views.MenuBar.Months;

namespace XCalendarApp.ViewModels.Views.MenuBar.List
{
    public class MenuBarListCalendarItemVM : CalendarItemBase
    {
        public string TimeAndLocation { get; set; }

        public bool First { get;  set; }

        public bool Last { get; set; }
    }
}
