/*
 * Exposes two week-view preferences that are read from and written to the shared application
 * settings under fixed keys, through one lazily created instance.
 */
using XCalendarApp.Common.Platform;
using XCalendarApp.Common.Settings;

namespace XCalendarApp.Native.ViewModels.Views.WeekView.Settings
{
    public class WeekViewSettings
    {
        private static WeekViewSettings _instance;
        public static WeekViewSettings Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new WeekViewSettings();
                }
                return _instance;
            }
        }

        private ApplicationSettings _applicationSettings;

        public WeekViewSettings()
        {
            _applicationSettings = ApplicationSettings.Instance;
        }

        public WeekViewType DefaultWeekViewType
        {
            get
            {
                // With nothing stored, Windows devices default to Columns8 and every other OS type
                // to ColumnsWithSubRows.
                return _applicationSettings.GetSetting("DefaultWeekViewType",
                        DeviceInfo.GetOSType() == OSType.Windows
                            ? WeekViewType.Columns8
                            : WeekViewType.ColumnsWithSubRows);
            }
            set
            {
                // Stored as the enum's integer value.
                _applicationSettings.SetSetting("DefaultWeekViewType", (int) value);
            }
        }
        
        public bool DefaultWeekViewSelected
        {
            get
            {
                // Defaults to false when no value is stored.
                return _applicationSettings.GetSetting("DefaultWeekViewSelected", false);
            }
            set
            {
                _applicationSettings.SetSetting("DefaultWeekViewSelected", value);
            }
        }
    }
}
