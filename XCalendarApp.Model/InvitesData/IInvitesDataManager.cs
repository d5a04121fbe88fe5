/*
 * Reads invites: unanswered ones and history as lists shaped by view settings, plus a count of
 * unanswered ones.
 */
using System.Collections.Generic;
using XCalendarApp.Model.Settings;

namespace XCalendarApp.Model.InvitesData
{
    public interface IInvitesDataManager
    {
        List<IInviteData> GetUnanswered(ViewSettings viewSettings);
        int GetUnansweredCount();
        List<IInviteData> GetHistory(ViewSettings viewSettings);
    }
}
