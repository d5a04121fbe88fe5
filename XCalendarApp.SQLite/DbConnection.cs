/*
 * Opens one sqlite-net connection to a Database's file with flags built from the caller's
 * read-only and create requests, and closes it on Dispose. FullMutex serializes use of the
 * connection across threads, and PrivateCache keeps it out of SQLite's shared cache. The query
 * methods pass straight through to the underlying connection.
 */
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Logging;
using BraneLin.Apps.Common.Platform;
using SQLite;
using System;
using System.Collections.Generic;

namespace XCalendarApp.SQLite
{
    public class DbConnection : IDisposable
    {
        internal SQLiteConnection SqlConnection { get; private set; }

        public DbConnection(Database database, bool readOnly = true, bool create = false)
        {
            var databasePath = database.Path;
            var flag = SQLiteOpenFlags.FullMutex | SQLiteOpenFlags.PrivateCache;
            
           
            var deviceInfo = XDependencyService.Get<IDeviceInfo>();

            //UWP does not support readonly
            if (readOnly && deviceInfo.GetOSType() != OSType.Windows)
            {
                flag = flag | SQLiteOpenFlags.ReadOnly;
            }
            else
                flag = flag | SQLiteOpenFlags.ReadWrite;

            // Without Create, opening a file that does not exist fails instead of making an empty
            // database.
            if (create)
            {
                flag = flag | SQLiteOpenFlags.Create;
            }

            // The third argument is sqlite-net's storeDateTimeAsTicks, so DateTime columns are
            // stored as tick counts.
            SqlConnection = new SQLiteConnection(databasePath, flag, true);
            // A locked database is retried for up to five seconds before the statement fails as
            // busy.
            SqlConnection.BusyTimeout = TimeSpan.FromSeconds(5);
            XLogger logger = Logger.GetLogger();
            // SQL tracing turns on only when the SqlQuery bit is set in the logger's module mask.
            if ((logger.ModulesToLog & (int)Module.SqlQuery) > 0)
            {
                SqlConnection.Trace = true;
            }
            Logger.LogDebug(Module.SqlUnitOfWork, "Start unitOfWork: " + databasePath );
        }
        public List<T> Query<T>(string query, params object[] args) where T : new()
        {
            return SqlConnection.Query<T>(query, args);
        }

        public T Find<T>(object pk) where T : new()
        {
            return SqlConnection.Find<T>(pk);
        }

        public T Get<T>(object pk) where T : new()
        {
            return SqlConnection.Get<T>(pk);
        }

        public T ExecuteScalar<T>(string query, params object[] args)
        {
            return SqlConnection.ExecuteScalar<T>(query, args);
        }

        /// <summary>
        /// The property is cleared after closing, so a second Dispose does nothing.
        /// </summary>
        public void Dispose()
        {
            if (SqlConnection != null)
            {
                Logger.LogDebug(Module.SqlUnitOfWork, "Dispose unitOfWork");
                SqlConnection.Close();
                SqlConnection = null;
            }
        }


    }
}
