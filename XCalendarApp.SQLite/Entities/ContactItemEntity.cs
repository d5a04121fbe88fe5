/*
 * Holds one contact row for SQLite: provider ids, name, email and the provider's raw payload.
 */
using XCalendarApp.ProviderBase.Data;
using SQLite;

namespace XCalendarApp.SQLite.Entities;

[Table("ContactItem")]
public class ContactItemEntity : IContactItemData
{
    [PrimaryKey]
    [NotNull]
    public Guid ContactItemID { get; set; }
    public Guid AccountID { get; set; }
    /// <summary>
    /// Indexed because rows are looked up by the provider's own id.
    /// </summary>
    [Indexed]
    public string? ProviderItemID { get; set; }

    public string? Name { get; set; }
    public string? EMail { get; set; }

    public string? ProviderDATA { get; set; }
    public string? ProviderItemLastUpdated { get; set; }
}
