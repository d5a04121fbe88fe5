/*
 * A placement record for one item in a month-strip week row. It carries the item's times and
 * display data plus the start day, span and row used to lay out the week.
 */
using BraneLin.Apps.Common.Drawing;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;
using XCalendarApp.ViewModels.Common;

namespace XCalendarApp.ViewModels.Views.ListView.Months
{
    public class ListMonthWeekCalendarItemVM : IWeekCalendarItemLocation
    {
        public AppDateTime AppStartDateTime { get; set; }
        public AppDateTime AppEndDateTime { get; set; }
        public Color Color { get; set; }
        public RsvpType RsvpStatus { get; set; }
        public CalendarItemType CalendarItemType { get; set; }

        public short StartDay { get; set; }
        public short NumberOfDays { get; set; }
        public short Row { get; set; }
        public UniqueModelID UniqueModelID { get; set; }
    }
}
