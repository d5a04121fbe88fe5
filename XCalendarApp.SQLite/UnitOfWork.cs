/*
 * Owns a CalendarDbContext, and through it one connection, from construction until Dispose, and
 * starts transactions on that connection. One constructor takes a database; the other resolves the
 * registered CalendarDatabase through XDependencyService. Both add start and end trace entries
 * under the caller's name.
 */
using static BraneLin.Apps.Common.ExceptionHandling.IntelliTrace;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Logging;
using SQLite;
using XCalendarApp.Model;
using XCalendarApp.SQLite.Repositories;
using System.Runtime.CompilerServices;

namespace XCalendarApp.SQLite
{
    /// <summary>
    /// Owns dallalin context and its connection for the length of a using block.
    /// </summary>
    internal class UnitOfWork : IUnitOfWork
    {
        CalendarDbContext? _dbContext;
        private string? caller;

        /// <summary>
        /// After Dispose this returns null despite its non-nullable type.
        /// </summary>
        public CalendarDbContext DbContext => _dbContext!;

       /// <summary>
       /// Defaults to writable without create. [CallerMemberName] fills caller with the calling
       /// member's name when none is passed.
       /// </summary>
       public UnitOfWork(CalendarDatabase database, bool readOnly = false, bool create = false, [CallerMemberName] string? caller = null)
        {
            SqlIntelliTrace.AddInfo(BraneLin.Apps.Common.ExceptionHandling.IntelliAction.Starting, caller);
            this.caller = caller;
            _dbContext = new CalendarDbContext(database, readOnly, create, caller);
        }

        /// <summary>
        /// Opens the registered calendar database.
        /// </summary>
        public UnitOfWork(bool readOnly, bool create = false, [CallerMemberName] string? caller = null)
            : this(XDependencyService.Get<CalendarDatabase>(), readOnly, create, caller)
        {
        }

        public CalendarRepository Calendars => DbContext.Calendars;

        /// <summary>
        /// Blocks until no other transaction is open in the process.
        /// </summary>
        public ITransaction StartTransaction()
        {
            return new Transaction(this);
        }

        /// <summary>
        /// The caller argument is ignored; the result is the same as from the overload without it.
        /// </summary>
        public ITransaction StartTransaction(string caller)
        {
            return StartTransaction();
        }

        public void Dispose()
        {
            SqlIntelliTrace.AddInfo(BraneLin.Apps.Common.ExceptionHandling.IntelliAction.Ended, caller);
            if (_dbContext != null)
            {
                Logger.LogDebug(Module.SqlUnitOfWork, "Dispose unitOfWork");
                _dbContext.Dispose();

                // Cleared so a repeated Dispose skips closing and only adds another end trace
                // entry.
                _dbContext = null;
            }
        }
    }
}
