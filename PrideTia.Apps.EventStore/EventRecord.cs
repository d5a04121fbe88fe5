/*
 * One stored event; Query fills these properties from columns of the same name.
 */
namespace PrideTia.Apps.EventStore;

public class EventRecord
{
    public int Id { get; set; }

    public string EventType { get; set; }

    public string EntityId { get; set; }

    public string EventData { get; set; }

}
