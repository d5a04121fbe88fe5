/*
 * Sync result for one account, with a result code kept beside the inherited counts and errors. The
 * code moves to Errors when an error is added directly or when a sub-result carries any errors.
 * Nothing here moves it back.
 */
using PrideTia.Apps.Model.Domain.Sync;

namespace XCalendarApp.Model.Data.SyncResults
{
    public class AccountSyncResult : SyncResult
    {
        /// <summary>
        /// Leaves Account null and the code at its default value Succes, the same starting code the
        /// account constructor sets.
        /// </summary>
        public AccountSyncResult()
        {
        }

        public AccountSyncResult(IAccount account)
        {
            AccountSyncResultCode = AccountSyncResultCode.Succes;
            Account = account;
        }

        public AccountSyncResultCode AccountSyncResultCode { get; set; }

        public IAccount Account { get; private set; }

        public override void AddSubResult(SyncResult syncResult)
        {
            base.AddSubResult(syncResult);

            if (syncResult.AllErrors.Count > 0)
            {
                AccountSyncResultCode = AccountSyncResultCode.Errors;
            }
        }

        public override void AddError(IAccount account, System.Exception ex, SyncAction action, string actionDetails = null)
        {
            base.AddError(account, ex, action, actionDetails);
            AccountSyncResultCode = AccountSyncResultCode.Errors;
        }
    }
}
