/*
 * Holds the app's theme settings as one shared instance and loads them from the application
 * settings when it is created. Each settable property first writes the new value to the settings
 * store and then updates its field through SetProperty, keeping stored and in-memory values in
 * step. Enum values are stored as their int, and colors are stored as their Value, which
 * GetColorSetting turns back into an XColor. Getter methods map the black or white choices to
 * concrete colors. GetBackgroundPictureResource builds a picture resource name from the chosen
 * picture type and the nearest supported aspect ratio.
 */
using System;
using System.Globalization;
using System.Linq;
using XCalendarApp.Common.ApplicationThemes;
using XCalendarApp.Common.Colors;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Platform;
using XCalendarApp.Common.Resources;
using XCalendarApp.Common.Settings;
using XCalendarApp.Native.ViewModels.Common;
using XCalendarApp.Native.ViewModels.Colors;
using XCalendarApp.Common.Extensions;

namespace XCalendarApp.Native.ViewModels.Themes
{
    public class ThemeController : BindableBase
    {
        /// <summary>
        /// Created together with the class, and the constructor is private, so this is the only
        /// instance. FilterVM reads theme colors through it.
        /// </summary>
        public static ThemeController Instance = new ThemeController();

        /// <summary>
        /// Candidate width-to-height ratios; GetRatioString picks the one nearest the actual size.
        /// </summary>
        double[] supportedFactors = { 1.5, 1.78, 0.67, 0.56 };

        ApplicationThemeType applicationThemeType;
        BackgroundPictureType backgroudPictureType;
        ThemeColorBlackWhite headerTextColor;
        ThemeColorBlackWhite appointmentTextColor;
        ThemeColorBlackWhite chromeTextColor;
        XColor backgroundColor;
        XColor chromeBackgroundColor;
        bool chromeBackgroundColorTransparant;
        XColor signalColor;
        private bool showDayLines;

        private ThemeController()
        {
            Load();
        }

        /// <summary>
        /// The disabled variants differ from these only in the first constructor component, which
        /// is 222 - 125 = 97 instead of 222.
        /// </summary>
        public static XColor XColorDark = new XColor(222, 0, 0, 0);
        public static XColor XColorLight = new XColor(222, 255, 255, 255);
        public static XColor XColorDarkDisabled = new XColor(222 - 125, 0, 0, 0);
        public static XColor XColorLightDisabled = new XColor(222 - 125, 255, 255, 255);

        /// <summary>
        /// Reads every setting with its default, such as the Light theme, no background picture and
        /// black header text. It assigns the backing fields directly without going through
        /// SetProperty, and calling it again rereads the stored values.
        /// </summary>
        public void Load()
        {
            applicationThemeType = ApplicationSettings.Instance.GetSetting("ApplicationThemeType", ApplicationThemeType.Light);
            backgroudPictureType = ApplicationSettings.Instance.GetSetting("BackgroundPictureType", BackgroundPictureType.None);

            headerTextColor = ApplicationSettings.Instance.GetSetting("HeaderTextColor", ThemeColorBlackWhite.Black);
            appointmentTextColor = ApplicationSettings.Instance.GetSetting("AppointmentTextColor", ThemeColorBlackWhite.White);
            chromeTextColor = ApplicationSettings.Instance.GetSetting("ChromeTextColor", ThemeColorBlackWhite.Black);
            
            backgroundColor = GetColorSetting("BackgroundColor", XColors.WhiteSmoke);
            chromeBackgroundColor = GetColorSetting("ChromeBackgroundColor", XColors.White);
            chromeBackgroundColorTransparant = ApplicationSettings.Instance.GetSetting("ChromeBackgroundColorTransparant", false);
            signalColor = GetColorSetting("SignalColor", XColors.Red);

            // Defaults to true only when the device form factor is Phone.
            showDayLines = ApplicationSettings.Instance.GetSetting("ShowDayLines", DeviceInfo.FormFactor == XCalendarApp.Common.Platform.FormFactorType.Phone);
        }

        public ApplicationThemeType ApplicationThemeType
        {
            get { return applicationThemeType; }
            set { 
                // Persisted as the enum's int value, which Load reads back using an enum default.
                // The other enum setters follow the same pattern.
                ApplicationSettings.Instance.SetSetting("ApplicationThemeType", (int)value);
                SetProperty(ref applicationThemeType, value);
            }
        }

        public BackgroundPictureType BackgroundPictureType
        {
            get { return backgroudPictureType; }
            set
            {
                ApplicationSettings.Instance.SetSetting("BackgroundPictureType", (int)value);
                SetProperty(ref backgroudPictureType, value);
            }
        }

        public ThemeColorBlackWhite HeaderTextColor
        {
            get { return headerTextColor; }
            set
            {
                ApplicationSettings.Instance.SetSetting("HeaderTextColor", (int)value);
                SetProperty(ref headerTextColor, value);
            }
        }

        internal ThemeColorBlackWhite AppointmentTextColor
        {
            get { return appointmentTextColor; }
            set
            {
                ApplicationSettings.Instance.SetSetting("AppointmentTextColor", (int)value);
                SetProperty(ref appointmentTextColor, value);
            }
        }

        internal ThemeColorBlackWhite ChromeTextColor
        {
            get { return chromeTextColor; }
            set
            {
                ApplicationSettings.Instance.SetSetting("ChromeTextColor", (int)value);
                SetProperty(ref chromeTextColor, value);
            }
        }

        internal XColor BackgroundColor
        {
            get { return backgroundColor; }
            set
            {
                SetColorSetting("BackgroundColor", value);
                SetProperty(ref backgroundColor, value);
            }
        }

        internal XColor ChromeBackgroundColor
        {
            get { return chromeBackgroundColor; }
            set
            {
                SetColorSetting("ChromeBackgroundColor", value);
                SetProperty(ref chromeBackgroundColor, value);
            }
        }

        internal bool ChromeBackgroundColorTransparant
        {
            get { return chromeBackgroundColorTransparant; }
            set
            {
                ApplicationSettings.Instance.SetSetting("ChromeBackgroundColorTransparant", value);
                SetProperty(ref chromeBackgroundColorTransparant, value);
            }
        }

        /// <summary>
        /// Computed on each read from the stored chrome color and the transparency flag, so it has
        /// no backing field of its own.
        /// </summary>
        public XColor ChromeTransparentBackgroundColor { get { return MakeChromeBackgroundTransparent(chromeBackgroundColor, chromeBackgroundColorTransparant); } }

        public static XColor MakeChromeBackgroundTransparent(XColor color, bool transparant)
        {
            // When the flag is set, the color is returned with alpha 207 out of 255. Otherwise it
            // is returned unchanged.
            return transparant ? color.WithAlpha((byte)207) : color;
        }

        public static XColor MakeDarkLightColor(ThemeColorBlackWhite darkLight)
        {
            return darkLight == ThemeColorBlackWhite.Black ? ThemeController.XColorDark : ThemeController.XColorLight;
        }

        /// <summary>
        /// Returns the same stored signal color as SignalColor and has no setter.
        /// </summary>
        internal XColor ChromeSignalBackgroundColor
        {
            get { return signalColor; }
        }

        internal XColor SignalColor
        {
            get { return signalColor; }
            set
            {
                SetColorSetting("SignalColor", value);
                SetProperty(ref signalColor, value);
            }
        }

        public bool ShowDayLines
        {
            get { return showDayLines; }
            set
            {
                ApplicationSettings.Instance.SetSetting("ShowDayLines", value);
                SetProperty(ref showDayLines, value);
            }
        }

        /// <summary>
        /// Passes the default color's Value as the fallback, so a missing setting yields a color
        /// with the default's value.
        /// </summary>
        static XColor GetColorSetting(string v, XColor xColor)
        {
            return new XColor(ApplicationSettings.Instance.GetSetting(v, xColor.Value));
        }

        static void SetColorSetting(string v, XColor xColor)
        {
            ApplicationSettings.Instance.SetSetting(v, xColor.Value);
        }


        #region 3 differences with different color formats

        /// <summary>
        /// The three text color getters differ. Header text uses XColorDark for black but plain
        /// white otherwise. Appointment text uses plain black and white. Chrome text uses both
        /// XColorDark and XColorLight.
        /// </summary>
        public XColor GetHeaderTextXColor()
        {
            return HeaderTextColor == ThemeColorBlackWhite.Black ? ThemeController.XColorDark : XColors.White;
        }

        public XColor GetSignalColor()
        {
            return (SignalColor);
        }

        public XColor GetAppointmentTextColor()
        {
            return (AppointmentTextColor == ThemeColorBlackWhite.Black ? XColors.Black : XColors.White);
        }

        public XColor GetChromeTextColor()
        {
            return (ChromeTextColor == ThemeColorBlackWhite.Black ? ThemeController.XColorDark : ThemeController.XColorLight);
        }

        /// <summary>
        /// Makes the same choice as GetChromeTextColor but uses the disabled constants.
        /// </summary>
        public XColor GetDisabledChromeTextColor()
        {
            return (ChromeTextColor == ThemeColorBlackWhite.Black ? ThemeController.XColorDarkDisabled : ThemeController.XColorLightDisabled);
        }

        #endregion


        /// <summary>
        /// Returns null when either size is zero or no picture is chosen. For example, 1920 by 1080
        /// gives a ratio near 1.778, which maps to the nearest factor 1.78, producing "bg_" plus
        /// the lowercased picture type name and "_1_78".
        /// </summary>
        public string GetBackgroundPictureResource(double width, double height)
        {
            var ratio = GetRatioString(width, height);
            if (ratio == null)
                return null;
            return GetBackgroundResourceString(BackgroundPictureType, ratio);
        }

        string GetBackgroundResourceString(BackgroundPictureType bgp, string ratio)
        {
            if (bgp == BackgroundPictureType.None)
                return null;
            // The ratio's decimal point is replaced with an underscore, so "0.56" becomes "0_56".
            var resource = "bg_" + bgp.ToString().ToLowerInvariant() + "_" + ratio.Replace(".", "_");
            return resource;
        }

        string GetRatioString(double width, double height)
        {
            // Guards the division below; a zero size gives no ratio and therefore no picture.
            if (width == 0 || height == 0)
                return null;

            double factor = width / height;

            // Sorts the candidates by their distance from the actual ratio. OrderBy is stable, so
            // on a tie the earlier entry in supportedFactors wins. For 1080 by 1920 the ratio is
            // 0.5625, which is closest to 0.56.
            var factors = from f in supportedFactors
                          orderby Math.Abs(f - factor)
                          select f;
            var usedFactor = factors.First();
            // Invariant culture keeps a point as the decimal separator regardless of the user's
            // locale.
            var usedFactorString=usedFactor.ToString("0.00", CultureInfo.InvariantCulture);
            return usedFactorString;
        }
   }
}
