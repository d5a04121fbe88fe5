using System.Collections.Generic;
using System.Threading.Tasks;
using PrideTia.Apps.EventStore;
using PrideTia.Apps.EventStore.Database;
using PrideTia.Apps.EventStore.Reader;
using XTaskApp.Events;

namespace XCalendarApp.TaskAppProvider;

/// <summary>
/// Reads the One Task app's event store (OneTaskEvents.db, tables {Entity}Events); the platform
/// tells where the database file is. Each call opens the store, returns the next batch of events
/// after lastId in Id order, and closes it again; an empty batch means all events were read.
/// </summary>
public class TaskAppEventStoreReader : ITaskAppEventStoreReader
{
    private const int maxEventRecords = 150;

    private readonly IEventStoreLocator _eventStoreLocator;

    public TaskAppEventStoreReader(IEventStoreLocator eventStoreLocator)
    {
        _eventStoreLocator = eventStoreLocator;
    }

    public Task<List<EventRecord>> GetEvents(string entityName, int? lastId)
    {
        using var eventStoreDatabase = new EventStoreDatabase(_eventStoreLocator.GetDatabaseFilePath(TaskAppEventStoreConfiguration.DatabaseFileName));
        return Task.FromResult(eventStoreDatabase.GetEvents(entityName, maxEventRecords, lastId));
    }
}
