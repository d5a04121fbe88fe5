/*
 * Keeps the app's theme choices in fields that mirror stored values in IAppSettings and exposes
 * them for binding. Load fills the fields from settings, falling back to defaults, and each setter
 * saves its value and then updates its field through SetProperty. The Get…Color helpers and
 * MakeDarkLightColor turn the stored black/white choices into concrete colours with fixed alpha
 * levels. GetBackgroundPictureResource combines the chosen picture type with the aspect ratio
 * nearest to a given width and height to build a resource name.
 */
using BraneLin.Apps.Common.ApplicationThemes;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Drawing;
using BraneLin.Apps.Common.Extensions;
using BraneLin.Apps.Common.Platform;
using BraneLin.Apps.Common.Settings;
using PrideTia.Apps.ViewModels.Colors;
using PrideTia.Apps.ViewModels.Common;
using System;
using System.Globalization;
using System.Linq;
using XCalendarApp.Common;

namespace XCalendarApp.ViewModels.Themes
{
    /// <summary>
    /// Singleton holding theme settings; every setter writes the setting before raising the change.
    /// </summary>
    public class ThemeController : BindableBase
    {
        private readonly IAppSettings _settings;

        /// <summary>
        /// Alpha 0xDE is 222 of 255, about 87% opaque, so these normal text colours are slightly
        /// translucent black or white.
        /// </summary>
        public static Color XColorDark = Color.FromArgb(0xDE, 0x00, 0x00, 0x00);
        public static Color XColorLight = Color.FromArgb(0xDE, 0xFF, 0xFF, 0xFF);
        /// <summary>
        /// The disabled variants use alpha 0x61, which is 97 of 255, about 38% opaque.
        /// </summary>
        public static Color XColorDarkDisabled = Color.FromArgb(0x61, 0x00, 0x00, 0x00);
        public static Color XColorLightDisabled = Color.FromArgb(0x61, 0xFF, 0xFF, 0xFF);
        /// <summary>
        /// Created on first use of the type and resolves IAppSettings at that point, so the
        /// dependency service must already be set up.
        /// </summary>
        public static ThemeController Instance = new ThemeController();

        /// <summary>
        /// Candidate width/height ratios of the background pictures, e.g. 1.78 for 16:9 and 0.56
        /// for 9:16.
        /// </summary>
        double[] supportedFactors = [1.5, 1.78, 0.67, 0.56];

        #region Private fields

        /// <summary>
        /// These backing fields change only through Load or the property setters; the getters
        /// return them without reading settings again.
        /// </summary>
        private ApplicationThemeType applicationThemeType;
        private BackgroundPictureType backgroudPictureType;
        private ColorBlackWhite headerTextColor;
        private ColorBlackWhite appointmentTextColor;
        private ColorBlackWhite chromeTextColor;
        private Color backgroundColor;
        private Color chromeBackgroundColor;
        private bool chromeBackgroundColorTransparant;
        private Color signalColor;
        private bool showDayLines;

        #endregion

        /// <summary>
        /// Private, so Instance is the only object; the static initializer runs this constructor.
        /// </summary>
        private ThemeController()
        {
            // Must be assigned before Load runs, because Load reads every value through it.
            _settings = XDependencyService.Get<IAppSettings>();

            Load();
        }

        /// <summary>
        /// Re-reads every value from settings without raising property change notifications.
        /// </summary>
        public void Load()
        {
            applicationThemeType = _settings.GetSetting("ApplicationThemeType", ApplicationThemeType.Light);
            backgroudPictureType = _settings.GetSetting("BackgroundPictureType", BackgroundPictureType.None);
            headerTextColor = _settings.GetSetting("HeaderTextColor", ColorBlackWhite.Black);
            appointmentTextColor = _settings.GetSetting("AppointmentTextColor", ColorBlackWhite.White);
            chromeTextColor = _settings.GetSetting("ChromeTextColor", ColorBlackWhite.Black);
            backgroundColor = _settings.GetSetting("BackgroundColor", Color.WhiteSmoke);
            chromeBackgroundColor = _settings.GetSetting("ChromeBackgroundColor", Color.White);
            chromeBackgroundColorTransparant = _settings.GetSetting("ChromeBackgroundColorTransparant", false);
            // Colours are read with a Color default, while the enum settings above rely on the
            // typed default to read back the int that the setters store.
            signalColor = _settings.GetSetting("SignalColor", Color.Red);
            // Day lines default on only for small form factors.
            showDayLines = _settings.GetSetting("ShowDayLines", DeviceInfo.FormFactor == FormFactorType.Small);
        }

        public ApplicationThemeType ApplicationThemeType
        {
            get { return applicationThemeType; }
            set
            {
                // Enum values are stored as int and read back through the typed GetSetting
                // default.
                _settings.SetSetting("ApplicationThemeType", (int)value);
                // The value is saved even when it equals the current one; SetProperty then updates
                // the field.
                SetProperty(ref applicationThemeType, value);
            }
        }

        public BackgroundPictureType BackgroundPictureType
        {
            get => backgroudPictureType;
            set
            {
                // Stored as int like the other enum settings, so Load's typed default converts it
                // back.
                _settings.SetSetting("BackgroundPictureType", (int)value);
                SetProperty(ref backgroudPictureType, value);
            }
        }

        public ColorBlackWhite HeaderTextColor
        {
            get { return headerTextColor; }
            set
            {
                _settings.SetSetting("HeaderTextColor", (int)value);
                SetProperty(ref headerTextColor, value);
            }
        }

        internal ColorBlackWhite AppointmentTextColor
        {
            get { return appointmentTextColor; }
            set
            {
                _settings.SetSetting("AppointmentTextColor", (int)value);
                SetProperty(ref appointmentTextColor, value);
            }
        }

        internal ColorBlackWhite ChromeTextColor
        {
            get { return chromeTextColor; }
            set
            {
                _settings.SetSetting("ChromeTextColor", (int)value);
                SetProperty(ref chromeTextColor, value);
            }
        }

        internal Color BackgroundColor
        {
            get { return backgroundColor; }
            set
            {
                // Colours are saved as Color values, not cast to int like the enum properties.
                _settings.SetSetting("BackgroundColor", value);
                SetProperty(ref backgroundColor, value);
            }
        }

        internal Color ChromeBackgroundColor
        {
            get { return chromeBackgroundColor; }
            set
            {
                _settings.SetSetting("ChromeBackgroundColor", value);
                SetProperty(ref chromeBackgroundColor, value);
            }
        }

        internal bool ChromeBackgroundColorTransparant
        {
            get { return chromeBackgroundColorTransparant; }
            set
            {
                _settings.SetSetting("ChromeBackgroundColorTransparant", value);
                SetProperty(ref chromeBackgroundColorTransparant, value);
            }
        }

        /// <summary>
        /// Chrome background with transparency applied when the transparent option is set.
        /// </summary>
        public Color ChromeTransparentBackgroundColor
        {
            // Computed from the two fields on every read, so it follows both ChromeBackgroundColor
            // and the transparent flag; it has no setter or setting of its own.
            get { return MakeChromeBackgroundTransparent(chromeBackgroundColor, chromeBackgroundColorTransparant); }
        }

        /// <summary>
        /// Static, so callers can preview a colour and flag without changing the stored settings.
        /// </summary>
        public static Color MakeChromeBackgroundTransparent(Color color, bool transparant)
        {
            if (!transparant)
            {
                return color;
            }
            // Alpha 207 of 255 is about 81% opaque.
            return color.WithAlpha(207);
        }

        public static Color MakeDarkLightColor(ColorBlackWhite darkLight)
        {
            // Any value other than White maps to XColorDark, and both results carry the 0xDE
            // alpha.
            return darkLight == ColorBlackWhite.White ? XColorLight : XColorDark;
        }

        /// <summary>
        /// Uses the same colour as SignalColor; there is no separate setting.
        /// </summary>
        internal Color ChromeSignalBackgroundColor
        {
            get { return signalColor; }
        }

        internal Color SignalColor
        {
            get { return signalColor; }
            set
            {
                _settings.SetSetting("SignalColor", value);
                SetProperty(ref signalColor, value);
            }
        }

        public bool ShowDayLines
        {
            get { return showDayLines; }
            set
            {
                _settings.SetSetting("ShowDayLines", value);
                SetProperty(ref showDayLines, value);
            }
        }

        /// <summary>
        /// White header text is fully opaque, while black uses the 0xDE alpha of XColorDark.
        /// </summary>
        public Color GetHeaderTextXColor()
        {
            // Unlike MakeDarkLightColor, the white case here is opaque Color.White rather than
            // XColorLight.
            if (HeaderTextColor == ColorBlackWhite.White)
                return Color.White;

            return XColorDark;
        }

        public Color GetSignalColor()
        {
            return SignalColor;
        }

        public Color GetAppointmentTextColor()
        {
            // Appointment text uses fully opaque black or white and none of the translucent X
            // colours.
            if (AppointmentTextColor == ColorBlackWhite.White)
                return Color.White;

            return Color.Black;
        }

        public Color GetChromeTextColor()
        {
            // Same mapping as MakeDarkLightColor, so chrome text matches its translucent colours.
            if (ChromeTextColor == ColorBlackWhite.White)
                return XColorLight;

            return XColorDark;
        }

        public Color GetDisabledChromeTextColor()
        {
            // Both disabled colours depend on the same ChromeTextColor choice as the enabled ones.
            if (ChromeTextColor == ColorBlackWhite.White)
                return XColorLightDisabled;
            return XColorDarkDisabled;
        }

        /// <summary>
        /// Returns null when either dimension is zero or no picture is selected.
        /// </summary>
        public string GetBackgroundPictureResource(double width, double height)
        {
            // Example: a 1080 by 1920 area gives 0.5625, which is nearest to 0.56, so the name
            // ends in "_0_56".
            var ratioString = GetRatioString(width, height);
            // Null here comes only from a zero dimension; a picture type of None is checked later
            // in GetBackgroundResourceString.
            if (ratioString == null)
                return null;

            return GetBackgroundResourceString(BackgroundPictureType, ratioString);
        }

        private string GetBackgroundResourceString(BackgroundPictureType bgp, string ratio)
        {
            // With no picture chosen there is no resource, whatever the ratio is.
            if (bgp == BackgroundPictureType.None)
                return null;
            // Example: type Beach with ratio "1.78" gives "bg_beach_1_78".
            return $"bg_{bgp.ToString().ToLowerInvariant()}_{ratio.Replace(".", "_")}";
        }

        private string GetRatioString(double width, double height)
        {
            // Dividing doubles by zero would not throw but would give Infinity or NaN, and a zero
            // width alone would give 0 and pick 0.56, so a collapsed area returns null instead.
            if (width == 0 || height == 0)
                return null;

            // Width over height, so landscape areas give factors above 1 and portrait areas give
            // factors below 1; 1.5 with 0.67 and 1.78 with 0.56 are the landscape and portrait
            // forms of each shape.
            var factor = width / height;

            // Picks the nearest supported factor; a 1920x1080 area gives 1.777... and maps to
            // "1.78". Ties keep the earlier factor since OrderBy is stable.
            return supportedFactors
                .OrderBy(f => Math.Abs(f - factor))
                .First()
                .ToString("0.00", CultureInfo.InvariantCulture);
        }
    }
}
