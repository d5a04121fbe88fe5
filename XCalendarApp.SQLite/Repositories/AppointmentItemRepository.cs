/*
 * Queries and deletes appointment rows, always scoped by account and usually by calendar, with
 * time filters on UTC tick columns. Range queries keep an item when it starts before the range
 * ends and ends after the range starts. An item touching the range only at an edge is therefore
 * left out. Lookup by provider ID expects at most one row; when there are more, it attaches the
 * matching rows' IDs to the exception before rethrowing.
 */
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.SQLite.Entities;
using PrideTia.Apps.Model.Domain.Sync;
using SQLite;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace XCalendarApp.SQLite.Repositories
{
    public class AppointmentItemRepository : RepositoryBase<AppointmentItemEntity>
    {
        internal AppointmentItemRepository(SQLiteConnection sqlConnection)
            : base(sqlConnection)

        {
        }

        public override void CreateTable()
        {
            base.CreateTable();
        }

        public List<AppointmentItemEntity> GetList(Guid accountID, UtcDateTime startRange, UtcDateTime endRange)
        {
            // The range end is compared with the start column and the range start with the end
            // column. Example: for a range of 10:00 to 12:00, an item from 11:00 to 13:00 matches
            // (11 < 12, 13 > 10). An item from 12:00 to 13:00 does not, since 12 is not below 12.
            var query = "SELECT * FROM AppointmentItem WHERE AccountID = ? AND StartDateTimeUtcTicks < ? AND EndDateTimeUtcTicks > ?";
            return this.DbConnection.Query<AppointmentItemEntity>(query, accountID, (endRange.Ticks), (startRange.Ticks));
        }


        /// <summary>
        /// Same overlap test as the overload above, narrowed to one calendar.
        /// </summary>
        public List<AppointmentItemEntity> GetList(Guid accountID, Guid calendarID, UtcDateTime startRange, UtcDateTime endRange)
        {
            var query = "SELECT * FROM AppointmentItem WHERE AccountID = ? AND CalendarID = ? AND StartDateTimeUtcTicks < ? AND EndDateTimeUtcTicks > ?";
            return this.DbConnection.Query<AppointmentItemEntity>(query, accountID, calendarID, (endRange.Ticks), (startRange.Ticks));
        }

        /// <summary>
        /// Returns appointtiems that need syncingh.  Minor bug exists when the appointment is deleted in the model but the delete has no been synced to the provider yet
        /// Also won't detect item that have a ToBeModifiedOrDeletedOccurencesCount > 0 but not modification has been created.  will also return these item
        /// </summary>
        /// <param name="accountID"></param>
        /// <param name="calendarID"></param>
        /// <returns></returns>
        public List<AppointmentItemEntity> GetListToSync(Guid accountID, Guid calendarID)
        {
            // A row is picked when its SyncOperation differs from None or it still counts
            // occurrences waiting to be modified or deleted.
            var query = "SELECT * FROM AppointmentItem WHERE AccountID = ? AND CalendarID = ? AND (SyncOperation <> ? OR ToBeModifiedOrDeletedOccurencesCount > 0)";
            return this.DbConnection.Query<AppointmentItemEntity>(query, accountID, calendarID, SyncOperation.None);
        }

        public List<AppointmentItemEntity> GetList(Guid accountID, Guid calendarID, UtcDateTime historyUpdateDateTime)
        {
            // Keeps items ending after the given time, including ones that began before it and are
            // still running.
            var query = "SELECT * FROM AppointmentItem WHERE AccountID = ? AND CalendarID = ? AND EndDateTimeUtcTicks > ?";
            return this.DbConnection.Query<AppointmentItemEntity>(query, accountID, calendarID, historyUpdateDateTime.Ticks);
        }



        public List<AppointmentItemEntity> GetList(Guid accountID, Guid calendarID)
        {
            var query = "SELECT * FROM AppointmentItem WHERE AccountID = ? AND CalendarID = ?";
            return this.DbConnection.Query<AppointmentItemEntity>(query, accountID, calendarID);
        }

        /// <summary>
        /// Find returns null when no row has the key, hence the nullable result.
        /// </summary>
        public AppointmentItemEntity? Get(Guid appointmentItemID)
        {
            return this.DbConnection.Find<AppointmentItemEntity>(appointmentItemID);
        }

        public AppointmentItemEntity? GetByProviderID(Guid accountID, Guid calendarID, string providerID)
        {
            // The lower-case calendarID still matches the CalendarID column, because SQLite column
            // names are case-insensitive.
            var query = "SELECT * FROM AppointmentItem WHERE AccountID = ? AND calendarID = ? AND ProviderItemID = ?";
            List<AppointmentItemEntity> appointmentItemsEntity = this.DbConnection.Query<AppointmentItemEntity>(query, accountID, calendarID, providerID);
            try
            {
                // SingleOrDefault returns null for no rows and throws InvalidOperationException
                // for two or more.
                return appointmentItemsEntity.SingleOrDefault();

            }
            catch (InvalidOperationException ex)
            {
                // The inner try keeps a failure while adding data, such as a key already present
                // in ex.Data, from replacing the original exception.
                try
                {
                    //Does not resolve issue but may help troubleshooting
                    ex.Data.Add("Count", appointmentItemsEntity.Count.ToString(CultureInfo.InvariantCulture));
                    for (int i = 0; i < appointmentItemsEntity.Count; i++)
                    {
                        var entity = appointmentItemsEntity[i];
                        // Keys carry the row index, so three matches add Count "3" plus ID0 to
                        // ID2, Calendar0 to Calendar2 and Account0 to Account2.
                        ex.Data.Add("ID" + i.ToString(), entity.ProviderItemID);
                        ex.Data.Add("Calendar" + i.ToString(), entity.CalendarID.ToString());
                        ex.Data.Add("Account" + i.ToString(), entity.AccountID.ToString());
                    }
                }
                catch
                {

                }
                // A bare throw rethrows the original exception with its stack trace and the added
                // data.
                throw;
            }
        }

        public void Delete(Guid appointmentItemID)
        {
            this.DbConnection.Delete<AppointmentItemEntity>(appointmentItemID);
        }

        public void DeleteForCalendar(Guid calendarID)
        {
            var query = "DELETE FROM AppointmentItem WHERE CalendarID = ?";
            // CIExpandedRepository.DeleteForCalendar finds its rows through this table by
            // CalendarID, so it must run before this delete or it finds nothing to remove.
            this.DbConnection.Execute(query, calendarID);
        }

    }
}
