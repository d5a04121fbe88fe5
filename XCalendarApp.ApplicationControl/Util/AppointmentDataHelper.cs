/*
 * Builds NewAppointment objects for new and copied appointments and turns appointment fields into
 * iCalendar bytes. A new appointment starts either from a chosen start time, using the default
 * length setting, or from a parsed iCalendar event. Copies go through CopyAppointmentFields, which
 * creates new MeetingPerson objects for the organizer and every invitee, so editing the copy's
 * people leaves the source unchanged. GetIcsData wraps one event in a calendar and serializes it
 * to a byte array.
 */
using CalDav.iCalendar;
using XCalendarApp.ApplicationControl.ApplicationServices;
using XCalendarApp.ApplicationControl.Data;
using XCalendarApp.ICal;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.TimeZones;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Recurrences;
using System.Globalization;
using RecurrenceInfo = XCalendarApp.Model.Recurrences.RecurrenceInfo;

namespace XCalendarApp.ApplicationControl.Util;

public class AppointmentDataHelper
{
	private readonly ApplicationSettings _applicationSettings;
	private readonly SyncManager _syncManager;
	private readonly Model.Model _model;

	public AppointmentDataHelper(ApplicationSettings applicationSettings, IModel model, SyncManager syncManager)
	{
		_model = (Model.Model)model;
		_applicationSettings = applicationSettings;
		_syncManager = syncManager;
	}

	/// <summary>
	/// Example with a default length of 60: a start of 14:30 gives an end of 15:30. For a whole-day
	/// appointment the default length is ignored.
	/// </summary>
	public NewAppointment GetNewAppointmentData(bool isWholeDay, TZDateTime startDateTime)
	{
		// Set the end date time differently - i.e. if it is an All Day Event, set the end time to the correct end (one day after the start of the all-day event)
		TZDateTime endDateTime = startDateTime.AddMinutes(_applicationSettings.DefaultAppointmentLengthInMinutes);

		if (isWholeDay)
		{
			// The start moves to the date part of the chosen time and the end to one day after it.
			startDateTime = startDateTime.Date;
			endDateTime = startDateTime.AddDays(1);
		}

		return new NewAppointment
		{
			StartDateTime = startDateTime,
			EndDateTime = endDateTime,
			IsAllDay = isWholeDay,
			Subject = "",
			Location = "",
			Description = "",
			RecurrenceType = RecurrenceType.None
		};
	}

	/// <summary>
	/// Both times are converted with the app's default time zone id. The result counts as all day
	/// only when both converted values have TimeZoneId 0; if just one of them has it, the
	/// appointment is timed. Subject, location and description are taken from the event as they
	/// are.
	/// </summary>
	public NewAppointment GetNewAppointmentData(Event vEvent)
	{
		TZDateTime startDate = vEvent.Start.CalendarDateTimeToTZ(AppTimeZone.Instance.DefaultTimeZone.DefaultOlsonId);
		TZDateTime endDate = vEvent.End.CalendarDateTimeToTZ(AppTimeZone.Instance.DefaultTimeZone.DefaultOlsonId);
		bool isAllDay = startDate.TimeZoneId == 0 && endDate.TimeZoneId == 0;

		return new NewAppointment
		{
			StartDateTime = startDate,
			EndDateTime = endDate,
			IsAllDay = isAllDay,
			Subject = vEvent.Summary,
			Location = vEvent.Location,
			Description = vEvent.Description,
			RecurrenceType = RecurrenceType.None
		};
	}

	/// <summary>
	/// Times are written using the system time zone id, not the app default used when importing an
	/// event.
	/// </summary>
	public byte[] GetIcsData(string uid, IAppointmentFields appointmentData)
	{
		Event iCalEvent = new();
		iCalEvent.UID = uid;
		iCalEvent.Start = appointmentData.StartDateTime.ToCalendarDateTime(TimeZoneHelper.Instance.GetSystemTimeZone().DefaultOlsonId);
		iCalEvent.End = appointmentData.EndDateTime.ToCalendarDateTime(TimeZoneHelper.Instance.GetSystemTimeZone().DefaultOlsonId);
		iCalEvent.Summary = appointmentData.Subject;
		iCalEvent.Location = appointmentData.Location;
		iCalEvent.Description = appointmentData.Description;

		if (appointmentData.RecurrenceInfo != null)
		{
			// Only the first line produced for the pattern is used, and only the part between its
			// first and second colon is kept. For example, RRULE:FREQ=WEEKLY becomes FREQ=WEEKLY.
			string recurrenceString = InternetCalendarRecurrenceHelper.GetRecurrenceListFromPattern(appointmentData.RecurrenceInfo.Pattern, appointmentData.IsAllDay).First();
			recurrenceString = recurrenceString.Split(':')[1];
			iCalEvent.Recurrences = new List<string> { recurrenceString };
		}

		if (appointmentData.ReminderMinutesBeforeStart != null)
		{
			// The trigger offset is the negated reminder value. For example, 15 gives a TimeSpan
			// of minus 15 minutes, placing the alarm before the start; 0 gives no offset.
			iCalEvent.Alarms.Add(
				new Alarm
				{
					Action = "DISPLAY",
					Description = "Reminder",
					Trigger = new Trigger
					{
						Duration = new TimeSpan(0, appointmentData.ReminderMinutesBeforeStart.Value * -1, 0)
					}
				});
		}

		iCalEvent.CategoryID = appointmentData.AppointmentCategoryID;
		// The invariant culture keeps the stamp's digits and separators the same on every device
		// locale; the T and Z in the format are literal characters.
		iCalEvent.DtStamp = DateTime.UtcNow.ToString("yyyyMMddTHHmmssZ", CultureInfo.InvariantCulture);

		CalDav.iCalendar.Calendar iCalCalendar = new()
		{
			Events = new List<Event>
			{
				iCalEvent
			}
		};

		// ToArray copies the bytes out before the using declaration disposes the stream.
		using var stream = new MemoryStream();
		var serializer = new CalDav.iCalendar.Serializer();
		
		serializer.Serialize(stream, iCalCalendar);
		
		byte[] result = stream.ToArray();
		return result;
	}

	/// <summary>
	/// CategoryID falls back to the calendar's category when the appointment has none; the calendar
	/// is read only in that case. Visibility is carried over only if the original had it. The other
	/// feature flags below are switched on whatever the original allowed.
	/// </summary>
	public IAppointment CopyAppointment(IAppointment appointment)
	{
		NewAppointment data = CopyAppointmentFields(appointment);

		data.Calendar = appointment.Calendar;
		data.AccountID = appointment.AccountID;

		data.IsRecurrence = appointment.IsRecurrence;
		data.CategoryID = appointment.AppointmentCategoryID ?? appointment.Calendar.CategoryID;

		if (appointment.Enabled.IsSet(AppointmentSupportedType.Visibility))
		{
			data.Enabled = data.Enabled.Set(AppointmentSupportedType.Visibility);
		}

		data.Enabled = data.Enabled.Set(AppointmentSupportedType.Invitees);
		data.Enabled = data.Enabled.Set(AppointmentSupportedType.Edit);
		data.Enabled = data.Enabled.Set(AppointmentSupportedType.Delete);
		data.Enabled = data.Enabled.Set(AppointmentSupportedType.Description);
		data.Enabled = data.Enabled.Set(AppointmentSupportedType.Invitees);
		data.Enabled = data.Enabled.Set(AppointmentSupportedType.Invitees);
		data.Enabled = data.Enabled.Set(AppointmentSupportedType.Invitees);
		data.Enabled = data.Enabled.Set(AppointmentSupportedType.Location);
		data.Enabled = data.Enabled.Set(AppointmentSupportedType.MeetingUrl);
		data.Enabled = data.Enabled.Set(AppointmentSupportedType.StartEndDateTime);

		return data;
	}

	/// <summary>
	/// Keeps the original's length wherever the kind of appointment does not change. An all-day
	/// original kept all day keeps its span: a 2-day event stays 2 days. A timed original made all
	/// day gets one day. An all-day original made timed gets one hour. A timed original kept timed
	/// keeps its duration: 09:00 to 09:45 moved to 14:00 ends at 14:45. Unlike the public overload,
	/// CategoryID is taken directly from original.CategoryID, with no calendar fallback.
	/// </summary>
	internal IAppointment CopyAppointment(IAppointment original, bool newIsWholeDay, TZDateTime newStartDateTime)
	{
		NewAppointment data = CopyAppointmentFields(original);
		data.Calendar = original.Calendar;
		data.AccountID = original.AccountID;

		data.IsRecurrence = original.IsRecurrence;
		data.CategoryID = original.CategoryID;

		data.IsAllDay = newIsWholeDay;
		if (newIsWholeDay)
		{
			data.StartDateTime = newStartDateTime.ToAllDay();
			if (original.IsAllDay)
			{
				data.EndDateTime = data.StartDateTime.Add(original.EndDateTime - original.StartDateTime);
			}
			else
			{
				data.EndDateTime = data.StartDateTime.AddDays(1);
			}
		}
		else
		{
			data.StartDateTime = newStartDateTime;
			if (original.IsAllDay)
			{
				data.EndDateTime = data.StartDateTime.AddHours(1);
			}
			else
			{
				data.EndDateTime = data.StartDateTime.Add(original.EndDateTime - original.StartDateTime);
			}
		}

		return data;
	}

	/// <summary>
	/// CalendarItemType is always set to Appointment, whatever the source is. The organizer and
	/// invitees are rebuilt with display name and email only. The foreach throws
	/// NullReferenceException if the source's Invitees is null.
	/// </summary>
	private NewAppointment CopyAppointmentFields(IAppointmentFields appointment)
	{
		NewAppointment data =
			new()
			{
				StartDateTime = appointment.StartDateTime,
				EndDateTime = appointment.EndDateTime,
				IsAllDay = appointment.IsAllDay,
				Subject = appointment.Subject,
				Location = appointment.Location,
				Description = appointment.Description,
				ReminderMinutesBeforeStart = appointment.ReminderMinutesBeforeStart,
				AppointmentCategoryID = appointment.AppointmentCategoryID,
				CalendarItemType = CalendarItemType.Appointment,
				IsMeeting = appointment.IsMeeting,
				MeetingUrl = appointment.MeetingUrl,
				RecurrenceType = appointment.RecurrenceType,
				RecurrenceInfo = appointment.RecurrenceInfo,
				IsUserOrganizer = appointment.IsUserOrganizer,
				Invitees = new List<MeetingPerson>()
			};

		if (appointment.Organizer != null)
		{
			data.Organizer = new MeetingPerson
			{
				DisplayName = appointment.Organizer.DisplayName,
				EmailAddress = appointment.Organizer.EmailAddress
			};
		}

		foreach (MeetingPerson invitee in appointment.Invitees)
		{
			data.Invitees.Add(new MeetingPerson
			{
				DisplayName = invitee.DisplayName,
				EmailAddress = invitee.EmailAddress
			});
		}

		return data;
	}
}
