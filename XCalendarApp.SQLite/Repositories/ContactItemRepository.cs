/*
 * Creates, reads and deletes ContactItem rows by key, by account, or by provider ID within one
 * account. Contacts carry no calendar filter here; every query and bulk delete is scoped by
 * account alone.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using XCalendarApp.SQLite.Entities;

namespace XCalendarApp.SQLite.Repositories
{
    public class ContactItemRepository: RepositoryBase<ContactItemEntity>
    {
        internal ContactItemRepository(SQLiteConnection sqlConnection)
            : base(sqlConnection)

        {
        }

        public override void CreateTable()
        {
            base.CreateTable();
        }

        public ContactItemEntity? Get(Guid contactItemID)
        {
            // Find returns null when no contact has that key.
            return this.DbConnection.Find<ContactItemEntity>(contactItemID);
        }

        /// <summary>
        /// Searches one account, as the same contact can be synced in several; two of its contacts
        /// sharing a provider ID make SingleOrDefault throw.
        /// </summary>
        public ContactItemEntity? GetByProviderID(Guid accountID, string providerID)
        {
            var query = "SELECT * FROM ContactItem WHERE AccountID = ? AND ProviderItemID = ?";
            var entities = this.DbConnection.Query<ContactItemEntity>(query, accountID, providerID);
            // No match gives null.
            return entities.SingleOrDefault();
        }

        public List<ContactItemEntity> GetList(Guid accountID)
        {
            // Unlike the appointment queries, there is no calendar filter; contacts are grouped by
            // account only.
            return this.DbConnection.Query<ContactItemEntity>("SELECT * FROM ContactItem WHERE AccountID = ?", accountID);
        }

        public void Delete(Guid contactItemID)
        {
            this.DbConnection.Delete<ContactItemEntity>(contactItemID);
        }

        public void DeleteForAccount(Guid accountID)
        {
            var query = "DELETE FROM ContactItem WHERE AccountID = ?";
            // CIExpandedRepository.DeleteContactsForAccount finds its rows through this table by
            // AccountID, so it has to run before this delete.
            this.DbConnection.Execute(query, accountID);
        }
    }
}
