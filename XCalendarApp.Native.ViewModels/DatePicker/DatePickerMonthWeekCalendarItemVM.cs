/*
 * A calendar item as shown in one date-picker week. It carries copied times, category color and
 * RSVP status, plus StartDay, NumberOfDays and Row placement fields for the week layout.
 */
using XCalendarApp.Common.Colors;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Model.Data;
using XCalendarApp.Native.ViewModels.Common;
using XCalendarApp.Native.ViewModels.Themes;

namespace XCalendarApp.Native.ViewModels.DatePicker
{
	public class DatePickerMonthWeekCalendarItemVM : IWeekCalendarItemLocation
	{
		public AppDateTime AppStartDateTime { get; set; }
		public AppDateTime AppEndDateTime { get; set; }
		public XColor Color { get; set; }
		public RsvpType RsvpStatus { get; set; }

		public short StartDay { get; set; }
		public short NumberOfDays { get; set; }
		public short Row { get; set; }
		public UniqueModelID UniqueModelID { get; set; }
	}
}
