/*
 * Holds the suffix for queue table names, unlike the store's "Events" suffix.
 */
namespace PrideTia.Apps.EventStore.OutputQueue;

public static class EventQueue
{
    public const string TableNamePostFix = "EventsQueue";
}
