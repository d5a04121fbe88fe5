/*
 * Reads an entity's stored events after lastId asynchronously, with no caller-set page size.
 */
using PrideTia.Apps.EventStore.OutputQueueSync;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PrideTia.Apps.EventStore.Reader;

public interface ITaskAppEventStoreReader
{
    Task<List<EventRecord>> GetEvents(string entityName, int? lastId);
}
