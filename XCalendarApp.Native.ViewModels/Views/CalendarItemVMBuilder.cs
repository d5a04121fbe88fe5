/*
 * Turns calendar data into view models for display. Both public ShowNewAppointment overloads ask
 * CalendarApplication for new appointment data, from a start time or from an iCalendar Event. They
 * pass it to one private method that shows the form only when at least one calendar exists. Create
 * loads an existing item by its id and picks the view model by the item's type. For a single
 * occurrence it returns the view model that asks whether to open the occurrence or the series.
 */
using System;
using System.Threading.Tasks;
using XCalendarApp.ApplicationControl;
using XCalendarApp.Common;
using XCalendarApp.Common.Analytics;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Logging;
using XCalendarApp.Model.Data;
using XCalendarApp.Native.ViewModels.Dialogs;
using XCalendarApp.Native.ViewModels.Views.AppointmentView;
using XCalendarApp.Native.ViewModels.Views.BirthdayView;
using XCalendarApp.Native.XGui;
using XCalendarApp.Common.Timezones;
using CalDav.iCalendar;

namespace XCalendarApp.Native.ViewModels.Views
{
    public class CalendarItemVMBuilder : DialogVMBase
    {        
        public void ShowNewAppointment(bool isWholeDay, AppDateTime startDateTime)
        {
            NewAppointment newAppointment = CalendarApplication.Instance.GetNewAppointmentData(isWholeDay, new TZDateTime(startDateTime));
            ShowNewAppointment(newAppointment);
        }

        public void ShowNewAppointment(Event vEvent)
        {
            NewAppointment newAppointment = CalendarApplication.Instance.GetNewAppointmentData(vEvent);
            ShowNewAppointment(newAppointment);
        }

        /// <summary>
        /// async void, so callers cannot await this method or see its failures. Exceptions thrown
        /// inside the try, including from the alert, go to the fatal handler.
        /// </summary>
        async void ShowNewAppointment(IAppointment newAppointment)        
        {
            var vmFromContent = new AppointmentVM(newAppointment);

            try
            {                
                //Check if you have any calendars
                if (vmFromContent.Details.Calendars.Count > 0)
                {
                    Show(vmFromContent);
                    // The analytics event is recorded only when the form has actually been shown.
                    DallaLinAnalytics.TrackEvent(AnalyticsEventCategory.Appointment, AnalyticsEventAction.New);
                    return;
                }
                else
                {
                    // With no calendar to add to, the user gets an info message and no form opens.
                    String message = Localizer.GetString("NoCalendarsAvailableForAdd");
                    await Alert.ShowInfo(message);
                }
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex, nameof(ShowNewAppointment));
            }
        }

        public async Task<IVM> Create(UniqueModelID calendarItemModelId)
        {
            ICalendarItem item = null;

            // Exceptions from the lookup are not caught here, so they reach the awaiting caller.
            item = await CalendarApplication.Instance.GetCalendarItemAsync(calendarItemModelId);

            if (item != null)
            {
                // Types other than Appointment and Birthday leave the switch, log both error
                // messages below and return null.
                switch (item.CalendarItemType)
                {
                    case CalendarItemType.Appointment:
                        {
                            IAppointment appointment = (IAppointment)item;                            
                            // An occurrence gets the question view model instead of the form, and
                            // unlike the other cases it leaves the current dialog open.
                            if (appointment.RecurrenceType == RecurrenceType.Occurrence)
                            {
                                return new AskAppointmentRecurrenceTypeVM(appointment);
                            }
                            else
                            {
                                CloseDialog();
                                return new AppointmentVM(appointment);
                            }                        
                        }
                    case CalendarItemType.Birthday:
                        {
                            CloseDialog();
                            return new BirthdayVM((Birthday)item);
                        }
                }

                //This should never happen!
                Logger.LogError("Unknown calendarItem type");
            }

            //This should never happen!
            Logger.LogError("CalendarItem NULL???");
            // Null is returned when the id resolves to no item or when the item type is not
            // handled.
            return null;
        }
    }
}
