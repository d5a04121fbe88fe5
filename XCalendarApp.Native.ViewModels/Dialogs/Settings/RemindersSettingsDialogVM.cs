/*
 * Backs the reminders dialog with three pickers: birthday reminder, default appointment reminder
 * and default whole-day reminder. Each is a list of TimeSettingVM built lazily. The constructor
 * preselects the entry whose Minutes equals the stored setting. Each setter writes back only on
 * change, and only the birthday change also requests a scheduling update.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using XCalendarApp.ApplicationControl;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.Launching;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Settings;
using XCalendarApp.Native.ViewModels.Common;

namespace XCalendarApp.Native.ViewModels.Dialogs.Settings
{
	public class RemindersSettingsDialogVM : DialogVMBase
	{
		public RemindersSettingsDialogVM()
		{
			Title = Localizer.GetString("Reminders");

			var settings = ApplicationSettings.Instance;
			// Backing fields are set directly so the setters do not write back at startup; First
			// throws if a stored value matches no entry in its list.
			selectedBirthdayReminders = BirthdayReminders.First(r => r.Minutes == settings.BirthdayReminderInMinutes);
			selectedDefaultReminderTime = DefaultReminderTimes.First(r => r.Minutes == settings.DefaultAppointmentReminderInMinutes);
			selectedDefaultReminderWholeDay = DefaultReminderWholeDays.First(r => r.Minutes == settings.DefaultWholeDayAppointmentReminderInMinutes);
		}

		private List<TimeSettingVM> birthdayReminders;
		public List<TimeSettingVM> BirthdayReminders
		{
			get
			{
				if (birthdayReminders == null)
				{
					List<TimeSettingVM> values = new List<TimeSettingVM>();

					// An entry with null Minutes matches a null stored BirthdayReminderInMinutes,
					// so a missing value can still be preselected.
					values.Add(new TimeSettingVM(null));
					values.Add(new TimeSettingVM(0));
					// Minutes are written as hours times 60, for example 6 * 60 = 360.
					values.Add(new TimeSettingVM(6 * 60));
					values.Add(new TimeSettingVM(9 * 60));
					values.Add(new TimeSettingVM(12 * 60));
					values.Add(new TimeSettingVM(15 * 60));
					values.Add(new TimeSettingVM(30 * 60));

					birthdayReminders = values;
				}
				return birthdayReminders;
			}
		}

		private List<TimeSettingVM> defaultReminderTimes;
		public List<TimeSettingVM> DefaultReminderTimes
		{
			get
			{
				if (defaultReminderTimes == null)
				{
					// Each list gets its own GetAppointmentReminderOptions call and its own cache
					// field, kept apart from the whole-day list.
					defaultReminderTimes = TimeSettingVM.GetAppointmentReminderOptions();
				}
				return defaultReminderTimes;
			}
		}

		private List<TimeSettingVM> defaultReminderWholeDays;
		public List<TimeSettingVM> DefaultReminderWholeDays
		{
			get
			{
				if (defaultReminderWholeDays == null)
				{
					defaultReminderWholeDays = TimeSettingVM.GetAppointmentReminderOptions();
				}
				return defaultReminderWholeDays;
			}
		}

		public void OnNotificationSettingsCommand()
		{
			XDependencyService.Get<IXAppLauncher>().OpenNotificationSettings();
		}

		private TimeSettingVM selectedBirthdayReminders;
		public TimeSettingVM SelectedBirthdayReminders
		{
			get
			{
				return selectedBirthdayReminders;
			}
			set
			{
				selectedBirthdayReminders = value;
				var settings = ApplicationSettings.Instance;
				// The nullable comparison treats null and null as equal, so reselecting the null
				// entry does not write again.
				if (settings.BirthdayReminderInMinutes != value.Minutes)
				{
					settings.BirthdayReminderInMinutes = value.Minutes;
					// Only the birthday reminder change reschedules here; the two default reminder
					// setters below only store their values.
					CalendarApplication.Instance.ScheduleManager.UpdateSchedulingNoWait();
				}
			}
		}

		private TimeSettingVM selectedDefaultReminderTime = default;

		public TimeSettingVM SelectedDefaultReminderTime
		{
			get
			{
				return selectedDefaultReminderTime;
			}
			set
			{
				selectedDefaultReminderTime = value;
				var settings = ApplicationSettings.Instance;
				if (settings.DefaultAppointmentReminderInMinutes != value.Minutes)
				{
					settings.DefaultAppointmentReminderInMinutes = value.Minutes;
				}
			}
		}

		private TimeSettingVM selectedDefaultReminderWholeDay = default;

		public TimeSettingVM SelectedDefaultReminderWholeDay
		{
			get
			{
				return selectedDefaultReminderWholeDay;
			}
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
	}
}
