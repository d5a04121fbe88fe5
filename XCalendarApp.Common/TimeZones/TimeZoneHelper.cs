namespace XCalendarApp.Common.TimeZones
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using XCalendarApp.Common.DependencyServices;
    using XCalendarApp.Common.ExceptionHandling;
    using XCalendarApp.Common.Extensions;
    using XCalendarApp.Common.Localization;
    using XCalendarApp.Common.Timezones;

    /// <summary>
    /// Singleton that loads the zone mapping table and finds zones by DallaLin, Windows or Olson id.
    /// </summary>
    public class TimeZoneHelper
    {
        /// <summary>
        /// Static yet set by the constructor, so building a second instance replaces the helper
        /// used by every instance.
        /// </summary>
        private static IXTimeZoneHelper xHelper;

        private static Lazy<TimeZoneHelper> instance = new Lazy<TimeZoneHelper>(() => new TimeZoneHelper());

        private Dictionary<short, XTimeZone> lookupDallaLinId = new Dictionary<short, XTimeZone>();
        private Dictionary<string, XTimeZone> lookupWindowsId = new Dictionary<string, XTimeZone>();
        private Dictionary<string, XTimeZone> lookupOlsonId = new Dictionary<string, XTimeZone>();

        /// <summary>
        /// Gets the instance.
        /// </summary>
        public static TimeZoneHelper Instance
        {
            get
            {
                return instance.Value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeZoneHelper"/> class.
        /// </summary>
        public TimeZoneHelper()
        {
            // The dependency service must have IXTimeZoneHelper registered before Instance is
            // first read.
            xHelper = XDependencyService.Get<IXTimeZoneHelper>();

            foreach (var mapping in XTimeZone.Load())
            {
                // Mappings the platform cannot resolve to a TimeZoneInfo are dropped and will not
                // be found by any lookup.
                var xItem = xHelper.GetSystemTimeZoneInfo(mapping);

                // NOTE: there can be multiple timezones installed for the same zone.
                // E.g. for Russia there are 3 different TimeZoneInfo with
                // times (Moscow, Kaliningrad, ..)

                // E.g. in iOs TimeZone.GetSystemTimeZones().FindSystemTimeZoneById("tzone://Microsoft/Custom")
                // doesn't work too

                if (xItem != null)
                {
                    mapping.SystemTimeZoneInfo = xItem;
                    AddTimeZone(mapping);
                }
            }
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate, so the mapping table must hold unique DallaLin,
        /// Windows and Olson ids, or construction fails.
        /// </summary>
        protected void AddTimeZone(XTimeZone xTimeZoneMapper)
        {
            this.lookupDallaLinId.Add(xTimeZoneMapper.DallaLinId, xTimeZoneMapper);
            this.lookupWindowsId.Add(xTimeZoneMapper.WindowsTimeZoneId, xTimeZoneMapper);

            foreach (var olsonId in xTimeZoneMapper.OlsonTimeZones)
            {
                this.lookupOlsonId.Add(olsonId, xTimeZoneMapper);
            }
        }

        /// <summary>
        /// Converts time to another time zone
        /// </summary>
        /// <param name="dateTime">The time / DateTime.</param>
        /// <param name="sourceTimeZone">The source time zone.</param>
        /// <param name="destinationTimeZone">The destination time zone.</param>
        /// <returns>Converted Time</returns>
        public DateTime ConvertTime(DateTime dateTime, TimeZoneInfo sourceTimeZone, TimeZoneInfo destinationTimeZone)
        {
            // Local and Utc kinds are reset to Unspecified so results stay wall-clock values that are
            // not tied to the device zone or to UTC.
            var result =  xHelper.ConvertTime(dateTime, sourceTimeZone, destinationTimeZone);
            if (result.Kind != DateTimeKind.Unspecified)
            {
                result = result.SetKind(DateTimeKind.Unspecified);
            }

            return result;
        }

        public DateTime ConvertTimeToUtc(DateTime dateTime, TimeZoneInfo sourceTimeZone)
        {
            return xHelper.ConvertTimeToUtc(dateTime, sourceTimeZone);
        }

        public DateTime ConvertTimeFromUtc(DateTime dateTime, TimeZoneInfo destinationTimeZone)
        {
            var result = xHelper.ConvertTimeFromUtc(dateTime, destinationTimeZone);
            if (result.Kind != DateTimeKind.Unspecified)
            {
                result = result.SetKind(DateTimeKind.Unspecified);
            }

            return result;
        }

        /// <summary>
        /// Turns non-standard zone names seen in the wild into Olson ids; the match ignores case
        /// and outer whitespace.
        /// </summary>
        private string FixOlsonIds(string olsonTimezoneId)
        {
            // Unmatched input is returned unchanged and untrimmed, so the later Olson lookup needs
            // an exact match.
            switch (olsonTimezoneId.Trim().ToUpper())
            {
                // These fixed-offset names map to one representative zone; the daylight saving
                // rules come from that zone, not from the offset.
                case "+01:00": 
                    olsonTimezoneId = "Europe/Berlin"; 
                    break;

                case "+00:00": 
                    olsonTimezoneId = "Europe/London"; 
                    break;

                case "(GMT+09:30) CENTRAL TIME - ADELAIDE" : 
                    olsonTimezoneId = "Australia/Adelaide"; 
                    break;

                case "(UTC) DUBLIN, EDINBURGH, LISBON, LONDON":
                case "+01:00 LONDON":
                    olsonTimezoneId = "Europe/London"; 
                    break;

                case "-05:00 CENTRAL TIME (US & CANADA)": 
                    olsonTimezoneId = "America/Chicago"; 
                    break;

                case "EASTERN STANDARD TIME":
                case "(GMT-05:00) EASTERN TIME (US & CANADA)":
                case "(UTC-05:00) EASTERN TIME (US & CANADA)":
                    olsonTimezoneId = "America/New_York"; 
                    break;

                case "EUROPE_BERLIN":
                case "W. EUROPE STANDARD TIME":
                    olsonTimezoneId = "Europe/Berlin"; 
                    break;

                case "GMT-0500":
                    olsonTimezoneId = "America/New_York";
                    break;

                case "GMT-0700":
                    olsonTimezoneId = "America/Denver";
                    break;

                case "TZONE://MICROSOFT/UTC":
                    olsonTimezoneId = "UTC";
                    break;

                case "PARIS, MADRID":
                    olsonTimezoneId = "Europe/Paris";
                    break;

                case "GMT-1000":
                    olsonTimezoneId = "Pacific/Honolulu";
                    break;

                case "GMT-0800":
                    olsonTimezoneId = "Pacific/Pitcairn";
                    break;

                case "GMT-0600":
                    olsonTimezoneId = "America/Guatemala";
                    break;

                case "GMT-0400":
                    olsonTimezoneId = "America/La_Paz";
                    break;

                case "GMT-0300":
                    olsonTimezoneId = "America/Cayenne";
                    break;

                case "GMT+0100":
                    olsonTimezoneId = "Africa/Lagos";
                    break;

                case "GMT+0200":
                    olsonTimezoneId = "Africa/Johannesburg";
                    break;

                case "GMT+0300":
                    olsonTimezoneId = "Africa/Nairobi";
                    break;

                case "GMT+0800":
                    olsonTimezoneId = "Asia/Singapore";
                    break;

                case "GMT+0900":
                    olsonTimezoneId = "Asia/Tokyo";
                    break;

                case "GMT+1000":
                    olsonTimezoneId = "Pacific/Port_Moresby";
                    break;

                case "GMT+1100":
                    olsonTimezoneId = "Pacific/Guadalcanal";
                    break;
            }

            return olsonTimezoneId;
        }

        public XTimeZone GetSystemTimeZone()
        {
            var id = xHelper.GetLocalOlsonId();

            return GetTimeZone(id);
        }

        /// <summary>
        /// Gets the time zone.
        /// </summary>
        /// <param name="dallaLinId">The DallaLin ID.</param>
        /// <returns>A TimeZone</returns>
        public XTimeZone GetTimeZone(short dallaLinId)
        {
           // -1 is the DallaLinId that GetUnknownTimeZone uses, so it never hits the table.
           if (dallaLinId == -1)
            {
                return GetUnknownTimeZone("Unknown");
            }

            if (this.lookupDallaLinId.ContainsKey(dallaLinId))
            {
                return this.lookupDallaLinId[dallaLinId];
            }

            return GetUnknownTimeZone("Unknown");
        }

        public List<XTimeZone> GetAllTimezones()
        {
            // Enumerates the Windows table because it holds each mapping once, while the Olson
            // table can hold one mapping several times.
            return this.lookupWindowsId.Values.ToList();
        }

        /// <summary>
        /// Gets the time zone. If unknown it returns an unknown time zone for the given identifier.
        /// </summary>
        /// <param name="windowsORolsonTimeZoneId">The Windows or Olson time zone identifier.</param>
        /// <returns>A TimeZone</returns>
        public XTimeZone GetTimeZone(string windowsORolsonTimeZoneId)
        {
            if (string.IsNullOrEmpty(windowsORolsonTimeZoneId))
            {
                return GetUnknownTimeZone("Unknown");
            }

            // Windows ids are tried first and exactly; only when that fails is the id normalised
            // and treated as Olson.
            if (this.lookupWindowsId.ContainsKey(windowsORolsonTimeZoneId))
            {
                return this.lookupWindowsId[windowsORolsonTimeZoneId];
            }

            var olsonTimezoneId = FixOlsonIds(windowsORolsonTimeZoneId);
            if (this.lookupOlsonId.ContainsKey(olsonTimezoneId))
            {
                return this.lookupOlsonId[olsonTimezoneId];
            }

            // NOTE android might return tzone://Microsoft/Customized Time Zone`
            // this is NOT a valid time zone. Don't repport it.

            if (windowsORolsonTimeZoneId != "tzone://Microsoft/Custom" && windowsORolsonTimeZoneId != "Customized Time Zone")
            {
                GlobalExceptionHandler.HandleUnexpectedError("Unknown timezone: " + windowsORolsonTimeZoneId);
            }
            // The unknown zone keeps the id it was asked for, so callers can still show or store
            // it.
            return GetUnknownTimeZone(windowsORolsonTimeZoneId);
        }

        /// <summary>
        /// Returns a fresh object each time; it carries DallaLinId -1 and uses the device's local
        /// zone for conversions.
        /// </summary>
        private XTimeZone GetUnknownTimeZone(string id)
        {
            XTimeZone item = new XTimeZone();
            item.DallaLinId = -1;
            item.WindowsTimeZoneId = id;
            item.OlsonTimeZones = new string[] { id };
            item.Description = Localizer.GetString("Unknown");
            item.SystemTimeZoneInfo = TimeZoneInfo.Local;

            return item;
        }
    }
}
