/*
 * Backs the choice between opening one occurrence of a recurring appointment and opening its whole
 * series. The occurrence given to the constructor is either shown as it is or used to look up its
 * series by RecurrenceSeriesId. Both paths end in Show, which closes the current dialog and pushes
 * an AppointmentVM through the navigation manager.
 */
using XCalendarApp.ApplicationControl;
using XCalendarApp.Common;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Localization;
using XCalendarApp.Model.Data;
using System;
using System.Text;

namespace XCalendarApp.Native.ViewModels.Views.AppointmentView
{
    public class AskAppointmentRecurrenceTypeVM : VMBase
    {
        IAppointment occurrenceCalendarItem;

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
        /// async void, so no caller can await this method or catch its errors. Any failure in the
        /// lookup or the cast to IAppointment goes to the fatal handler here instead.
        /// </summary>
        public async void OnOpenSeriesCommand()
        {
            try
            {
                var series = (IAppointment)await CalendarApplication.Instance.GetCalendarItemAsync(occurrenceCalendarItem.RecurrenceSeriesId);
                Show(series);
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex, nameof(OnOpenSeriesCommand));
            }
        }

        private void Show(IAppointment appointment)
        {
            Navigator.CloseDialog();

            var vm = new AppointmentVM(appointment);
            // The navigation manager is resolved from XDependencyService on every call rather than
            // kept in a field.
            XGui.IXNavigationManager navigationManager = XDependencyService.Get<XGui.IXNavigationManager>();
            navigationManager.Show(vm);
        }
    }
}
