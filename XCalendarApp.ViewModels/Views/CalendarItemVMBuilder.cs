/*
 * Opens calendar items in dialogs. New appointments are built by AppointmentDataHelper, either
 * from a start time or from an iCalendar event, and wrapped in an AppointmentVM. That view model
 * is shown only when at least one calendar is available; otherwise an info alert appears. Create
 * looks up an existing item by id through the mediator and picks a view model by item type. It
 * asks about recurrence for occurrences, hands tasks to an external app, and returns null when no
 * view model applies.
 */
using System;
using System.Threading.Tasks;
using CalDav.iCalendar;
using BraneLin.Apps.Common.ExceptionHandling;
using XCalendarApp.ApplicationControl.Data;
using XCalendarApp.ApplicationControl.Extensions;
using XCalendarApp.ApplicationControl.Util;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;
using XCalendarApp.Queries.Model;
using XCalendarApp.ViewModels.Common;
using PrideTia.Apps.ViewModels.Dialogs;
using XCalendarApp.ViewModels.Views.AppointmentView;
using XCalendarApp.ViewModels.Views.BirthdayView;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Launching;
using PrideTia.Apps.Common;
using BraneLin.Apps.Common.Logging;
using PrideTia.Apps.ViewModels.Interfaces;

namespace XCalendarApp.ViewModels.Views
{
    public class CalendarItemVMBuilder : DialogVMBase
    {
        public void ShowNewAppointment(bool isWholeDay, AppDateTime startDateTime)
        {
            var appointmentDataHelper = XDependencyService.Get<AppointmentDataHelper>();
            // The start time is wrapped in a TZDateTime before the helper builds the new
            // appointment data.
            var model = appointmentDataHelper.GetNewAppointmentData(isWholeDay,
                new TZDateTime(startDateTime));
            ShowNewAppointment(model);
        }

        public void ShowNewAppointment(Event vEvent)
        {
            NewAppointment model = XDependencyService.Get<AppointmentDataHelper>().GetNewAppointmentData(vEvent);
            ShowNewAppointment(model);
        }

        /// <summary>
        /// Both public overloads end here. Because it is async void, callers cannot await it.
        /// Failures inside the try go to the global handler as fatal.
        /// </summary>
        async void ShowNewAppointment(IAppointment newAppointment)
        {
            var appointmentVM = new AppointmentVM(newAppointment);

            try
            {
                // An appointment needs a target calendar. With an empty calendar list, the dialog
                // is skipped and the user is told why instead.
                if (appointmentVM.Details.Calendars.Count > 0)
                {
                    Show(appointmentVM);
                }
                else
                {
                    string msg = Localizer.GetString("NoCalendarsAvailableForAdd");

                    await Alert.ShowInfo(msg);
                }
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex,"ShowNewAppointment");
            }
        }

        public async Task<IVM> Create(UniqueModelID calendarItemModelId)
        {
            var existingCalendarItem = await Mediator.SendAsync<GetCalendarItemAsyncQuery, ICalendarItem>(new GetCalendarItemAsyncQuery {UniqueModelID = calendarItemModelId});
            if (existingCalendarItem != null)
            {
                switch (existingCalendarItem.CalendarItemType)
                {
                    case CalendarItemType.Appointment:
                        var appointment = (IAppointment) existingCalendarItem;
                        // For an occurrence of a recurring series, the recurrence question view
                        // model is returned and the current dialog stays open. Every other
                        // appointment closes the dialog first.
                        if (appointment.RecurrenceType == RecurrenceType.Occurence)
                            return new AskAppointmentRecurrenceTypeVM(appointment);
                        CloseDialog();
                        return new AppointmentVM(appointment);
                    case CalendarItemType.Birthday:
                        CloseDialog();
                        return new BirthdayVM((Birthday) existingCalendarItem);
                    case CalendarItemType.Task:
                        // Tasks are not opened here. If OneTask is installed, the item's Url goes
                        // to the launcher; otherwise the user is asked to install it. Either way
                        // null is returned, so no view model is shown.
                        var oneTaskInstalled = await Installations.IsOneTaskInstalled();
                        if (oneTaskInstalled) //Mind you, do not rely on URL
                        {
                            var url = ((IAppointment) existingCalendarItem).Url;
                            var launcher = XDependencyService.Get<IAppLauncher>();
                            await launcher.OpenUrl(url);
                        }
                        else
                        {
                            await OneTaskUtil.AskForOneTaskInstallation();
                        }
                        return null;
                    default:
                        Logger.LogError("Unknown calendarItem type");
                        // Break leaves the switch, so unknown types also reach the log and null
                        // return below.
                        break;
                }
            }

            Logger.LogError("CalendarItem NULL???");
            return null;
        }
    }
}
