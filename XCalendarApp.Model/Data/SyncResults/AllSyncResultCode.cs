/*
 * Outcome codes for a sync of all accounts, with Succes as 0.
 */
namespace XCalendarApp.Model.Data.SyncResults
{
    public enum AllSyncResultCode
    {
        Succes,
        NoNetwork,
        NoInternet,
        AccountErrors,
        Cancelled,
    }
}
