/*
 * Carries the display data for one row of the agenda widget. AgendaWidgetVM.GenerateLines creates
 * one per day an item covers, passing an empty Day on every row after the first of a date and an
 * empty Time when the segment spans a full 24 hours; UniqueModelID links the row back to its
 * calendar item.
 */
using NeoSmart.Unicode;
using XCalendarApp.ApplicationControl;
using XCalendarApp.ApplicationControl.Extensions;
using XCalendarApp.Common.Colors;
using XCalendarApp.Common.Events;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Logging;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Utils;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Settings;
using XCalendarApp.Model.Updates;
using XCalendarApp.Native.ViewModels.Colors;
using XCalendarApp.Native.ViewModels.Common;
using XCalendarApp.Native.ViewModels.MonthView;
using XCalendarApp.Native.ViewModels.Themes;

namespace XCalendarApp.Native.ViewModels.Widgets
{
    public class AgendaWidgetLineVM
    {
        public AgendaWidgetLineVM(UniqueModelID uniqueModelID, string day, string time, string subject, bool isNewDay, XColor color, bool isToday, RsvpType rsvpStatus)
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

        public XColor Color { get; private set; }

        public RsvpType RsvpStatus { get; private set; }

        /// <summary>
        /// Settable after construction, unlike the other display fields; GenerateLines sets it true
        /// only for rows dated on the current day.
        /// </summary>
        public bool IsToday { get; set; }

        /// <summary>
        /// Static and read from ThemeController on every access, so all rows share one value that
        /// follows the current theme.
        /// </summary>
        public static XColor AppointmentTextColor
        {
            get
            {
                XColor appTextForeground = ThemeController.Instance.GetAppointmentTextColor();
                return appTextForeground;
            }
        }
    }
}
