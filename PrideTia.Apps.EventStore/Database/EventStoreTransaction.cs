/*
 * Begins a transaction on the given connection at construction. Commit or Rollback ends it and
 * clears the connection, so a later Dispose only rolls back work that was never finished.
 */
using SQLite;
using System;

namespace PrideTia.Apps.EventStore.Database;

internal class EventStoreTransaction : IDisposable
{
    private SQLiteConnection _connection;

    public EventStoreTransaction(SQLiteConnection connection)
    {
        _connection = connection;
        _connection.BeginTransaction();
    }

    public void Commit()
    {
        _connection.Commit();
        _connection = null;
    }
    public void Rollback()
    {
        _connection.Rollback();
        _connection = null;
    }
    public void Dispose()
    {
        if (_connection != null)
        {
            _connection.Rollback();
            _connection = null;
        }
    }

}
