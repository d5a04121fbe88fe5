namespace XCalendarApp.ProviderBase
{
    using System;
    using Model.Data;
    using Model.DebugData;
    using SQLite;

    /// <summary>
    /// Each call opens its own unit of work, returning stored debug text for one appointment,
    /// calendar or account.
    /// </summary>
    public class DebugDataManager : IDebugDataManager
    {
        public string GetAppointmentDebugData(UniqueModelID uniqueModelId)
        {
            using (var unitOfWork = new UnitOfWork(false, false, "GetAppointmentDebugData"))
            {
                return unitOfWork.AppointmentItems.GetDebugData(uniqueModelId.ID);
            }
        }

        public string GetCalendarDebugData(Guid calendarID)
        {
            using (var unitOfWork = new UnitOfWork(false, false, "GetCalendarDebugData"))
            {
                return unitOfWork.Calendars.GetDebugData(calendarID);
            }
        }

        public string GetAccountDebugData(Guid accountID)
        {
            using (var unitOfWork = new UnitOfWork(false, false, "GetAccountDebugData"))
            {
                return unitOfWork.Accounts.GetDebugData(accountID);
            }
        }
    }
}
