using XCalendarApp.Common.Settings;
using XCalendarApp.Model.Data;

namespace XCalendarApp.QueryHandlers;

/// <summary>
/// Picks which RSVP states a query includes, based on whether unanswered invites are shown.
/// </summary>
internal class QuerySettings(ApplicationSettings applicationSettings)
{
    private readonly ApplicationSettings _applicationSettings = applicationSettings;

    private List<RsvpType> QueryRsvpStatusNoUnanswered { get; } = [RsvpType.None, RsvpType.Accept, RsvpType.Decline, RsvpType.Tentative];
    private List<RsvpType> QueryRsvpStatusWithUnanswered { get; } = [RsvpType.None, RsvpType.Accept, RsvpType.Decline, RsvpType.Tentative, RsvpType.NotReplied];

    public List<RsvpType> QueryRsvpStatus
    {
        get
        {
            // NotReplied is included only when ShowUnansweredInvites is true. Both lists are
            // built once and handed out as they are, so callers must not change them.
            if (_applicationSettings.ShowUnansweredInvites == false)
            { return QueryRsvpStatusNoUnanswered; }
            {
                return QueryRsvpStatusWithUnanswered;
            }
        }
    }
}
