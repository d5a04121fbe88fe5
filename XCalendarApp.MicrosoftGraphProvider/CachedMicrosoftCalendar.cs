/*
 * Represents a Microsoft Graph calendar in the cache. Writability comes from the provider
 * calendar's CanEdit and also gates adding. Supported lists the operations a Graph calendar
 * allows, which CachedMicrosoftAppointment narrows per item. HasChanged tells whether a re-read
 * calendar differs from the stored one.
 */
using BraneLin.Apps.Common.Extensions;
using XCalendarApp.Model.Data;
using XCalendarApp.ProviderBase;
using ProviderTypes = XCalendarApp.MicrosoftProvider.ProviderTypes;

namespace XCalendarApp.MicrosoftGraphProvider
{
    public class CachedMicrosoftCalendar : CachedCalendar<ProviderTypes.Calendar, CachedMicrosoftAppointment, ProviderTypes.Event>, ICalendar
    {
        #region ICalendar

        public override bool IsAddAllowed
        {
            get
            {
                return IsWritable;
            }
        }

        public override int? DefaultReminderMinutesBeforeStart
        {
            get
            {
                // No default reminder is supplied for Graph calendars.
                return null;
            }
        }

        public override AppointmentSupportedType Supported
        {
            get
            {
                return AppointmentSupportedType.Delete | AppointmentSupportedType.Subject | AppointmentSupportedType.Description | AppointmentSupportedType.Location | AppointmentSupportedType.Reminder | AppointmentSupportedType.WholeDay |
                    AppointmentSupportedType.StartEndDateTime |
                    AppointmentSupportedType.Edit |
                    AppointmentSupportedType.RecurrencePattern |
                    AppointmentSupportedType.Invitees |
                    AppointmentSupportedType.Respond |
                    AppointmentSupportedType.CategoryColor |
                    AppointmentSupportedType.Share;
            }
        }
        #endregion

        public bool IsWritable
        { 
            get 
            {
                // With no provider calendar yet, the calendar counts as read-only.
                if (ProviderCalendarItem == null) return false;  
                return ProviderCalendarItem.CanEdit;
            }
        }

        /// <summary>
        /// Reports a change when there is no current item, when ChangeKey differs (compared with
        /// nulls allowed), or when CanEdit differs. Other calendar properties are not compared.
        /// </summary>
        public override bool HasChanged(ProviderTypes.Calendar lastProviderCalendarItem)
        {
            if (ProviderCalendarItem == null)
            {
                return true;
            }
            if (!ProviderCalendarItem.ChangeKey.EqualNullAllowed(lastProviderCalendarItem.ChangeKey)
                || ProviderCalendarItem.CanEdit != lastProviderCalendarItem.CanEdit
                )
            {
                return true;
            }

            return false;
        }
    }
}
