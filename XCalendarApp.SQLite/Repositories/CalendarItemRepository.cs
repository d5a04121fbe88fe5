/*
 * Finds which account owns an item given its unique model ID, using a read-only context opened
 * just for the call. The ID is tried as an appointment key first, then as a contact key.
 * Guid.Empty comes back when neither table has it.
 */
using System;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Repositories;

namespace XCalendarApp.SQLite.Repositories
{
    public class CalendarItemRepository : ICalendarItemRepository
    {
        private readonly CalendarDatabase _database;

        public CalendarItemRepository(CalendarDatabase database)
        {
            _database = database;
        }

        public Guid AccountIdForModelId(UniqueModelID uniqueModelId)
        {
            // The using declaration closes the connection on every return path below.
            using var dbContext = new CalendarDbContext(_database, true);


            // Both lookups use Find, so a missing key yields null rather than an exception.
            var appointmentItemEntity = dbContext.AppointmentItems.Get(uniqueModelId.ID);
            if (appointmentItemEntity != null)
            {
                return appointmentItemEntity.AccountID;
            }

            var contactItemEntity = dbContext.ContactItems.Get(uniqueModelId.ID);
            if (contactItemEntity != null)
            {
                return contactItemEntity.AccountID;
            }

            return Guid.Empty;
        }
    }
}
