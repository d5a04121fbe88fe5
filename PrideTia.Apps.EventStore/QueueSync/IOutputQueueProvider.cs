/*
 * Supplies up to maxRecords queue records after lastId for one entity.
 */
using System.Collections.Generic;

namespace PrideTia.Apps.EventStore.QueueSync;

public interface IOutputQueueProvider
{
    List<EventRecord> GetEventQueueRecords(string entityName, int maxRecords, int? lastId);
}
