/*
 * Outcome codes of one account's sync, with Succes as 0.
 */
namespace XCalendarApp.Model.Data.SyncResults
{
    public enum AccountSyncResultCode
    {
        Succes,
        AuthorizationError,
        Errors,
        Cancelled,
    }
}
