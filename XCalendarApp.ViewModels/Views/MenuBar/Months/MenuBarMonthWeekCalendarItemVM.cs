/*
 * Carries one entry for a month-week row: its times, colour, RSVP status and type. It also holds
 * the start day, day count and row of the placement interface, and MenuBarMonthsVM passes these
 * items to WeekCalendarItemLocationCalculator.
 */
using BraneLin.Apps.Common.Drawing;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;
using XCalendarApp.ViewModels.Common;

namespace XCalendarApp.ViewModels.Views.MenuBar.Months
{
    public class MenuBarMonthWeekCalendarItemVM : IWeekCalendarItemLocation
    {
        public AppDateTime AppStartDateTime { get; set; }

        public AppDateTime AppEndDateTime { get; set; }

        public Color Color { get; set; }

        public short StartDay { get; set; }

        public short NumberOfDays { get; set; }

        public short Row { get; set; }

        public RsvpType RsvpStatus {  get; set; }
        public CalendarItemType CalendarItemType { get; set; }

        public UniqueModelID UniqueModelID { get; set; }
    }
}
