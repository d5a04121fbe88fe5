/*
 * Platform contract that takes calendar items with reminders and schedules their notifications
 * asynchronously.
 */
using System.Collections.Generic;
using XCalendarApp.Model.Data;

using System.Threading.Tasks;

namespace XCalendarApp.ApplicationControl.BackgroundTasks.Interfaces
{
    public interface IXReminderNotificationScheduler
    {
        Task Schedule(List<ICalendarItem> notificationAppointments);
    }
}
