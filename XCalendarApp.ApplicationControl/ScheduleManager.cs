/*
 * Runs widget and reminder-notification scheduling and lists upcoming calendar items with
 * reminders. Public calls hand scheduling to the background task runner, while the worker routine
 * schedules widgets and then notifications, checking the cancellation token before each step.
 * Reminder items come from a 32-day window, sorted by reminder time.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Logging;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Model.Data;
using XCalendarApp.ApplicationControl.BackgroundTasks.Interfaces;
using XCalendarApp.Common.PlatformServices;
using System.Linq;
using XCalendarApp.ApplicationControl.Extensions;
using XCalendarApp.Model;

namespace XCalendarApp.ApplicationControl
{
	public class ScheduleManager
	{
		/// <summary>
		/// An async void method cannot be awaited, so any error is routed to the fatal handler here
		/// instead of reaching a caller.
		/// </summary>
		public async void UpdateSchedulingNoWait ()
		{
			try
			{
				await UpdateScheduling(CancellationToken.None);
			}
			catch(Exception ex)
			{
				GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
			}
		}

		public async Task UpdateScheduling (CancellationToken cancellationToken)
		{
			await XDependencyService.Get<IXBackgroundTaskRunner> ().RunSchedulingTask (cancellationToken);
		}

		public async Task _UpdateSchedulingEx (CancellationToken cancellationToken)
		{
			try
			{
				Logger.LogDebug(Module.Scheduling, "Start Widget/Notification scheduling");

				// Widget and notification steps have separate guards, so a widget failure does not
				// stop notification scheduling.
				try {
					if (cancellationToken.IsCancellationRequested)
					{
						// Returning on cancellation also skips the end log line.
						return;
					}

					XDependencyService.Get<IXWidgetScheduler>().Schedule();
				}
				catch(Exception ex)
				{
					GlobalExceptionHandler.HandleUnexpectedError(ex);
				}

				try 
				{
					if (cancellationToken.IsCancellationRequested)
					{
						return;
					}

					var notificationAppointments = GetNotificationReminderAppointments(UtcDateTime.Now);

					// Rechecked after the model query, so a cancellation during it stops before
					// the items are handed to the notification scheduler.
					if (cancellationToken.IsCancellationRequested)
					{
						return;
					}
						
					await XDependencyService.Get<IXReminderNotificationScheduler>().Schedule(notificationAppointments);
				}
				catch(Exception ex)
				{
					GlobalExceptionHandler.HandleUnexpectedError(ex);
				}
					
				Logger.LogDebug(Module.Scheduling, "End scheduling");
			}
			catch(Exception ex)
			{
				GlobalExceptionHandler.HandleUnexpectedError(ex);
			}
		}

		public async Task WaitForSchedulingFinished()
		{
			await XDependencyService.Get<IXBackgroundTaskRunner>().WaitForLastSchedulingFinished();
		}

		public List<ICalendarItem> GetNotificationReminderAppointments(UtcDateTime currentDateTime)
		{
			var startDateTime = currentDateTime;
			// The window starts at currentDateTime itself, not at the start of a day.
			var endDateTime = startDateTime.AddDays (32);
			var viewSettings = new XCalendarApp.Model.Settings.ViewSettings ();

			var calendarItemsInMonth = CalendarApplication.Instance.GetModel().GetCalendarItems (startDateTime, endDateTime, viewSettings, false);
			// Items with no offset or an invalid start are dropped; reminders already earlier than
			// currentDateTime are kept. ReminderTime is computed again for sorting.
			var calendarItemWithReminders = calendarItemsInMonth.Where (ci => ci.ReminderTime () != null);
			var calendarItemOrderedByReminderTime = calendarItemWithReminders.OrderBy (ci => ci.ReminderTime ());
			var calendarItemListSortedByReminderTime = calendarItemOrderedByReminderTime.ToList<ICalendarItem> ();

			return calendarItemListSortedByReminderTime;
		}
	}
}
