/*
 * Holds one row of the InvitesHelper query. The setters of the two tick properties also build
 * AppStartDateTime and AppEndDateTime, which the mapping into InviteDataView copies.
 */
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;
using XCalendarApp.SQLite.Entities;

namespace XCalendarApp.QueryHandlers.Views;

public class InviteView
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
    /// <summary>
    /// The AppDateTime is built from the ticks together with a flag that is true when
    /// StartDateTimeTZ is 0. The flag is read when this setter runs, so StartDateTimeTZ must
    /// already be assigned, or the flag sees its previous value, which starts as 0.
    /// </summary>
    public long StartDateTimeUtcTicks { get => _startDateTimeUtcTicks; set { _startDateTimeUtcTicks = value; AppStartDateTime = new AppDateTime(value, StartDateTimeTZ == 0); } }
    public short EndDateTimeTZ { get; set; }
    /// <summary>
    /// EndDateTimeTZ likewise has to be set before EndDateTimeUtcTicks for the flag to reflect the
    /// row's value.
    /// </summary>
    public long EndDateTimeUtcTicks { get => _endDateTimeUtcTicks; set { _endDateTimeUtcTicks = value; AppEndDateTime = new AppDateTime(value, EndDateTimeTZ == 0); } }
    public AppDateTime AppStartDateTime { get; private set; }
    public AppDateTime AppEndDateTime { get; private set; }
}
