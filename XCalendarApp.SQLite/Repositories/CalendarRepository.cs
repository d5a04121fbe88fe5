/*
 * Creates, reads and deletes Calendar rows, and clears stored sync state for every calendar of one
 * account type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XCalendarApp.SQLite.Entities;
using SQLite;
namespace XCalendarApp.SQLite.Repositories
{
    public class CalendarRepository : RepositoryBase<CalendarEntity>
    {
        internal CalendarRepository(SQLiteConnection sqlConnection)
            : base(sqlConnection)

        {
        }

        public override void CreateTable()
        {
            base.CreateTable();
        }

        public List<CalendarEntity> GetAll(Guid accountID)
        {
            var query = "SELECT * from Calendar WHERE AccountID = ?";
            // Returns an empty list when the account has no calendars.
            return this.DbConnection.Query<CalendarEntity>(query, accountID);
        }

        public CalendarEntity? Get(Guid calendarID)
        {
            // sqlite-net Get throws when no row matches rather than returning null, despite the
            // nullable return type.
            return this.DbConnection.Get<CalendarEntity>(calendarID);
        }

        public void Delete(Guid calendarID)
        {
            this.DbConnection.Delete<CalendarEntity>(calendarID);
        }

        public void ClearSyncState(int accountType)
        {
            // The subquery selects every account of the given AccountType, so all their calendars
            // lose SyncState in one statement.
            var query = "UPDATE Calendar SET SyncState = NULL WHERE Calendar.AccountID IN (Select AccountID From Account Where AccountType = ?)";
            this.DbConnection.Execute(query, accountType);
        }
    }
}
