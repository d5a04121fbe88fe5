/*
 * Marks what sync still has to do with an item: nothing, add, update or delete.
 */
namespace PrideTia.Apps.Model.Domain.Sync;

public enum SyncOperation
{
  None,
  ToBeAdded,
  ToBeUpdated,
  ToBeDeleted
}
