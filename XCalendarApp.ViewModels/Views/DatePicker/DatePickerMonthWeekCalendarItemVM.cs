/*
 * One calendar item drawn in a date-picker week row: its start and end, category color, RSVP
 * status and type. It also carries StartDay, NumberOfDays and Row, the placement fields exposed
 * through IWeekCalendarItemLocation for the week layout calculation.
 */
using BraneLin.Apps.Common.Drawing;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;
using XCalendarApp.ViewModels.Common;


namespace XCalendarApp.ViewModels.Views.DatePicker;


public class DatePickerMonthWeekCalendarItemVM : IWeekCalendarItemLocation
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
