/*
 * Creates a queue row for an event and uses the generic type argument's name as EventType:
 * Build<Row, OrderPlaced> gives "OrderPlaced" whatever the runtime type is.
 */
namespace PrideTia.Apps.EventStore.OutputQueue;

public class EventQueueRecordBuilder
{
    public static TEventQueueRecord Build<TEventQueueRecord, TEvent>(string entityId, TEvent evt)
        where TEventQueueRecord : EventQueueRecord, new()
        where TEvent: class
    {
        return new TEventQueueRecord()
        {
            EventType = typeof(TEvent).Name,
            EntityId = entityId,
            EventData = EventSerializer.Serialize(evt)
        };
    }
}
