/*
 * Finds appointments in displayed calendars that end after a given instant, filtered by RSVP
 * status and by the view's excluded categories. It builds the SQL text step by step and runs it as
 * InviteView rows. It then maps each row to an InviteDataView.
 */
using System.Collections.ObjectModel;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Settings;
using XCalendarApp.Queries.Views;
using XCalendarApp.QueryHandlers.Views;
using XCalendarApp.SQLite;

namespace XCalendarApp.QueryHandlers.Handlers.Invites;

public class InvitesHelper(CalendarDatabase database)
{
    private readonly CalendarDatabase _database = database;

    /// <summary>
    /// When rsvpStatus is Accept, the filter is inverted to return every invite that is not
    /// accepted. Any other value returns only invites with exactly that status. A null dtFrom binds
    /// 0 ticks, so any end time above 0 passes.
    /// </summary>
    public List<InviteDataView> GetInvites(RsvpType rsvpStatus, ViewSettings viewSettings, UtcDateTime? dtFrom)
    {
        ObservableCollection<int> excludedCategories = viewSettings.ExcludedCategories;
        var sql =
            "SELECT a.AppointmentItemID, a.Subject, c.CategoryID, a.IsRecurrence, a.Location, a.OrganizerName, a.RespondUrl, a.RsvpStatus, a.StartDateTimeTZ, a.StartDateTimeUtcTicks, a.EndDateTimeTZ, a.EndDateTimeUtcTicks " +
            "FROM AppointmentItem a, Calendar c WHERE a.CalendarID = c.CalendarID AND c.Display " +
            "AND EndDateTimeUtcTicks > ? ";
        if (rsvpStatus != RsvpType.Accept)
        {
            sql += " AND RsvpStatus = ?";
        }
        else
        {
            sql += " AND RsvpStatus <> ?";
        }

        // Category IDs are integers and are written straight into the SQL; for example, [3, 7]
        // adds "AND CategoryID NOT IN (3,7)". The clause is left out when no categories are
        // excluded.
        if (excludedCategories.Count > 0)
        {
            sql += " AND CategoryID NOT IN ("
                + string.Join(",", excludedCategories.Select(i => i.ToString()))
                + ")"
                + Environment.NewLine;
        }

        List<InviteView> appointments;
        using (var connection = new DbConnection(_database))
        {
            // The arguments are bound by position: the first ? is the end-time bound and the
            // second is the status. The end-time condition must therefore stay ahead of the RSVP
            // condition in the text.
            appointments = connection.Query<InviteView>(sql,
                dtFrom != null ? dtFrom.Value.Ticks : 0,
                (int)rsvpStatus);
        }

        return Appointments2Invites(appointments);
    }

    /// <summary>
    /// The Guid AppointmentItemID is turned into the string key of UniqueModelID. The start and end
    /// times are taken from the AppDateTime values that InviteView built from the tick columns.
    /// </summary>
    private List<InviteDataView> Appointments2Invites(List<InviteView> appointments)
    {
        return appointments.Select(a => new InviteDataView
        {
            UniqueModelID = new UniqueModelID(a.AppointmentItemID.ToString()),
            CategoryID = a.CategoryID,
            IsRecurrence = a.IsRecurrence,
            Location = a.Location,
            OrganizerName = a.OrganizerName,
            RsvpStatus = a.RsvpStatus,
            AppStartDateTime = a.AppStartDateTime,
            AppEndDateTime = a.AppEndDateTime,
            Subject = a.Subject,
            RespondUrl = a.RespondUrl
        }).ToList();
    }
}
