/*
 * Holds one invite's fields, with start and end times stored as UTC ticks plus a TZ code each.
 * Setting either tick value also rebuilds the matching read-only AppDateTime.
 */
using System;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;

namespace XCalendarApp.SQLite.Reports
{
    public class InviteReport
    {
		private long _startDateTimeUtcTicks;
		private long _endDateTimeUtcTicks;

		public Guid AppointmentItemID { get; set; }
		public int CategoryID { get; set; }
		public bool IsRecurrence { get; set; }
		public string Location { get; set; }
		public string OrganizerName { get; set; }
		public string RespondUrl { get; set; }
		public RsvpType RsvpStatus { get; set; }
		public string Subject { get; set; }

		public short StartDateTimeTZ { get; set; }
		public long StartDateTimeUtcTicks 
		{ 
			get { return _startDateTimeUtcTicks; } 
			set
			{
				_startDateTimeUtcTicks = value;
				// Reads StartDateTimeTZ as it is at this moment, so the TZ must be assigned before
				// the ticks. Changing the TZ later leaves AppStartDateTime as it was.
				AppStartDateTime = new AppDateTime(value, StartDateTimeTZ == 0);
			}
		}
		public short EndDateTimeTZ { get; set; }
		public long EndDateTimeUtcTicks
		{
			get { return _endDateTimeUtcTicks; }
			set
			{
				_endDateTimeUtcTicks = value;
				// The same ordering rule applies here: EndDateTimeTZ must already be set when the
				// ticks are assigned.
				AppEndDateTime = new AppDateTime(value, EndDateTimeTZ == 0);
			}
		}

		public AppDateTime AppStartDateTime { get; private set; }
		public AppDateTime AppEndDateTime { get; private set; }
    }
}
