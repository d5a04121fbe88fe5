/*
 * Copies events from an output queue into the local event store, one entity at a time. Each Sync
 * opens the store file. On the first call only, it makes sure the tables exist and checks the
 * installation. It then pages each entity's queue from the highest Id already stored. If the
 * installation id differs from the stored one, every entity table is emptied before the new id is
 * saved, so events from another installation never mix with new ones.
 */
using PrideTia.Apps.EventStore.Database;
using PrideTia.Apps.EventStore.QueueSync;
using System.Collections.Generic;
using System.Linq;

namespace PrideTia.Apps.EventStore.OutputQueueSync;

public abstract class OutputQueueSyncBase
{
    private const int maxLinkRecords = 150;

    private readonly string _appName;
    private readonly List<string> _entityNames;
    private readonly IOutputQueueProvider _outputQueueProvider;
    private readonly IEventStoreLocator _eventStoreLocator;
    private readonly string _eventStoreDatabaseName;
    /// <summary>
    /// Set after the first check; later Sync calls skip table creation and the installation
    /// comparison, even when given another installationId.
    /// </summary>
    private bool _tablesChecked;


    public OutputQueueSyncBase(string appName, string eventStoreDatabaseName,List<string> entityNames, IOutputQueueProvider outputQueueProvider, IEventStoreLocator eventStoreLocator)
    {
        _appName = appName;
        _eventStoreDatabaseName = eventStoreDatabaseName;
        _entityNames = entityNames;
        _outputQueueProvider = outputQueueProvider;
        _eventStoreLocator = eventStoreLocator;
    }

    public void Sync(string installationId)
    {
        using var eventStoreDatabase = new EventStoreDatabase(_eventStoreLocator.GetDatabaseFilePath(_eventStoreDatabaseName));

        CheckTablesAndInstallation(eventStoreDatabase,installationId);

        foreach (var entity in _entityNames)
        {
            SyncEntity(eventStoreDatabase, entity);
        }
    }

    private void CheckTablesAndInstallation(EventStoreDatabase eventStoreDatabase, string installationId)
    {
        if (!_tablesChecked)
        {
            eventStoreDatabase.CreateTables(_entityNames);

            var oldInstallation = eventStoreDatabase.GetInstallation(_appName);
            if (oldInstallation == null)
            {
                eventStoreDatabase.UpsertInstallation(_appName, installationId);
            }
            else if(oldInstallation != installationId)
            {
                foreach (var entity in _entityNames)
                {
                    eventStoreDatabase.Truncate(entity);
                }
                eventStoreDatabase.UpsertInstallation(_appName, installationId);
            }

            _tablesChecked = true;
        }
    }

    void SyncEntity(EventStoreDatabase eventStoreDatabase, string entityName)
    {
        // Resuming from the stored maximum means a repeated Sync fetches only the records not yet
        // stored.
        var lastId = eventStoreDatabase.GetLastId(entityName);

        int maxRecords;
        do
        {
            var recordsToSync = _outputQueueProvider.GetEventQueueRecords(entityName,maxLinkRecords,lastId);

            if (recordsToSync.Count>0)
            {
                eventStoreDatabase.AddEvents(entityName, recordsToSync);

                // The last record's Id becomes the next cursor, which relies on the provider
                // returning records in ascending Id order.
                lastId = recordsToSync
                    .Select(r => r.Id)
                    .Last();
            }

            // A full batch means more records may remain: 320 waiting records give batches of 150,
            // 150 and 20; exactly 300 end with a final empty call.
            maxRecords = recordsToSync.Count;
        } while (maxRecords >= maxLinkRecords);
    }
}
