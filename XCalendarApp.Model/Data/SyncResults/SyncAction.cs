/*
 * Names the step a sync error happened in; SyncResult stores its name string with each error.
 */
namespace XCalendarApp.Model.Data.SyncResults
{
    public enum SyncAction
    {
        ReceiveCalendarList,
        SyncAccount,
        CheckAccountStatus,
        SyncCalendars,
        SendCalendar,
        SyncCalendarList,
        ReceiveCalendar,
        ReceiveContacts,
        Subscribe,
        SyncAll,
    }
}
