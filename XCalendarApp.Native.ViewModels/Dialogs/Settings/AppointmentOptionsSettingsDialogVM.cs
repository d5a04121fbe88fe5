/*
 * Backs the appointment options dialog by reading the stored default calendar, default appointment
 * length and navigation app preference. Each selection property writes the user's choice back to
 * ApplicationSettings or to the IXLocation service, but only when it differs from the stored
 * value. The option lists are built lazily on first get and then cached in fields. Because of
 * that, the constructor's lookup in DefaultAppointmentLengths is what first builds that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.Launching;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Locations;
using XCalendarApp.Common.Settings;
using XCalendarApp.Model.Settings;
using XCalendarApp.Native.ViewModels.Common;
using XCalendarApp.Native.ViewModels.Views.AppointmentView;

namespace XCalendarApp.Native.ViewModels.Dialogs.Settings
{
	public class AppointmentOptionsSettingsDialogVM : DialogVMBase
	{
		/// <summary>
		/// Location service resolved once in the constructor; it supplies the navigation app
		/// options and holds the current preference.
		/// </summary>
		private IXLocation XLocation;

		public AppointmentOptionsSettingsDialogVM()
		{
			XLocation = XDependencyService.Get<IXLocation>();

			Title = Localizer.GetString("AppointmentOptions");

			var settings = ApplicationSettings.Instance;

			var defautlCalendarId = settings.DefaultCalendarID;
			DefaultCalendarItemssource = AppointmentDetailsVM.GetAddNewCalendars(addDontSet: true);
			// The match must run before the null is inserted, because the lambda reads c.Calendar
			// and would throw on a null entry.
			SelectedDefaultCalendar = DefaultCalendarItemssource.FirstOrDefault(c => c.Calendar.ProviderCalendarID == defautlCalendarId);
			// The null at index 0 gives the picker an entry that, through the setter, stores a
			// null DefaultCalendarID.
			DefaultCalendarItemssource.Insert(0, null);

			// Assigns the backing field rather than the property so opening the dialog writes
			// nothing back; First throws if the stored length is not one of the fourteen listed
			// values, for example a stored 50.
			selectedDefaultAppointmentLength = DefaultAppointmentLengths.First(r => r.Minutes == settings.DefaultAppointmentLengthInMinutes);
		}

		public override void OnBackCommand()
		{
			CloseDialog();
		}

		public List<CalendarVM> DefaultCalendarItemssource
		{
			get;
			set;
		}

		private CalendarVM selectedDefaultCalendar = null;
		public CalendarVM SelectedDefaultCalendar
		{
			get
			{
				return selectedDefaultCalendar;
			}
			set
			{
				selectedDefaultCalendar = value;
				var settings = ApplicationSettings.Instance;
				// A null selection, or one without a Calendar, yields a null id, which then clears
				// the stored default.
				var id = value?.Calendar?.ProviderCalendarID;
				if (id != settings.DefaultCalendarID)
				{
					settings.DefaultCalendarID = id;
				}
			}
		}

		private List<NavigationAppVM> navigationApps;
		public List<NavigationAppVM> NavigationApps
		{
			get
			{
				if (navigationApps == null)
				{
					navigationApps = XLocation.GetPreferenceOptions().Select(o => new NavigationAppVM { LocationAppPreference = o }).ToList();
				}
				return navigationApps;
			}
		}

		public NavigationAppVM SelectedNavigationApp
		{
			get
			{
				// Not cached; each get finds the entry matching the service's current preference,
				// and Single throws if there are zero or several matches.
				return NavigationApps.Single(a => a.LocationAppPreference == XLocation.Preference);
			}
			set
			{
				if (XLocation.Preference != value.LocationAppPreference)
				{
					XLocation.Preference = value.LocationAppPreference;
				}
			}
		}

		public class NavigationAppVM
		{
			public LocationPreference LocationAppPreference { get; set; }

			/// <summary>
			/// Lets a picker that displays items via ToString show the enum member name.
			/// </summary>
			public override string ToString()
			{
				return LocationAppPreference.ToString();
			}
		}

		private List<TimeSettingVM> defaultAppointmentLengths;
		public List<TimeSettingVM> DefaultAppointmentLengths
		{
			get
			{
				// Values are minutes, from 5 up to 480 (eight hours); Minutes is compared against
				// the stored int and read through .Value in the setter.
				if (defaultAppointmentLengths == null)
				{
					List<TimeSettingVM> values = new List<TimeSettingVM>();

					values.Add(new TimeSettingVM(5));
					values.Add(new TimeSettingVM(10));
					values.Add(new TimeSettingVM(15));
					values.Add(new TimeSettingVM(20));
					values.Add(new TimeSettingVM(25));
					values.Add(new TimeSettingVM(30));
					values.Add(new TimeSettingVM(45));
					values.Add(new TimeSettingVM(60));
					values.Add(new TimeSettingVM(75));
					values.Add(new TimeSettingVM(90));
					values.Add(new TimeSettingVM(120));
					values.Add(new TimeSettingVM(240));
					values.Add(new TimeSettingVM(360));
					values.Add(new TimeSettingVM(480));

					defaultAppointmentLengths = values;
				}
				return defaultAppointmentLengths;
			}
		}
		private TimeSettingVM selectedDefaultAppointmentLength = default;

		public TimeSettingVM SelectedDefaultAppointmentLength
		{
			get
			{
				return selectedDefaultAppointmentLength;
			}
			set
			{
				selectedDefaultAppointmentLength = value;
				var settings = ApplicationSettings.Instance;
				// Minutes is nullable here, but every entry in DefaultAppointmentLengths has a
				// value, so .Value below does not fail for these items.
				if (settings.DefaultAppointmentLengthInMinutes != value.Minutes)
				{
					settings.DefaultAppointmentLengthInMinutes = value.Minutes.Value;
				}
			}
		}

		public bool Suggestions
		{
			get
			{
				return ApplicationSettings.Instance.Suggestions;
			}
			set
			{
				// Writing only on change avoids a redundant settings save when the view sets the
				// same value back.
				if (value != ApplicationSettings.Instance.Suggestions)
				{
					ApplicationSettings.Instance.Suggestions = value;
				}
			}
		}
	}
}
