using SQLite;
using System;
using System.Linq;
using XCalendarApp.SQLite.Entities;
using XCalendarApp.SQLite.Extensions;

namespace XCalendarApp.SQLite.Repositories
{
    /// <summary>
    /// Manages the Expanded data for calendar items.  This is only required for items that have a reccurrence pattern as they may have more than one item per calendar item.
    /// For single one time items, the calendar item start and stop time are sufficient 
    /// </summary>
    public class CIExpandedRepository: RepositoryBase<CIExpandedDataEntity>
    {
        /// <summary>
        /// Each expanded row is written to both the data table and the rtree range index, which
        /// must stay in step.
        /// </summary>
        internal CIExpandedRepository(SQLiteConnection sqlConnection)
            : base(sqlConnection)

        {
        }

        public override void CreateTable()
        {
            // The check looks for the same name as the table it creates, so the index is
            // created whenever that name is missing.
            if (DbConnection.GetTableInfo("CIExpanded_index").Count == 0)
            {
                // rtree_i32 stores integer coordinates; each entry holds an ID and a start and end
                // day value.
                DbConnection.CreateCommand(@"CREATE VIRTUAL TABLE CIExpanded_index USING rtree_i32(" + Environment.NewLine +
                    "CIExpandedId," + Environment.NewLine +
                    "StartDayUtc, EndDayUtc" + Environment.NewLine +
                    ");").ExecuteNonQuery();
            }
            base.CreateTable();
        }

        public CIExpandedDataEntity? GetByUniqueModelID(string uniqueModelID)
        {
            var values = DbConnection.Query<CIExpandedDataEntity>("SELECT * FROM CIExpanded_data WHERE UniqueModelID = ?", uniqueModelID);
            return values.FirstOrDefault();
        }

        /// <summary>
        /// Each category ID used by an expanded row, once.
        /// </summary>
        public List<int> GetUsedCategories()
        {
            return DbConnection.QueryScalars<int>("SELECT DISTINCT(CategoryID) FROM CIExpanded_data");
        }

        public override int Insert(CIExpandedDataEntity entity)
        {
            // An end before the start is collapsed to a zero-length item at the start time.
            if (entity.TZStartDateTime > entity.TZEndDateTime)
            {
                //Can happen when and event ends at midnight - which is the event end time for MS but the start time for Google
                entity.SetTimes(entity.TZStartDateTime, entity.TZStartDateTime);
            }
            // The insert must come first so the generated ID is available for the index row.
            base.Insert(entity);

            var rowId = entity.CIExpandedId;
            // Start is rounded down and end rounded up so the index range always covers the item.
            var startDayUtcInt = entity.TZStartDateTime.ToUtcDateTime().ToLowerUtcInt();
            var endDayUtcInt = entity.TZEndDateTime.ToUtcDateTime().ToUpperUtcInt();

            DbConnection.CreateCommand("INSERT INTO CIExpanded_index VALUES(?,?,?)",
                rowId,
                startDayUtcInt,
                endDayUtcInt).ExecuteNonQuery();

            return rowId;

        }


        /// <summary>
        /// Each delete removes index rows first, then data rows, because the index rows are found
        /// through the data rows.
        /// </summary>
        public void DeleteForCalendar(Guid calendarID)
        {
            //remove from index
            var deleteIndexSql = @"DELETE FROM CIExpanded_index WHERE CIExpanded_index.CIExpandedId IN (SELECT CIExpandedId FROM CIExpanded_data WHERE CalendarItemId IN (SELECT AppointmentItemID FROM AppointmentItem WHERE CalendarID = ?))";

            // Runs before appointments are deleted, as it finds rows through AppointmentItem.
            var deleteDataSql = @"DELETE FROM CIExpanded_data WHERE CalendarItemId IN (SELECT AppointmentItemID FROM AppointmentItem WHERE CalendarID = ?)";

            DbConnection.Execute(deleteIndexSql, calendarID);
            DbConnection.Execute(deleteDataSql, calendarID);
        }

        public void DeleteForCalendarItem(Guid calendarItemID)
        {
            //remove from index
            var deleteIndexSql = @"DELETE FROM CIExpanded_index WHERE CIExpanded_index.CIExpandedId IN (SELECT CIExpandedId FROM CIExpanded_data WHERE CalendarItemId = ?)";

            var deleteDataSql = @"DELETE FROM CIExpanded_data WHERE CalendarItemId  = ?";

            DbConnection.Execute(deleteIndexSql, calendarItemID);
            DbConnection.Execute(deleteDataSql, calendarItemID);
        }


        public void DeleteContactsForAccount(Guid accountID)
        {
            //remove from index
            var deleteIndexSql = @"DELETE FROM CIExpanded_index WHERE CIExpanded_index.CIExpandedId IN (SELECT CIExpandedId FROM CIExpanded_data WHERE CalendarItemId IN (SELECT ContactItemID FROM ContactItem WHERE AccountID = ?))";

            var deleteDataSql = @"DELETE FROM CIExpanded_data WHERE CalendarItemId IN (SELECT ContactItemID FROM ContactItem WHERE AccountID = ?)";

            DbConnection.Execute(deleteIndexSql, accountID);
            DbConnection.Execute(deleteDataSql, accountID);
        }

        public void DeleteAppointmentsForAccount(Guid accountID)
        {
            //remove from index
            var deleteIndexSql = @"DELETE FROM CIExpanded_index WHERE CIExpanded_index.CIExpandedId IN (SELECT CIExpandedId FROM CIExpanded_data WHERE CalendarItemId IN (SELECT AppointmentItemID FROM AppointmentItem WHERE AccountID = ?))";

            var deleteDataSql = @"DELETE FROM CIExpanded_data WHERE CalendarItemId IN (SELECT AppointmentItemID FROM AppointmentItem WHERE AccountID = ?)";

            DbConnection.Execute(deleteIndexSql, accountID);
            DbConnection.Execute(deleteDataSql, accountID);
        }
        public void DeleteTasksForAccount(Guid accountID)
        {
            //remove from index
            var deleteIndexSql = @"DELETE FROM CIExpanded_index WHERE CIExpanded_index.CIExpandedId IN (SELECT CIExpandedId FROM CIExpanded_data WHERE CalendarItemId IN (SELECT TaskItemID FROM TaskItem WHERE AccountID = ?))";

            var deleteDataSql = @"DELETE FROM CIExpanded_data WHERE CalendarItemId IN (SELECT TaskItemID FROM TaskItem WHERE AccountID = ?)";

            DbConnection.Execute(deleteIndexSql, accountID);
            DbConnection.Execute(deleteDataSql, accountID);
        }
        public void DeleteForTaskList(Guid taskListID)
        {
            //remove from index
            var deleteIndexSql = @"DELETE FROM CIExpanded_index WHERE CIExpanded_index.CIExpandedId IN (SELECT CIExpandedId FROM CIExpanded_data WHERE CalendarItemId IN (SELECT TaskItemID FROM TaskItem WHERE taskListID = ?))";

            var deleteDataSql = @"DELETE FROM CIExpanded_data WHERE CalendarItemId IN (SELECT TaskItemID FROM TaskItem WHERE TaskListID = ?)";

            DbConnection.Execute(deleteIndexSql, taskListID);
            DbConnection.Execute(deleteDataSql, taskListID);
        }



        /// <summary>
        /// Index rows are cleared before the data table so the two stay in step.
        /// </summary>
        public override void DeleteAll()
        {
            DbConnection.Execute("DELETE FROM CIExpanded_index");
            base.DeleteAll();
        }
    }
}
