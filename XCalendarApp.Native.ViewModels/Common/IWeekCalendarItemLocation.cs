/*
 * Placement of a calendar item on a week grid: its time span, color, RSVP state, start day, day
 * count, row and model identity.
 */
using System.Runtime.CompilerServices;
using XCalendarApp.Common.Colors;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Model.Data;

namespace XCalendarApp.Native.ViewModels.Common
{
    public interface IWeekCalendarItemLocation
    {
        AppDateTime AppStartDateTime { get; }
        AppDateTime AppEndDateTime { get; }

        XColor Color { get; set; }

        RsvpType RsvpStatus { get; set; }
        short StartDay { get; set; }
        short NumberOfDays { get; set; }

        short Row { get; set; }

        UniqueModelID UniqueModelID { get; set; }

    }
}
