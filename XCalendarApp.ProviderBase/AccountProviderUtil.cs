/*
 * Clears stored calendar sync state for one account type by passing its integer value to the
 * calendar store inside a disposable unit of work.
 */
using XCalendarApp.Model.Settings;
using XCalendarApp.SQLite;
using PrideTia.Apps.Model.Domain.Accounts;

namespace XCalendarApp.ProviderBase
{
    public class AccountProviderUtil
    {
        public static void ClearSyncState(AccountType accountType)
        {
            // The using block disposes the unit of work when the clear call returns or throws.
            using (var unitOfWork = new UnitOfWork(false, false, "ClearSyncState"))
            {
                unitOfWork.Calendars.ClearSyncState((int)accountType);
            }
        }
    }
}
