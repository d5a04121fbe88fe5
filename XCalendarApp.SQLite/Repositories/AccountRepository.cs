/*
 * Creates, reads and deletes Account rows through a connection lent by a context, keyed by account
 * Guid, and tells whether the table exists.
 */
using XCalendarApp.SQLite.Entities;
using SQLite;
using System;

namespace XCalendarApp.SQLite.Repositories
{
    public class AccountRepository : RepositoryBase<AccountEntity>
    {
        internal AccountRepository(SQLiteConnection sqlConnection)
            : base(sqlConnection)

        {
        }

        public override void CreateTable()
        {
            base.CreateTable();
        }


        public bool TableExists()
        {
            // GetTableInfo lists the table's columns and comes back empty when no such table
            // exists, so zero entries means absent.
            var tableInfo = this.DbConnection.GetTableInfo("Account");
            return tableInfo.Count > 0;
        }


        /// <summary>
        /// sqlite-net Get throws when no row has the key, unlike Find, which returns null.
        /// </summary>
        public AccountEntity Get(Guid accountID)
        {
            return this.DbConnection.Get<AccountEntity>(accountID);
        }

        public void Delete(Guid accountID)
        {
            this.DbConnection.Delete<AccountEntity>(accountID);
        }



    }
}
