using BraneLin.Apps.Common.Drawing;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;

namespace XCalendarApp.ViewModels.Common;

/// <summary>
/// Placement of an item in the week grid, counted in days and rows.
/// </summary>
public interface IWeekCalendarItemLocation
{
    AppDateTime AppStartDateTime { get; }

    AppDateTime AppEndDateTime { get; }

    Color Color { get; set; }

    RsvpType RsvpStatus { get; set; }

    CalendarItemType CalendarItemType { get; }

    /// <summary>
    /// StartDay plus NumberOfDays must not run past day 6.
    /// </summary>
    short StartDay { get; set; } // 0 (Zondag) t/m 6 (Zaterdag)
    short NumberOfDays { get; set; } // aantal dgn een event beslaat onder de Column-dagen (max 7)
    /// <summary>
    /// Items that overlap in time get different Row values.
    /// </summary>
    short Row { get; set; } // laagste nummer kolom zonder overlap

    /// <summary>
    /// (Model = has one column in db, for id: type GUID)
    /// </summary>
    UniqueModelID UniqueModelID { get; set; }
}
