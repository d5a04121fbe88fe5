/*
 * Schedules widgets and reminder notifications. UpdateScheduling and WaitForSchedulingFinished
 * only hand off to the background task runner, while _UpdateSchedulingEx does the work itself. It
 * schedules widgets, then finds items with reminders over the next 32 days and passes them, sorted
 * by reminder time, to the notification scheduler. Each stage has its own try block, so a failure
 * in one stage is reported and the next stage still runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Logging;
using BraneLin.Apps.Common.Mediator;
using XCalendarApp.ApplicationControl.BackgroundTasks.Interfaces;
using XCalendarApp.ApplicationControl.Extensions;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Settings;
using XCalendarApp.Queries.CalendarItems;

namespace XCalendarApp.ApplicationControl.ApplicationServices;

public class ScheduleManager
{
    private readonly IXBackgroundTaskRunner _xBackgroundTaskRunner;
    private readonly IXWidgetScheduler _xWidgetScheduler;
    private readonly IXReminderNotificationScheduler _xReminderNotificationScheduler;
    private readonly IMediator _mediator;

    public ScheduleManager(IXBackgroundTaskRunner xBackgroundTaskRunner, IXWidgetScheduler xWidgetScheduler, IXReminderNotificationScheduler xReminderNotificationScheduler, IMediator mediator)
    {
        _xBackgroundTaskRunner = xBackgroundTaskRunner;
        _xWidgetScheduler = xWidgetScheduler;
        _xReminderNotificationScheduler = xReminderNotificationScheduler;
        _mediator = mediator;
    }

    /// <summary>
    /// Fire-and-forget entry point that uses CancellationToken.None. Because the method is async
    /// void, any exception that escapes UpdateScheduling is caught here and reported as fatal
    /// rather than thrown to the caller.
    /// </summary>
    public async void UpdateSchedulingNoWait()
    {
        try
        {
            await UpdateScheduling(CancellationToken.None);
        }
#pragma warning disable S2139
        catch (Exception ex)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex, nameof(UpdateSchedulingNoWait));
        }
#pragma warning restore S2139
    }

    public async Task UpdateScheduling(CancellationToken cancellationToken = default)
    {
        await _xBackgroundTaskRunner.RunSchedulingTask(cancellationToken);
    }
    
    /// <summary>
    /// Cancellation is checked before each stage. A requested cancel returns at once, which skips
    /// the remaining stages and the end log line.
    /// </summary>
    public async Task _UpdateSchedulingEx(CancellationToken cancellationToken)
    {
        try
        {
            Logger.LogDebug(Module.Scheduling, "Start Widget/Notification scheduling");

            try
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }
                
                _xWidgetScheduler.Schedule();
            }
#pragma warning disable S2139
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedError(ex, nameof(_UpdateSchedulingEx));
            }
#pragma warning restore S2139
            
            try
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }
                
                // The lookup runs before the check below, so a cancel that arrives during the
                // query still stops the notification scheduler from running.
                var reminderNotificationAppointments = GetNotificationReminderAppointments(UtcDateTime.Now);
                
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }
                
                await _xReminderNotificationScheduler.Schedule(reminderNotificationAppointments);
            }
#pragma warning disable S2139
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedError(ex, nameof(_UpdateSchedulingEx));
            }
#pragma warning restore S2139
            
            Logger.LogDebug(Module.Scheduling, "End scheduling");
        }
#pragma warning disable S2139
        catch (Exception ex)
        {
            // Catches what escapes outside the inner blocks, such as a failure while logging.
            GlobalExceptionHandler.HandleUnexpectedError(ex, nameof(_UpdateSchedulingEx));
        }
#pragma warning restore S2139
    }

    public async Task WaitForSchedulingFinished()
    {
        await _xBackgroundTaskRunner.WaitForLastSchedulingFinished();
    }
    
    /// <summary>
    /// The window runs from currentDateTime to 32 days later and is queried with empty view
    /// settings. Only items whose ReminderTime has a value are kept, sorted earliest first. For
    /// example, items with reminders at 09:00, none and 08:30 give a list of the 08:30 item
    /// followed by the 09:00 item.
    /// </summary>
    public List<ICalendarItem> GetNotificationReminderAppointments(UtcDateTime currentDateTime)
    {
        var startDate = currentDateTime;
        var endDate = startDate.AddDays(32);

        var viewSettings = ViewSettings.Empty();

        var query = new CalendarItemsQuery(startDate, endDate, viewSettings, false);
        var result = 
            _mediator
                .Send<CalendarItemsQuery, List<ICalendarItem>>(query)
                .Where(ua => ua.ReminderTime().HasValue)
                .OrderBy(ua => ua.ReminderTime());

        return result.ToList();
    }
}
