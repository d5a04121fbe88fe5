/*
 * Holds the display data for one agenda widget line: day and time labels, subject, colour, RSVP
 * status and whether the line starts a new day or is today. Only UniqueModelID and IsToday can
 * change after construction.
 */
using BraneLin.Apps.Common.Drawing;
using XCalendarApp.Model.Data;
using XCalendarApp.ViewModels.Themes;

namespace XCalendarApp.ViewModels.Widgets;

public class AgendaWidgetLineVM
{
    public AgendaWidgetLineVM(UniqueModelID uniqueModelID, string day, string time, string subject, bool isNewDay, Color color, bool isToday, RsvpType rsvpStatus)
    {
        UniqueModelID = uniqueModelID;
        IsNewDay = isNewDay;
        Day = day;
        Time = time;
        Subject = subject;
        Color = color;
        IsToday = isToday;
        RsvpStatus = rsvpStatus;
    }

    public UniqueModelID UniqueModelID { get; set; }

    public bool IsNewDay { get; private set; }

    public string Day { get; private set; }

    public string Time { get; private set; }

    public string Subject { get; private set; }

    public Color Color { get; private set; }

    public RsvpType RsvpStatus { get; private set; }

    public bool IsToday { get; set; }

    /// <summary>
    /// Read from the theme controller on every access, so it follows the theme that is active at
    /// that moment.
    /// </summary>
    public static Color AppointmentTextColor => ThemeController.Instance.GetAppointmentTextColor();
}
