/*
 * Returns debug text for one appointment, calendar or account, looked up by its ID.
 */
using System;
using XCalendarApp.Model.Data;

namespace XCalendarApp.Model.DebugData
{
    public interface IDebugDataManager
    {
        string GetAppointmentDebugData(UniqueModelID uniqueModelId);

        string GetCalendarDebugData(Guid calendarID);

        string GetAccountDebugData(Guid accountID);
    }
}
