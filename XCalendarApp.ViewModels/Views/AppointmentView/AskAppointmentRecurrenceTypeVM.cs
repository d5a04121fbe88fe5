/*
 * Dialog model that lets the user open either one occurrence of a recurring appointment or its
 * whole series. The occurrence opens directly. The series is fetched by RecurrenceSeriesId through
 * the mediator and then opened. Both paths go through Show, which closes the dialog and then
 * presents a new AppointmentVM through the navigation manager.
 */
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.ExceptionHandling;
using PrideTia.Apps.ViewModels;
using PrideTia.Apps.ViewModels.Interfaces;
using System;
using XCalendarApp.Model.Data;
using XCalendarApp.Queries.Model;

namespace XCalendarApp.ViewModels.Views.AppointmentView
{
    public class AskAppointmentRecurrenceTypeVM : VMBase
    {
        private IAppointment occurrenceCalendarItem;

        public static string ButtonOpenSeriesText => Localizer.GetString("CommandOpenSeries");
        public static string ButtonOpenOccurrenceText => Localizer.GetString("CommandOpenOccurrence");

        public AskAppointmentRecurrenceTypeVM(IAppointment occurrenceCalendarItem)
        {
            this.occurrenceCalendarItem = occurrenceCalendarItem;
        }

        public void OnOpenOccurrenceCommand()
        {
            Show(occurrenceCalendarItem);
        }

        /// <summary>
        /// Being async void, this method has no task for a caller to observe, so any failure,
        /// including the fetch, is caught here and passed to the fatal handler.
        /// </summary>
        public async void OnOpenSeriesCommand()
        {
            try
            {
                var seriesId = occurrenceCalendarItem.RecurrenceSeriesId;
                var query = new GetCalendarItemAsyncQuery { UniqueModelID = seriesId };
                var seriesCalendarItem = await Mediator.SendAsync<GetCalendarItemAsyncQuery, ICalendarItem>(query);

                // A series item that is not an IAppointment throws InvalidCastException, which the
                // catch below handles.
                Show((IAppointment)seriesCalendarItem);
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        private void Show(IAppointment appointment)
        {
            Navigator.CloseDialog();

            AppointmentVM model = new AppointmentVM(appointment);
            XDependencyService.Get<INavigationManager>().Show(model);
        }
    }
}
