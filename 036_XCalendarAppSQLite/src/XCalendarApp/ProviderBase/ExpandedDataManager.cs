using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model;
using XCalendarApp.Model.ExpandedData;
using XCalendarApp.SQLite;

namespace XCalendarApp.ProviderBase
{
    /// <summary>
    /// Holds the single stored expansion range; each public method opens its own UnitOfWork, so
    /// calls do not share a transaction with the caller.
    /// </summary>
    internal class ExpandedDataManager : IExpandedDataManager
    {
        private readonly CalendarDatabase _database;

        public ExpandedDataManager(CalendarDatabase database)
        {
            _database = database;
        }

        public IExpansionRange GetCurrentRange()
        {
            using (var context = new UnitOfWork(_database, autoDisposeDbContxt: false, autoCommitTransaction: false, source: nameof(GetCurrentRange)))
            {
                return context.DbContext.CIExpandedSettings.Get();
            }
        }

        public IExpansionRange UpdateStartDateTime(UtcDateTime expandedStartDateTime)
        {
            using (var context = new UnitOfWork(_database, autoDisposeDbContxt: false, autoCommitTransaction: false, source: nameof(UpdateStartDateTime)))
            {
                // Read, change and write run inside one transaction so a concurrent update of the
                // other bound is not lost between the read and the write.
                using (var trans = context.StartTransaction())
                {
                    var entity = context.DbContext.CIExpandedSettings.Get();
                    entity.UtcExpandedStartDateTime = expandedStartDateTime;
                    context.DbContext.CIExpandedSettings.Update(entity);
                    // The unit of work is created with autoCommitTransaction false, so without
                    // this explicit commit the new start would not be saved.
                    trans.Commit();
                    // The returned entity carries the new start and the end as read in this
                    // transaction.
                    return entity;
                }
            }
        }

        public IExpansionRange UpdateEndDateTime(UtcDateTime expandedEndDateTime)
        {
            using (var context = new UnitOfWork(_database, autoDisposeDbContxt: false, autoCommitTransaction: false, source: nameof(UpdateEndDateTime)))
            {
                using (var trans = context.StartTransaction())
                {
                    var entity = context.DbContext.CIExpandedSettings.Get();
                    entity.UtcExpandedEndDateTime = expandedEndDateTime;
                    context.DbContext.CIExpandedSettings.Update(entity);
                    trans.Commit();
                    return entity;
                }
            }
        }
    }
}
