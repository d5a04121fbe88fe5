using XCalendarApp.Common.Timezones.DateTimes;
using SQLite;
using XCalendarApp.SQLite.Entities;

namespace XCalendarApp.SQLite.Repositories
{
    //Allows CIExpanded to be a partial view.  Only some calendar items are expanded up to a certain static date.
    public class CIExpandedSettingsRepository: RepositoryBase<CIExpandedSettingsEntity>
    {
        internal CIExpandedSettingsRepository(SQLiteConnection sqlConnection)
            : base(sqlConnection)

        {
        }

        /// <summary>
        /// Call only once; a second call inserts a duplicate key and fails.
        /// </summary>
        public void CreateTable(int maxHistoryInMonths)
        {
            base.CreateTable();
            //History date = expanded start /end date = today - maxhistory 
            var historyDateTime = UtcDateTime.Today.AddMonths(maxHistoryInMonths * -1);

            //Used when the calendar item is marked as having all its contents expanded
            var entity = new CIExpandedSettingsEntity() { CIExpandedSettingsId= 1, UtcExpandedStartDateTime= historyDateTime, UtcExpandedEndDateTime = historyDateTime };
            this.Insert(entity);
        }
        

        public CIExpandedSettingsEntity Get()
        {
            return this.DbConnection.Get<CIExpandedSettingsEntity>(1);
        }

        /// <summary>
        /// Empties the expanded range back to the history date; the row must exist, or Get throws.
        /// </summary>
        public void Reset(int maxHistoryInMonths)
        {
            var entity = Get();
            var historyDateTime = UtcDateTime.Today.AddMonths(maxHistoryInMonths * -1);
            entity.UtcExpandedStartDateTime = historyDateTime;
            entity.UtcExpandedEndDateTime = historyDateTime;
            Update(entity);
        }

    }
}
