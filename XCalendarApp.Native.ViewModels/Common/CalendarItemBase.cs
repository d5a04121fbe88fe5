/*
 * Holds the data for one calendar entry: its identity, type, start and end, text, colour and RSVP
 * state. When selected, it builds a view model from UniqueModelID and hands it to the navigation
 * manager. The text colour comes from the current theme each time it is read, not from the
 * instance.
 */
using System;
using XCalendarApp.Common.Colors;
using XCalendarApp.Common.Diagnostics;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Model.Data;
using XCalendarApp.Native.ViewModels.Themes;
using XCalendarApp.Native.ViewModels.Views.AppointmentView;
using XCalendarApp.Native.XGui;

namespace XCalendarApp.Native.ViewModels.Common
{
    public class CalendarItemBase
    {
        public UniqueModelID UniqueModelID { get; set; }
        public CalendarItemType CalendarItemType { get; set; }

        public AppDateTime AppStartDateTime { get; set; }
        public AppDateTime AppEndDateTime { get; set; }

        public string Text { get; set; }
        public bool IsAllDay { get; set; }

        public XColor Color { get; set; }
        public RsvpType RsvpStatus { get; set; }

        /// <summary>
        /// This is async void, so callers cannot await it or catch its errors, and every exception
        /// goes to the fatal handler here. If the builder returns null, nothing is shown and only a
        /// debug assertion fires.
        /// </summary>
        public async void OnSelectCommand()
        {
            try
            {
                var builder = new CalendarItemVMBuilder();
                IVM vm = await builder.Create(UniqueModelID);

                if (vm != null)
                {
                    XDependencyService.Get<IXNavigationManager>().Show(vm);
                }
                else
                {
                    DebugCheck.Assert(false);
                }
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        /// <summary>
        /// Read from ThemeController on every access, so a theme change is picked up without
        /// recreating items.
        /// </summary>
        public static XColor AppointmentTextColor
        {
            get
            {
                return ThemeController.Instance.GetAppointmentTextColor();
            }
        }
    }
}
