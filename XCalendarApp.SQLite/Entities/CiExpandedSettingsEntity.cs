/*
 * Stores the UTC range already expanded, as raw tick columns; the ignored UtcDateTime properties
 * convert to and from those ticks on each access.
 */
using PrideTia.Apps.Model.Domain.Accounts;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.ExpandedData;
using SQLite;

namespace XCalendarApp.SQLite.Entities;

[Table("CIExpandedSettings")]
public class CIExpandedSettingsEntity : IExpansionRange
{
    [PrimaryKey, NotNull]
    public int CIExpandedSettingsId { get; set; }

    [Ignore]
    public UtcDateTime UtcExpandedStartDateTime { get => new(ExpandedStartDateTime); set => ExpandedStartDateTime = value.Ticks; }

    [Ignore]
    public UtcDateTime UtcExpandedEndDateTime { get => new(ExpandedEndDateTime); set => ExpandedEndDateTime = value.Ticks; }

    public long ExpandedStartDateTime { get; set; }
    public long ExpandedEndDateTime { get; set; }
}
