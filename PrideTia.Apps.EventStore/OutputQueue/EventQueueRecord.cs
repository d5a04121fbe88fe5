/*
 * Abstract base for queue rows; SQLite assigns Id on insert, while the three text columns must be
 * set.
 */
using SQLite;

namespace PrideTia.Apps.EventStore.OutputQueue;

public abstract class EventQueueRecord
{
    [PrimaryKey, AutoIncrement]
    public int Id { get; set; }


    [NotNull]
    public string EventType { get; set; }

    [NotNull]
    public string EntityId { get; set; }

    [NotNull]
    public string EventData { get; set; }
}
