/*
 * Backs the appointment-options dialog, where each setting property reads its value from shared
 * settings or from the location service and writes back only when the chosen value differs. The
 * constructor builds the default-calendar choices and selects the stored one, then picks the
 * stored appointment length from a fixed list of durations. Navigation-app choices are built
 * lazily. The selected one is derived from the service's current preference on each read rather
 * than kept locally.
 */
using BraneLin.Apps.Common.DependencyServices;
using PrideTia.Apps.ViewModels.Dialogs;
using System.Linq;
using XCalendarApp.Common.Locations;
using XCalendarApp.Common.Settings;
using XCalendarApp.Model.Data;
using XCalendarApp.Queries.Model;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Views.AppointmentView;

namespace XCalendarApp.ViewModels.Dialogs.Settings
{
    public class AppointmentOptionsSettingsDialogVM : DialogVMBase
    {
        /// <summary>
        /// Resolved once per dialog; it supplies both the navigation-app options and the current
        /// preference.
        /// </summary>
        private ILocation XLocation = XDependencyService.Get<ILocation>();

        public AppointmentOptionsSettingsDialogVM()
        {
            Title = Localizer.GetString("AppointmentOptions");

            var settings = ApplicationSettings.Instance;

            //Calendars
            string? defautlCalendarId = settings.DefaultCalendarID;
            DefaultCalendarItemssource = AppointmentDetailsVM.GetAddNewCalendars(true);
            // Assigning through the property runs its setter, so a stored ID that matches no
            // calendar yields null and clears DefaultCalendarID. The null entry is inserted only
            // after this lookup, so the lambda never sees it.
            SelectedDefaultCalendar = DefaultCalendarItemssource.FirstOrDefault(c => c.Calendar.ProviderCalendarID == defautlCalendarId);
            //Add an empty choice
            DefaultCalendarItemssource.Insert(0, null);

            //Appointment Length
            selectedDefaultAppointmentLength = DefaultAppointmentLengths.First(r => r.Minutes == settings.DefaultAppointmentLengthInMinutes);
        }

        public override void OnBackCommand()
        {
            CloseDialog();
        }

        public List<CalendarVM> DefaultCalendarItemssource { get; set; }

        private CalendarVM selectedDefaultCalendar;
        public CalendarVM SelectedDefaultCalendar
        {
            get { return selectedDefaultCalendar; }
            set 
            { 
                selectedDefaultCalendar = value;
                var settings = ApplicationSettings.Instance;
                // Choosing the null entry gives a null ID, which clears the default calendar.
                string? defaultCalendarId = value?.Calendar?.ProviderCalendarID;
                if (defaultCalendarId != settings.DefaultCalendarID)
                {
                    settings.DefaultCalendarID = defaultCalendarId;
                }
            }
        }

        public class NavigationAppVM
        {
            public LocationPreference LocationAppPreference { get; set; }

            public override string ToString()
            {
                return LocationAppPreference.ToString();
            }
        }

        private List<NavigationAppVM> navigationApps;

        public List<NavigationAppVM> NavigationApps
        {
            get
            {
                // Built on first access and then cached; each option is wrapped so that ToString
                // supplies its display text.
                navigationApps ??= XLocation.GetPreferenceOptions().Select(o => new NavigationAppVM() { LocationAppPreference = o }).ToList();

                return navigationApps;
            }
        }

        public NavigationAppVM SelectedNavigationApp
        {
            get
            {
                // Single throws unless exactly one option equals the current preference.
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

        #region DefaultAppointmentLengths

        private List<TimeSettingVM> defaultAppointmentLengths;

        public List<TimeSettingVM> DefaultAppointmentLengths
        {
            get
            {
                defaultAppointmentLengths ??=
                [
                    new TimeSettingVM(5),
                    new TimeSettingVM(10),
                    new TimeSettingVM(15),
                    new TimeSettingVM(20),
                    new TimeSettingVM(25),
                    new TimeSettingVM(30),
                    new TimeSettingVM(45),
                    new TimeSettingVM(60),
                    new TimeSettingVM(75),
                    new TimeSettingVM(90),
                    new TimeSettingVM(120),
                    new TimeSettingVM(240),
                    new TimeSettingVM(360),
                    new TimeSettingVM(480),
                ];

                return defaultAppointmentLengths;
            }
        }

        /// <summary>
        /// The constructor sets this field directly and bypasses the setter, so opening the dialog
        /// writes nothing back. The stored length must match one listed entry, or the constructor's
        /// First call throws.
        /// </summary>
        private TimeSettingVM selectedDefaultAppointmentLength;
        public TimeSettingVM SelectedDefaultAppointmentLength
        {
            get => selectedDefaultAppointmentLength;
            set
            {
                selectedDefaultAppointmentLength = value;
                var settings = ApplicationSettings.Instance;
                int lengthInMin = settings.DefaultAppointmentLengthInMinutes;
                // Minutes is nullable, so this comparison is lifted and the write unwraps it with
                // Value.
                if (lengthInMin != value.Minutes)
                {
                    settings.DefaultAppointmentLengthInMinutes = value.Minutes.Value;
                }
            }
        }

        #endregion

        public bool Suggestions
        {
            get
            {
                return ApplicationSettings.Instance.Suggestions;
            }
            set
            {
                // There is no local state: both accessors go straight to the shared settings
                // instance.
                if(value != ApplicationSettings.Instance.Suggestions)
                {
                    ApplicationSettings.Instance.Suggestions = value;
                }
            }
        }

    }
}
