/*
 * Wraps one SQLite file holding an installation table and one event table per entity, named from
 * the entity name plus "Events". The connection opens lazily through Connection and is closed by
 * Dispose, and every other method goes through it. Multi-row writes run inside an
 * EventStoreTransaction, which commits at the end or rolls back if disposed first. Events are
 * stored under caller-supplied Ids and read back in Id order after a given Id, so a caller can
 * page through a table.
 */
using SQLite;
using System;
using System.Collections.Generic;

namespace PrideTia.Apps.EventStore.Database;

public class EventStoreDatabase(string eventStoreDatabaseFile) : IDisposable
{
    private readonly string _eventStoreDatabaseFile = eventStoreDatabaseFile;

    /// <summary>
    /// Opened on first access, so constructing the object touches no file; after Dispose, the next
    /// access opens a fresh connection.
    /// </summary>
    private SQLiteConnection _connection;
    public SQLiteConnection Connection
    {
        get 
        {
            if(_connection == null)
            {
                _connection = new SQLiteConnection(_eventStoreDatabaseFile,
                    SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex | SQLiteOpenFlags.PrivateCache);

                // Waits up to two seconds for a lock held by another connection before a call
                // fails as busy.
                _connection.BusyTimeout = TimeSpan.FromSeconds(2);
            }
            return _connection; 
        }
    }

    public void Dispose()
    {
        if (_connection != null)
        {
            _connection.Close();
            _connection = null;
        }
    }
    internal EventStoreTransaction BeginTransaction()
    {
        return new EventStoreTransaction(Connection);
    }

    public void CreateTables(List<string> entityNames)
    {
        // GetTableInfo returns no columns when a table is absent, so existing tables and their
        // rows are left untouched.
        if (Connection.GetTableInfo(InstallationDao.TableName).Count ==0)
        {
            Connection.CreateTable<InstallationDao>();
        }

        foreach (var name in entityNames)
        {
            var tableName = GetTableName(name);
            if (Connection.GetTableInfo(tableName).Count == 0)
            {
                // Id is not generated here; it comes from the source record, so stored ids match
                // the queue's ids.
                var cmd = $"CREATE TABLE [{tableName}] ([Id] INTEGER PRIMARY KEY NOT NULL UNIQUE, [EventType] TEXT NOT NULL, [EntityId] TEXT NOT NULL, [EventData] TEXT NOT NULL)";
                Connection.Execute(cmd);
            }
        }
    }

    public static string GetTableName(string entityName) => entityName + "Events";

    public string GetInstallation(string appName)
        => Connection.Find<InstallationDao>(appName)?.InstallationId;

    public void UpsertInstallation(string appName, string installationId)
    {
        var inst = Connection.Find<InstallationDao>(appName);
        if (inst == null)
        {
            inst = new InstallationDao() { AppName = appName, InstallationId = installationId };
            Connection.Insert(inst);
        }
        else
        {
            inst.InstallationId = installationId;
            Connection.Update(inst);
        }
    }
    public void Truncate(string entityName)
    {
        var tableName = GetTableName(entityName);
        using var transaction = BeginTransaction();
        Connection.Execute($"DELETE FROM [{tableName}]");
        transaction.Commit();
    }

    public int? GetLastId(string entityName)
    {
        var tableName = GetTableName(entityName);
        // MAX over an empty table yields NULL, so this returns null rather than zero.
        return Connection.ExecuteScalar<int?>($"SELECT MAX(Id) FROM [{tableName}]");
    }
    public void AddEvents(string entityName, List<EventRecord> recordsToSync)
    {
        var tableName = GetTableName(entityName);
        //Some speed improvement by transaction.
        using var transaction = BeginTransaction();
        foreach (var record in recordsToSync)
        {
            Connection.Execute($"INSERT INTO [{tableName}] ([Id], [EventType], [EntityId], [EventData]) VALUES(?, ?, ?, ?)", 
                record.Id, record.EventType, record.EntityId, record.EventData);
        }
        transaction.Commit();
    }
    public List<EventRecord> GetEvents(string entityName, int maxEventRecords, int? lastId)
    {
        var tableName = GetTableName(entityName);
        // A null lastId becomes 0, so with positive ids the first page starts at the beginning;
        // lastId 150 with a limit of 150 returns ids 151 to 300 where present.
        var cmd =
            $"SELECT [Id], [EntityId], [EventType], [EventData] FROM [{tableName}] " +
            $"WHERE Id > ? " +
            $" ORDER BY Id LIMIT ?";
        return
            Connection
            .Query<EventRecord>(cmd, lastId.GetValueOrDefault(), maxEventRecords);
    }

}
