/*
 * Base for contexts that own one DbConnection for their lifetime. Construction adds a start trace
 * entry under the caller's name and opens the connection. Dispose adds an end entry, closes the
 * connection and clears it, so a repeated Dispose only adds another trace entry.
 */
using static BraneLin.Apps.Common.ExceptionHandling.IntelliTrace;
using BraneLin.Apps.Common.Logging;
using SQLite;
using System;
namespace XCalendarApp.SQLite
{
    public abstract class DbContext: IDisposable
    {
        private string? caller;

        public DbContext(Database database, bool readOnly, bool create, string? caller)
        {
            SqlIntelliTrace.AddInfo( BraneLin.Apps.Common.ExceptionHandling.IntelliAction.Starting, caller);
            this.caller = caller;
            _connection = new DbConnection(database, readOnly, create);
        }

        private DbConnection? _connection;

        /// <summary>
        /// After Dispose _connection is null, and reading this throws NullReferenceException; the !
        /// only silences the compiler's nullable warning.
        /// </summary>
        public SQLiteConnection SqlConnection => _connection!.SqlConnection;

        public void Dispose()
        {
            SqlIntelliTrace.AddInfo(BraneLin.Apps.Common.ExceptionHandling.IntelliAction.Ended, caller);
            if (_connection != null)
            {
                Logger.LogDebug(Module.SqlUnitOfWork, "Dispose unitOfWork");
                _connection.Dispose();

                _connection = null;
            }
        }
    }

}
