/*
 * Places a calendar item in one menu bar week row. It carries the item's times, colour and RSVP
 * state from the model, and the StartDay, NumberOfDays and Row values that
 * IWeekCalendarItemLocation exposes to WeekCalendarItemLocationCalculator, which MenuBarMonthsVM
 * runs over each week's items.
 */
namespace XCalendarApp.Native.ViewModels.MenuBar
{
    using XCalendarApp.Common.Timezones;
    using XCalendarApp.Native.ViewModels.Common;
    using XCalendarApp.Model.Data;
    using XCalendarApp.Common.Colors;


    public class MenuBarMonthWeekCalendarItemVM : IWeekCalendarItemLocation
    {
        public AppDateTime AppStartDateTime { get; set; }
        public AppDateTime AppEndDateTime { get; set; }
        public XColor Color { get; set; }
        public RsvpType RsvpStatus { get; set; }
        public short StartDay { get; set; }
        public short NumberOfDays { get; set; }
        public short Row { get; set; }
        public UniqueModelID UniqueModelID { get; set; }
    }
}
