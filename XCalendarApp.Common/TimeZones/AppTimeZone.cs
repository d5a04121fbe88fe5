/*
 * Keeps the app-wide time zone choice as a lazily created single instance. On first use it reads
 * two settings: whether to follow the device zone (default true) and a default zone id (default
 * the system zone's id). It resolves the default zone, then picks `Current` from them. The two
 * property setters write straight back to settings. `Current` is what `AppDateTime` and
 * `TZDateTime` read on every conversion.
 */
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.TimeZones;


namespace XCalendarApp.Common.Timezones.DateTimes
{
	public class AppTimeZone
	{
		private static AppTimeZone instance;

		//
		//  We are using a singleton pattern here.
		//
		public static AppTimeZone Instance
		{
			get 
			{
				if (instance == null)
				{
					instance = new AppTimeZone();
				}
				return instance;
			}
		}

		bool useDeviceTimeZone;
		XTimeZone defaultTimeZone;

        public XTimeZone Current { get; private set; }
        public short CurrentId { get { return Current.DallaLinId; } }


		private AppTimeZone()
		{
			useDeviceTimeZone = ApplicationSettings.Instance.GetSetting("UseDeviceTimeZone", true);
            // The device zone's id is only the fallback, used when no setting is stored.
            short defaultTimeZoneId = ApplicationSettings.Instance.GetSetting("DefaultTimeZone", TimeZoneHelper.Instance.GetSystemTimeZone().DallaLinId);

			// This information (the default time zone) may be query often
            this.DefaultTimeZone = TimeZoneHelper.Instance.GetTimeZone(defaultTimeZoneId);

			// Use the time zone that correspond the this setting
			this.Current = this.GetPreferredTimeZone();
		}


        /// <summary>
        /// The only way `Current` changes. Setting `UseDeviceTimeZone` or `DefaultTimeZone` saves
        /// the choice but leaves `Current` unchanged until this is called, for example with
        /// `GetPreferredTimeZone()`.
        /// </summary>
        public void SetAppTimeZone(XTimeZone newAppTimeZone)
        {
            this.Current = newAppTimeZone;
        }


		/// <summary>
		/// Get current time zone depending on the setting
		/// </summary>
		/// <returns></returns>
		public XTimeZone GetPreferredTimeZone()
		{
			if (UseDeviceTimeZone)
			{
				return TimeZoneHelper.Instance.GetSystemTimeZone();
			}
			else
			{
				return DefaultTimeZone;
			}
		}

		///////////////////////////////////////////
		//  Properties
		///////////////////////////////////////////
		public bool UseDeviceTimeZone
		{
			get { return  useDeviceTimeZone; }
            set
            { 
				useDeviceTimeZone = value; 
				ApplicationSettings.Instance.SetSetting("UseDeviceTimeZone", value); 
			}
		}

		public XTimeZone DefaultTimeZone
		{
			get {
                
                return defaultTimeZone;
			}
			set
            {
                {
                    defaultTimeZone = value;
                    ApplicationSettings.Instance.SetSetting("DefaultTimeZone", value.DallaLinId);
                }
			}
		}
	}
}
