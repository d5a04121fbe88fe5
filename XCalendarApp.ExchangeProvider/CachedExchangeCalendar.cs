/*
 * Sets the Exchange calendar's capabilities for the cached calendar layer. Adding is always
 * allowed, new appointments default to a 15-minute reminder, and the supported features add
 * location, invitees, reminders and whole-day events to the defaults. HasChanged always reports no
 * change.
 */
using BraneLin.Apps.Common.Web;
using XCalendarApp.ExchangeProvider.EWS;
using XCalendarApp.Model.Data;
using XCalendarApp.ProviderBase;
using CalendarItemType = XCalendarApp.ExchangeProvider.EWS.CalendarItemType;

namespace XCalendarApp.ExchangeProvider
{
	public class CachedExchangeCalendar : CachedCalendar<string, CachedExchangeAppointment, CalendarItemType>, ICalendar
	{
		public override bool IsAddAllowed
		{
			get { return true; }
		}


		public override int? DefaultReminderMinutesBeforeStart
		{
			get { return 15; }
		}


		public override AppointmentSupportedType Supported
		{
			get {
				return AppointmentSupportedTypeDefaults.Supported | AppointmentSupportedType.Location | AppointmentSupportedType.Invitees
					   | AppointmentSupportedType.Reminder | AppointmentSupportedType.WholeDay;
			}
		}

		public override bool HasChanged(string lastProviderCalendarItem)
		{
			return false;
		}
	}
}
