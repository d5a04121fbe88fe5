/*
 * Wraps one SQLite transaction on a unit of work's connection and serializes all such transactions
 * process-wide through one static semaphore. The constructor waits on the semaphore before
 * beginning. A second StartTransaction on any thread therefore blocks until the first commits,
 * rolls back or is disposed. Commit and Rollback release the semaphore even when the SQLite call
 * throws, and Dispose rolls back if neither has run. The semaphore is not reentrant, so a
 * transaction must not be started while another is open on the same thread.
 */
using BraneLin.Apps.Common.Logging;
using System.Threading;
using SQLite;
using System;
using XCalendarApp.SQLite.Repositories;
using BraneLin.Apps.Common.ExceptionHandling;
using static BraneLin.Apps.Common.ExceptionHandling.IntelliTrace;
using BraneLin.Apps.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.SQLite.Extensions;
using XCalendarApp.Model;

namespace XCalendarApp.SQLite
{
    internal class Transaction: ITransaction
    {
        /// <summary>
        /// One slot, so at most one transaction is open at a time across all connections.
        /// </summary>
        static readonly SemaphoreSlim globalTransactionLock = new SemaphoreSlim(1);

        internal UnitOfWork UnitOfWork { get; private set; }
        IUnitOfWork ITransaction.UnitOfWork => UnitOfWork;

        private SQLiteConnection? connection;
        private SemaphoreSlim transactionLock;

        // Create a new and global transaction.  Only one at a time can be started

        internal Transaction(UnitOfWork unitOfWork)
        {
            transactionLock = Transaction.globalTransactionLock;
            // Waits without a timeout.
            transactionLock.Wait();


            this.UnitOfWork = unitOfWork;
            try
            {
                this.connection = unitOfWork.DbContext.SqlConnection;
                this.connection.BeginTransaction();
            }
            catch
            {
                // If BeginTransaction throws, the slot is given back before rethrowing; otherwise
                // every later transaction would block.
                ReleaseTransactionLock();
                throw;
            }
        }

        public void ReleaseTransactionLock()
        {
            // Locking makes the null check and the release one step. Example: after a Commit that
            // throws, Dispose calls Rollback, and this finds the field already null and releases
            // nothing.
            lock (Transaction.globalTransactionLock)
            {
                if (this.transactionLock != null)
                {
                    transactionLock.Release();
                    transactionLock = null;
                }
            }
        }

        public void Commit()
        {
            try
            {
                Logger.LogDebug(Module.SqlTransaction, "Commit transaction");
                connection.Commit();
                // Cleared only on success, so if Commit throws, Dispose still tries a rollback.
                connection = null;
            }
            finally
            {
                ReleaseTransactionLock();
            }
        }

        public void Rollback()
        {
            try
            {
                Logger.LogDebug(Module.SqlTransaction, "Rollback transaction");
                connection.Rollback();
                connection = null;
            }
            finally
            {
                ReleaseTransactionLock();
            }
        }

        public void Dispose()
        {
            if (connection != null)
            {
                try
                {
                    // Rollback calls ReleaseTransactionLock as well, which does nothing if the
                    // slot was already released.
                    Rollback();
                }
                catch (Exception)
                {

                    //Don't rethrow as this will be called when we commit.
                }
                connection = null;
            }
        }
    }
}
