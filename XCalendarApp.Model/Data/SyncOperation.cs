/*
 * Change still pending for an item: none, add, update or delete.
 */
namespace XCalendarApp.Model.Data
{
    public enum SyncOperation
    {
        None,
        ToBeAdded,
        ToBeUpdated,
        ToBeDeleted
    }
}
