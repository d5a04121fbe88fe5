/*
 * Read-only pairing of a contact item's ID with its account's ID.
 */
namespace XCalendarApp.ProviderBase.Data
{
    public interface IContactItemData
    {
        Guid AccountID { get; }
        Guid ContactItemID { get; }
    } 
}
