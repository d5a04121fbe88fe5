/*
 * Maps one row per app name to the installation id last recorded for it.
 */
using SQLite;

namespace PrideTia.Apps.EventStore.Database;

[Table(TableName)]
public class InstallationDao
{
    public const string TableName = "Installations";

    [PrimaryKey, NotNull] public string AppName { get; set; }
    [NotNull] public string InstallationId { get; set; }
}
