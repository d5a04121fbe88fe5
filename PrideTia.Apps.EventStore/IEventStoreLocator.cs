/*
 * Resolves a database name to the file path that Sync opens.
 */
namespace PrideTia.Apps.EventStore;

public interface IEventStoreLocator
{
    string GetDatabaseFilePath(string databaseName);
}
