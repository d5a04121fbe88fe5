/*
 * Combines per-account results. Its code starts as Succes and can only move to AccountErrors.
 */
using PrideTia.Apps.Model.Domain.Sync;

namespace XCalendarApp.Model.Data.SyncResults
{
    public class AllSyncResults : SyncResult
    {
        public AllSyncResults()
        {
            AllSyncResultCode = SyncResultCode.Succes;
        }

        public SyncResultCode AllSyncResultCode { get; set; }

        public void AddAccountSyncResult(AccountSyncResult accountSyncResult)
        {
            AddSubResult(accountSyncResult);

            // The test is against 0, the value of Succes, so Cancelled and AuthorizationError also
            // count as account errors.
            if (accountSyncResult.AccountSyncResultCode != 0)
            {
                AllSyncResultCode = SyncResultCode.AccountErrors;
            }
        }
    }
}
