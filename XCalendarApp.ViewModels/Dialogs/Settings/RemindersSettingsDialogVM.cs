/*
 * View model for the reminders settings dialog. It offers lists of minute options, and the
 * constructor preselects the entries that match the stored values in the shared
 * ApplicationSettings instance. Each selection setter writes the new value back to those settings
 * only when it differs. Changes to the birthday reminder and to notification sensitivity also ask
 * ScheduleManager to reschedule, without waiting. Changes to the two default appointment reminders
 * do not.
 */
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Launching;
using PrideTia.Apps.ViewModels.Dialogs;
using XCalendarApp.ApplicationControl.ApplicationServices;
using XCalendarApp.Common.Settings;
using XCalendarApp.ViewModels.Common;
using System.Collections.Generic;
using System.Linq;

namespace XCalendarApp.ViewModels.Dialogs.Settings
{
	public class RemindersSettingsDialogVM : DialogVMBase
	{
		List<TimeSettingVM>? birthdayReminders;
		List<TimeSettingVM>? defaultReminderTimes;
		List<TimeSettingVM>? defaultReminderWholeDays;

		public List<TimeSettingVM> BirthdayReminders
		{
			// The list is built once, on first read. Values are minutes before the event, so 6 *
			// 60 gives 360, six hours.
			get => birthdayReminders ??= new()
			{
				new(default), //disabled
				new(0),
				new(6 * 60),
				new(9 * 60),
				new(12 * 60),
				new(15 * 60),
				new(30 * 60),
			};
		}


		public List<TimeSettingVM> DefaultReminderTimes
		{
			// Filled on first read, then reused for every later lookup and binding.
			get => defaultReminderTimes ??= TimeSettingVM.GetAppointmentReminderOptions();
		}


		public List<TimeSettingVM> DefaultReminderWholeDays
		{
			get => defaultReminderWholeDays ??= TimeSettingVM.GetAppointmentReminderOptions();
		}


		TimeSettingVM selectedBirthdayReminders;
		public TimeSettingVM SelectedBirthdayReminders
		{
			get => selectedBirthdayReminders;
			set
			{
				selectedBirthdayReminders = value;

				var settings = ApplicationSettings.Instance;
				// The comparison skips the settings write and the rescheduling when a binding sets
				// the value that is already stored.
				if (settings.BirthdayReminderInMinutes != value.Minutes)
				{
					settings.BirthdayReminderInMinutes = value.Minutes;
					// The call does not wait, so the setter returns before rescheduling finishes.
					XDependencyService.Get<ScheduleManager>().UpdateSchedulingNoWait();
				}
			}
		}


		TimeSettingVM selectedDefaultReminderTime;
		public TimeSettingVM SelectedDefaultReminderTime
		{
			get => selectedDefaultReminderTime;
			set
			{
				selectedDefaultReminderTime = value;

				var settings = ApplicationSettings.Instance;
				// Unlike the birthday setter, this setter requests no rescheduling.
				if (settings.DefaultAppointmentReminderInMinutes != value.Minutes)
				{
					settings.DefaultAppointmentReminderInMinutes = value.Minutes;
				}
			}
		}


		TimeSettingVM selectedDefaultReminderWholeDay;
		public TimeSettingVM SelectedDefaultReminderWholeDay
		{
			get => selectedDefaultReminderWholeDay;
			set
			{
				selectedDefaultReminderWholeDay = value;

				var settings = ApplicationSettings.Instance;
				if (settings.DefaultWholeDayAppointmentReminderInMinutes != value.Minutes)
				{
					settings.DefaultWholeDayAppointmentReminderInMinutes = value.Minutes;
				}
			}
		}

		public RemindersSettingsDialogVM()
		{
			Title = Localizer.GetString("Reminders");

			var settings = ApplicationSettings.Instance;
			// First throws if a stored value matches no option. Assigning the backing fields, and
			// not the properties, keeps the setters from writing settings or rescheduling while
			// the dialog opens.
			selectedBirthdayReminders = BirthdayReminders.First(r => r.Minutes == settings.BirthdayReminderInMinutes);
			selectedDefaultReminderTime = DefaultReminderTimes.First(r => r.Minutes == settings.DefaultAppointmentReminderInMinutes);
			selectedDefaultReminderWholeDay = DefaultReminderWholeDays.First(r => r.Minutes == settings.DefaultWholeDayAppointmentReminderInMinutes);

			_notificationDataIsSensitive = settings.NotificationDataIsSensitive;
		}


		bool _notificationDataIsSensitive;
		public bool NotificationDataIsSensitive
		{
			get => _notificationDataIsSensitive;
			set
			{
				_notificationDataIsSensitive = value;

				var settings = ApplicationSettings.Instance;
				if (settings.NotificationDataIsSensitive != value)
				{
					settings.NotificationDataIsSensitive = value;
					XDependencyService.Get<ScheduleManager>().UpdateSchedulingNoWait();
				}
			}
		}


		public void OnNotificationSettingsCommand()
		{
			XDependencyService.Get<IAppLauncher>().OpenNotificationSettings();
		}
	}
}
