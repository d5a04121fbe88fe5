/*
 * Converts between EWS CalendarItemType objects and the app's cached appointment fields.
 * MapToAppointmentFieldValues reads the Exchange item into CachedAppointmentFields: UTC strings
 * become TZDateTime values through GetTZDateTime, HTML bodies become plain text, Exchange response
 * types become RsvpType values, and series masters get a RecurrenceInfo. The reverse path runs
 * CreateNewProviderItem through CopyFieldsToProviderItem, which writes the pending
 * mAddedOrUpdatedFieldValues back as UTC strings using WriteTZDateTime. ProviderItem is the shared
 * state: occurrence exceptions are built from its modified and deleted occurrence arrays, and
 * UpdateModifiedOccurrences and UpdateDeletedOccurrences replace those arrays in place.
 */
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Extensions;
using BraneLin.Apps.Common.Logging;
using BraneLin.Apps.Common.Web;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using XCalendarApp.Common.TimeZones;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.ExchangeProvider.EWS;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Recurrences;
using XCalendarApp.ProviderBase;
using CalendarItemType = XCalendarApp.ExchangeProvider.EWS.CalendarItemType;
using RecurrenceType = XCalendarApp.Model.Data.RecurrenceType;

namespace XCalendarApp.ExchangeProvider
{
	/// <summary>
	/// Cached appointment whose provider item is the EWS calendar item; ProviderItem must be set
	/// before the occurrence methods or the update methods are used.
	/// </summary>
	public class CachedExchangeAppointment :
		CachedAppointment<CalendarItemType>
	{
		/// <summary>
		/// Used both to parse and to write Exchange times, so both directions agree on the text.
		/// The colons are quoted so they are taken as literal colons rather than the culture's time
		/// separator, and the trailing Z is literal text.
		/// </summary>
		internal const string DefaultDateTimeFormat = "yyyy-MM-ddTHH':'mm':'ssZ";


		public override AppointmentSupportedType Enabled
		{
			get
			{
				// A meeting the user was only invited to can be responded to and nothing else.
				if (IsMeeting && !IsUserOrganizer)
					return AppointmentSupportedType.Respond;

				// For organizers and plain appointments, start from the calendar's Supported flags
				// with RespondByUrl and Respond unset, because there is nothing to respond to.
				AppointmentSupportedType ret = Calendar.Supported.Unset(AppointmentSupportedType.RespondByUrl);
				ret = ret.Unset(AppointmentSupportedType.Respond);

				// Recurring appointments additionally lose Edit here; OccurrenceEnabled below
				// keeps Edit for single occurrences.
				if (IsRecurrence)
				{
					ret = ret.Unset(AppointmentSupportedType.Edit);
				}
				return ret;
			}
		}


		/// <summary>
		/// Same rules as Enabled, but Edit is not removed for recurrences, and a missing calendar
		/// yields None. The value is handed to every ModifiedAppointmentOccurence built in
		/// GetModifiedOccurences.
		/// </summary>
		protected override AppointmentSupportedType OccurrenceEnabled
		{
			get
			{
				if (Calendar == null)
					return AppointmentSupportedType.None;

				if (IsMeeting && !IsUserOrganizer)
					return AppointmentSupportedType.Respond;

				AppointmentSupportedType ret = ((Calendar.Supported).Unset(AppointmentSupportedType.RespondByUrl)).Unset(AppointmentSupportedType.Respond);

				return ret;
			}
		}


		public override string ReadOnlyReason
		{
			get { return null; }
		}


		/// <summary>
		/// Parses an Exchange UTC string and attaches the DallaLinId of the given Olson time zone,
		/// or of the app default when the id is null. Text that does not match
		/// DefaultDateTimeFormat throws. For all-day items the date part is taken and marked with
		/// ToAllDay.
		/// </summary>
		private TZDateTime GetTZDateTime(string dtString, bool isAllDay, string timezoneId)
		{
			if (!DateTime.TryParseExact(dtString,
				DefaultDateTimeFormat,
				CultureInfo.InvariantCulture,
				DateTimeStyles.AdjustToUniversal,
				out DateTime utc))
				throw new Exception("Unknown exchange date: " + dtString);

			short timeZoneId = TimeZoneHelper.Instance.GetTimeZone(timezoneId ?? AppTimeZone.Instance.DefaultTimeZone.DefaultOlsonId).DallaLinId;
			if (isAllDay)
			{
				var tzd = new TZDateTime(utc.Ticks, timeZoneId);
				return tzd.Date.ToAllDay();
			}
			return new TZDateTime(utc.Ticks, timeZoneId);
		}


		internal static string WriteTZDateTime(TZDateTime tzDt)
		{
			// A value whose TimeZoneId is 0 is first rebuilt from its unspecified date-time in the
			// app's default time zone, so the conversion to UTC has a zone to work from.
			if (tzDt.TimeZoneId == 0)
			{
				short currentTimeZoneId = AppTimeZone.Instance.DefaultTimeZone.DallaLinId;
				tzDt = new TZDateTime(tzDt.UnspecifiedDateTime, currentTimeZoneId);
			}
			return tzDt.ToUtcDateTime().ToString(DefaultDateTimeFormat, CultureInfo.InvariantCulture);
		}


		protected override CachedAppointmentFields MapToAppointmentFieldValues(CalendarItemType value)
		{
			CalendarItemType item = value;
			CachedAppointmentFields fields = new CachedAppointmentFields();

			fields.Subject = item.Subject;
			fields.Location = item.Location;
			// Start and End both use the meeting's time zone name, and fall back to the default
			// zone when MeetingTimeZone is absent.
			fields.StartDateTime = GetTZDateTime(item.Start, item.IsAllDayEvent, item?.MeetingTimeZone?.TimeZoneName);
			fields.EndDateTime = GetTZDateTime(item.End, item.IsAllDayEvent, item?.MeetingTimeZone?.TimeZoneName);
			fields.IsAllDay = item.IsAllDayEvent;

			// APPADMIN-610. This is a protection against not properly calculated TZ. This can cause a problem with full day events.
			// Temporary protection: we assume, it is not a full day event.
			if (fields.StartDateTime != fields.StartDateTime.Date)
				fields.IsAllDay = false;

			// From https://technet.microsoft.com/en-us/library/ff330029%28v=exchg.140%29.aspx
			// item.Body.BodyType1 - Text, Best, HTML
			//   "HTML The body is of HTML type. The Value property will contain HTML markup."
			//   "Best The body will be in whatever format is most appropriate for the client. 
			//      You specify this value only if you need more control over which protocol is used for getting or updating the body."
			//   "Text The Body is of text type.The Value property will only contain text."

			if (item.Body != null)
			{
				if (item.Body.BodyType1 == BodyTypeType.HTML)  // Both Value will be the same but in different formats (html or text) since Best means "more convenient protocol"
				{
					// Little hack, this is not a thorough testable product so this way we only need one conversion.
					string text = new HtmlToText().Convert(item.Body.Value);
					fields.Description = text;
				}
				else
				{
					// Text and Best bodies are copied unchanged.
					fields.Description = item.Body.Value;
				}
			}

			if (value.ReminderIsSet)
			{
				// EWS carries the reminder minutes as a string. If parsing fails, only a warning
				// is logged and ReminderMinutesBeforeStart keeps its default value.
				if (int.TryParse(item.ReminderMinutesBeforeStart, NumberStyles.Integer, CultureInfo.InvariantCulture, out int m))
					fields.ReminderMinutesBeforeStart = m;
				else
					Logger.LogWarning("Unexpected error in Int32.TryParse");
			}
			else
			{
				// An unset reminder clears the field to null, which CopyFieldsToProviderItem later
				// writes back as ReminderIsSet false.
				fields.ReminderMinutesBeforeStart = null;
			}

			// RsvpStatus stays None unless the item is a meeting and a response type was
			// specified.
			fields.RsvpStatus = RsvpType.None;

			if (item.MyResponseTypeSpecified && item.IsMeetingSpecified && item.IsMeeting)
			{
				switch (item.MyResponseType)
				{
					case ResponseTypeType.Accept:
						{
							fields.RsvpStatus = RsvpType.Accept;
						}
						break;
					case ResponseTypeType.Tentative:
						fields.RsvpStatus = RsvpType.Tentative;
						break;
					case ResponseTypeType.Decline:
						fields.RsvpStatus = RsvpType.Decline;
						break;
					case ResponseTypeType.NoResponseReceived:
						fields.RsvpStatus = RsvpType.NotReplied;
						break;
					// For the user's own status, Organizer and Unknown both count as accepted.
					// GetRsvpType maps Unknown to None for attendees instead.
					case ResponseTypeType.Organizer:
						fields.RsvpStatus = RsvpType.Accept;
						break;
					case ResponseTypeType.Unknown:
						{
							fields.RsvpStatus = RsvpType.Accept;
						}
						break;
				}
			}

			fields.IsUserOrganizer = false;

			// Unknown is treated as organizer as well. Together with IsMeeting, this decides
			// whether Enabled limits the user to Respond.
			if (item.MyResponseTypeSpecified)
				if (item.MyResponseType == ResponseTypeType.Organizer || item.MyResponseType == ResponseTypeType.Unknown)
					fields.IsUserOrganizer = true;

			fields.IsMeeting = false;
			// The meeting workspace URL is preferred, and NetShowUrl is used only when it is null.
			fields.MeetingUrl = item?.MeetingWorkspaceUrl ?? item?.NetShowUrl;

			// Invitees is always a list, which stays empty for non-meetings.
			fields.Invitees = new List<MeetingPerson>();

			if (item.IsMeetingSpecified && item.IsMeeting)
			{
				fields.IsMeeting = true;

				if (item.Organizer != null && item.Organizer.Item != null)
				{
					EmailAddressType organizer = item.Organizer.Item;
					// The organizer is recorded with an Accept response.
					fields.Organizer = new MeetingPerson()
					{
						DisplayName = organizer.Name,
						EmailAddress = organizer.EmailAddress,
						Response = RsvpType.Accept
					};
				}

				// Required and optional attendees are appended to one list, so the distinction
				// between them is not kept. Writing the list back puts everyone under
				// RequiredAttendees.
				if (item.RequiredAttendees != null)
				{
					List<MeetingPerson> invitees = GetMeetingPersons(item.RequiredAttendees.ToList());
					fields.Invitees.AddRange(invitees);
				}
				if (item.OptionalAttendees != null)
				{
					List<MeetingPerson> invitees = GetMeetingPersons(item.OptionalAttendees.ToList());
					fields.Invitees.AddRange(invitees);
				}
			}

			// Exceptions and plain occurrences both become Occurence, a master becomes Series, and
			// a single item becomes None. Any other value throws.
			switch (item.CalendarItemType1)
			{
				case CalendarItemTypeType.Exception:
					{
						fields.RecurrenceType = RecurrenceType.Occurence;
					}
					break;
				case CalendarItemTypeType.Occurrence:
					{
						fields.RecurrenceType = RecurrenceType.Occurence;
					}
					break;
				case CalendarItemTypeType.RecurringMaster:
					{
						fields.RecurrenceType = RecurrenceType.Series;
					}
					break;
				case CalendarItemTypeType.Single:
					{
						fields.RecurrenceType = RecurrenceType.None;
					}
					break;
				default:
					throw ExceptionCreator.CreateNotImplementedException();
			}

			// Only series get a RecurrenceInfo, anchored on the start time that was already
			// converted above.
			if (fields.RecurrenceType == RecurrenceType.Series)
			{
				var recurrenceInfo = GetRecurrenceInfo(value, fields.StartDateTime);
				fields.RecurrenceInfo = recurrenceInfo;
			}

			return fields;
		}


		/// <summary>
		/// Converts EWS attendees in their given order, using GetRsvpType for each response.
		/// </summary>
		private List<MeetingPerson> GetMeetingPersons(List<AttendeeType> attendees)
		{
			List<MeetingPerson> ret = new List<MeetingPerson>();

			foreach (AttendeeType attendee in attendees)
			{
				// Don't see where the rest of the info could be, so skipping it
				if (attendee.Mailbox != null)
					ret.Add(new MeetingPerson()
					{
						DisplayName = attendee.Mailbox.Name,
						EmailAddress = attendee.Mailbox.EmailAddress,
						Response = GetRsvpType(attendee.ResponseType)
					});
			}

			return ret;
		}


		/// <summary>
		/// Unknown maps to None and Organizer maps to Accept; any value not listed also stays None.
		/// </summary>
		private RsvpType GetRsvpType(ResponseTypeType responseType)
		{
			RsvpType rsvpType = RsvpType.None;

			switch (responseType)
			{
				case ResponseTypeType.Accept:
					rsvpType = RsvpType.Accept; break;
				case ResponseTypeType.Tentative:
					rsvpType = RsvpType.Tentative; break;
				case ResponseTypeType.Decline:
					rsvpType = RsvpType.Decline; break;
				case ResponseTypeType.Unknown:
					rsvpType = RsvpType.None; break;
				case ResponseTypeType.NoResponseReceived:
					rsvpType = RsvpType.NotReplied; break;
				case ResponseTypeType.Organizer:
					rsvpType = RsvpType.Accept; break;
			}

			return rsvpType;
		}


		private RecurrenceInfo GetRecurrenceInfo(
			CalendarItemType calendarItem,
			TZDateTime startDateTime)
		{
			RecurrenceInfo ret = null;

			// Builds the pattern from the EWS Recurrence block, anchored on the series start.
			ret = new RecurrenceInfo(ExchangeRecurrenceHelper.GetRecurrencePattern(startDateTime, calendarItem.Recurrence));

			return ret;
		}


		/// <summary>
		/// Takes the end date computed from the pattern and pushes it later when a modified
		/// occurrence ends beyond it. For example, if the pattern ends on day 10 and a moved
		/// occurrence ends on day 12, the result is day 12. When no modified occurrence ends later,
		/// Max over the empty sequence gives null and the computed end is kept. If the computed end
		/// is null, every lifted comparison is false, so the result stays null.
		/// </summary>
		private TZDateTime? GetRecurrenceEndDate(RecurrenceInfo recurrenceInfo, TZDateTime startDateTime, TimeSpan appointmentDuration)
		{
			// This seems to do the job reliably so far in all cases.
			// Do Not use any EWS pattern specific data since skipped days in the pattern (for example "RecurrenceRange.NumberOfOccurrences")
			// are not excluded! This is why you have a different ammount of occurrences reported by diferent EWS fields.
			// https://stackoverflow.com/questions/1441378/exchange-web-service-api-recurring-events-with-a-maximum-date
			TZDateTime? recurrenceEndDate = recurrenceInfo.Pattern.GetRecurrenceEndDate(startDateTime, appointmentDuration);

			if (ProviderItem != null)
			{
				if (ProviderItem.ModifiedOccurrences != null)
				{
					// Find out if any modified occurrence dates are greater than the calculated range end date.
					// The calculated end date, especially with the EWS Pattern OccurenceCount may be wrong. So we search for the max.
					TZDateTime? modifiedOccurencesMaxDate = ProviderItem.ModifiedOccurrences
						.Select(mo => GetTZDateTime(mo.End, mo.CalendarItem.IsAllDayEvent, ProviderItem?.MeetingTimeZone?.TimeZoneName))
						.Where(dt => dt > recurrenceEndDate)
						.Select(dt => (TZDateTime?)dt)
						.Max();

					if (modifiedOccurencesMaxDate.HasValue)
						recurrenceEndDate = modifiedOccurencesMaxDate;
				}
			}

			return recurrenceEndDate;
		}


		protected override List<IAppointmentOccurence> GetModifiedOccurences()
		{
			List<IAppointmentOccurence> modifiedOccurences = new List<IAppointmentOccurence>();

			if (ProviderItem != null && ProviderItem.ModifiedOccurrences != null)
			{
				// Each modified occurrence becomes its own CachedExchangeAppointment in the same
				// account and calendar, paired with the occurrence's start and end.
				foreach (OccurrenceInfoType modifiedOccurrence in ProviderItem.ModifiedOccurrences)
				{
					CachedExchangeAppointment app = new CachedExchangeAppointment();
					app.NewFromProvider(modifiedOccurrence.CalendarItem, this.AccountID, this.Calendar);

					TZDateTime start = GetTZDateTime(modifiedOccurrence.Start, modifiedOccurrence.CalendarItem.IsAllDayEvent, ProviderItem?.MeetingTimeZone?.TimeZoneName);
					TZDateTime end = GetTZDateTime(modifiedOccurrence.End, modifiedOccurrence.CalendarItem.IsAllDayEvent, ProviderItem?.MeetingTimeZone?.TimeZoneName);
					// The original start uses the master's all-day flag because it describes the
					// slot in the series, while start and end use the occurrence's own flag. All
					// three use the master's time zone.
					TZDateTime originalStart = GetTZDateTime(modifiedOccurrence.OriginalStart, ProviderItem.IsAllDayEvent, ProviderItem?.MeetingTimeZone?.TimeZoneName);
					var occurrence = new ModifiedAppointmentOccurence(app, start, end, originalStart, this.OccurrenceEnabled, this.UniqueModelID);
					modifiedOccurences.Add(occurrence);
				}
			}

			return modifiedOccurences;
		}


		protected override List<TZDateTime> GetDeletedOccurences()
		{
			List<TZDateTime> deletedOccurences = new List<TZDateTime>();
			if (ProviderItem != null && ProviderItem.DeletedOccurrences != null)
			{
				// Deleted occurrences are kept only as their start times, read with the master's
				// all-day flag and time zone.
				foreach (DeletedOccurrenceInfoType deletedOccurrence in ProviderItem.DeletedOccurrences)
				{
					deletedOccurences.Add(
						GetTZDateTime(deletedOccurrence.Start, ProviderItem.IsAllDayEvent, ProviderItem?.MeetingTimeZone?.TimeZoneName));
				}
			}

			return deletedOccurences;
		}


		public override string GetRecurrenceDebugData()
		{
			string recurrenceDebugData;

			try
			{
				// The snapshot wraps this instance, and anonymizing is applied to the result of
				// Copy rather than to this instance directly. Any exception is returned inside the
				// result string instead of being thrown.
				DebugAppointment<CachedExchangeAppointment> debugAppointment = new DebugAppointment<CachedExchangeAppointment>() { Data = this };

				debugAppointment = debugAppointment.Copy();
				AnonimizeRecurrenceDebugData(debugAppointment);
				recurrenceDebugData = debugAppointment.Serialize();
			}
			catch (Exception ex)
			{
				recurrenceDebugData = "Error in GetRecurrenceDebugData: " + ex.ToString();
			}

			return recurrenceDebugData;
		}


		private void AnonimizeRecurrenceDebugData(DebugAppointment<CachedExchangeAppointment> debugAppointment)
		{
			// Replaces the subject, location and body text, and drops attachments and the To and
			// Cc display lists. Dates, recurrence and occurrence lists are left as they are, so
			// the recurrence can still be examined.
			CalendarItemType item = debugAppointment.Data.ProviderItem;

			item.Subject = "Subject Recurrence Error";
			item.Location = "Location Recurrence Error";
			if (item.Body != null)
				item.Body.Value = "Body Recurrence Error";
			item.Attachments = null;
			item.DisplayTo = null;
			item.DisplayCc = null;

			if (item.ModifiedOccurrences != null)
			{
				foreach (var modifiedOccurrence in item.ModifiedOccurrences)
				{
					modifiedOccurrence.CalendarItem.Subject = "Modfied subject";
					if (modifiedOccurrence.CalendarItem.Body != null)
						modifiedOccurrence.CalendarItem.Body.Value = "Modified body";
					modifiedOccurrence.CalendarItem.Location = "Modfied location";
				}
			}
		}


		/// <summary>
		/// Writes the pending fields into an EWS item. The Specified flags are set so that
		/// IsAllDayEvent and ReminderIsSet are serialized. When there is no reminder, only
		/// ReminderIsSet is set to false. A missing body is created as Text, while an existing body
		/// keeps its type. Recurrence and attendees are written only when present.
		/// </summary>
		protected void CopyFieldsToProviderItem(CalendarItemType providerItem, CachedAppointmentFields fields)
		{
			providerItem.Start = WriteTZDateTime(fields.StartDateTime);
			providerItem.End = WriteTZDateTime(fields.EndDateTime);
			providerItem.IsAllDayEvent = fields.IsAllDay;
			providerItem.IsAllDayEventSpecified = true;
			providerItem.Subject = fields.Subject;
			providerItem.Location = fields.Location;
			providerItem.ReminderIsSetSpecified = true;
			if (fields.ReminderMinutesBeforeStart.HasValue)
			{
				providerItem.ReminderIsSet = true;
				providerItem.ReminderMinutesBeforeStart = fields.ReminderMinutesBeforeStart.Value.ToString(CultureInfo.InvariantCulture);
			}
			else
			{
				providerItem.ReminderIsSet = false;
			}

			if (providerItem.Body == null)
			{
				providerItem.Body = new BodyType() { BodyType1 = BodyTypeType.Text };
			}

			providerItem.Body.Value = fields.Description;

			if (fields.RecurrenceInfo != null)
			{
				providerItem.Recurrence = ExchangeRecurrenceHelper.GetExchangePattern(fields.StartDateTime, fields.RecurrenceInfo.Pattern);
			}

			if (fields.Invitees != null && fields.Invitees.Count > 0)
			{
				providerItem.RequiredAttendees = CreateAttendees(fields.Invitees);
			}
		}


		/// <summary>
		/// Each invitee becomes a Mailbox-type attendee carrying its address and name; the response
		/// is not written. An empty list gives an empty array.
		/// </summary>
		public static AttendeeType[] CreateAttendees(List<MeetingPerson> invitees)
		{
			List<AttendeeType> attendees = new List<AttendeeType>();

			foreach (MeetingPerson invitee in invitees)
			{
				AttendeeType attendee = new AttendeeType()
				{
					Mailbox = new EmailAddressType()
					{
						EmailAddress = invitee.EmailAddress,
						Name = invitee.DisplayName,
						MailboxTypeSpecified = true,
						MailboxType = MailboxTypeType.Mailbox,
					}
				};
				attendees.Add(attendee);
			}

			return attendees.ToArray();
		}


		public override CalendarItemType CreateNewProviderItem()
		{
			CalendarItemType providerItem = new CalendarItemType();
			// mAddedOrUpdatedFieldValues holds the fields waiting to be sent for a new item.
			CopyFieldsToProviderItem(providerItem, mAddedOrUpdatedFieldValues);

			return providerItem;
		}


		public override void UpdatedProviderItemWithChanges()
		{
			throw ExceptionCreator.CreateNotImplementedException();
		}


		// From: https://msdn.microsoft.com/en-us/library/office/aa579429(v=exchg.140).aspx
		// "The date and time specified must exactly equal the original start time of the occurrence." 
		// If the recurrence pattern is changed for this occurrence, the number of the original recurrence must be used.
		// This does not seem to belongto be used so far since our calendar items are ready-to-use in this Exchange provider.
		public OccurrenceItemIdType GetOccurrenceItemId(TZDateTime originalStartDateTime)
		{
			// Expands up to one second past the requested start so that occurrence is the last one
			// included. InstanceIndex is then the count, counting from 1: the third occurrence
			// gives three expanded items and index 3. If the last item does not start exactly at
			// the requested time, the method returns null.
			List<IAppointmentOccurence> expanded = ExpandAllOccurrences(UtcDateTime.MinValue, originalStartDateTime.ToUtcDateTime().AddSeconds(1));
			IAppointmentOccurence lastExpandedOccurence = expanded.LastOrDefault();
			if (lastExpandedOccurence != null && lastExpandedOccurence.OriginalStartDateTime == originalStartDateTime)
			{
				int instanceIndex = expanded.Count;
				var ret = new OccurrenceItemIdType()
				{
					RecurringMasterId = ProviderItem.ItemId.Id,
					ChangeKey = ProviderItem.ItemId.ChangeKey,
					InstanceIndex = instanceIndex,
				};
				return ret;
			}
			return null;
		}


		/// <summary>
		///  Either add the ModifiedOccurrence or overwrite it based on its item id.
		///  Also updates the RecurrenceEndDate accordingly.
		/// </summary>
		/// <param name="newModifiedOccurrenceInfo"></param>
		public void UpdateModifiedOccurrences(OccurrenceInfoType newModifiedOccurrenceInfo)
		{
			// A null array is replaced with an empty one so the list steps below work.
			if (ProviderItem.ModifiedOccurrences == null)
				ProviderItem.ModifiedOccurrences = new OccurrenceInfoType[0];

			List<OccurrenceInfoType> newModifiedOccurrences = ProviderItem.ModifiedOccurrences.ToList();

			// Matching is by ItemId.Id: an existing entry is overwritten and a new one is
			// appended.
			int index = newModifiedOccurrences.FindIndex(o => o.ItemId.Id == newModifiedOccurrenceInfo.ItemId.Id);
			if (index >= 0)
			{
				newModifiedOccurrences[index] = newModifiedOccurrenceInfo;
			}
			else
			{
				newModifiedOccurrences.Add(newModifiedOccurrenceInfo);
			}

			ProviderItem.ModifiedOccurrences = newModifiedOccurrences.ToArray();

			// Recalculates the series end, since a moved occurrence can end after the pattern's
			// last date.
			SetRecurrenceEndDate();
		}


		/// <summary>
		/// Either add the DeletedOccurrence or overwrite it based on Start time.
		/// </summary>
		/// <param name="newDeletedOccurrenceInfo"></param>
		public void UpdateDeletedOccurrences(DeletedOccurrenceInfoType newDeletedOccurrenceInfo)
		{
			if (ProviderItem.DeletedOccurrences == null)
				ProviderItem.DeletedOccurrences = new DeletedOccurrenceInfoType[0];

			List<DeletedOccurrenceInfoType> newDeletedOccurrences = ProviderItem.DeletedOccurrences.ToList();

			// Entries are matched by comparing the Start strings exactly.
			int index = newDeletedOccurrences.FindIndex(o => o.Start == newDeletedOccurrenceInfo.Start);
			if (index >= 0)
			{
				newDeletedOccurrences[index] = newDeletedOccurrenceInfo;
			}
			else
			{
				newDeletedOccurrences.Add(newDeletedOccurrenceInfo);
			}
			ProviderItem.DeletedOccurrences = newDeletedOccurrences.ToArray();
		}
	}
}
