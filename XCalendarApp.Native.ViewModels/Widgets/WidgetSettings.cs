/*
 * Holds the widget's text color, background color and background opacity in one shared instance.
 * The private constructor reads each from ApplicationSettings once, defaulting to White text,
 * Black background and opacity 128; each setter writes the new value back to ApplicationSettings
 * before updating the field through SetProperty. The Get*XColor methods turn these choices into
 * XColor values.
 */
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Colors;
using XCalendarApp.Native.ViewModels.Common;
using XCalendarApp.Native.ViewModels.Colors;

namespace XCalendarApp.Native.ViewModels.Widgets
{
    public class WidgetSettings : BindableBase
    {
        /// <summary>
        /// Arguments are alpha then R, G, B, as GetBackgroundXColor uses them, so this is a fully
        /// opaque dark grey used for Black text.
        /// </summary>
        public static XColor XColorDark = new XColor((byte)255, (byte)66, (byte)66, (byte)66);

        public static WidgetSettings Instance = new WidgetSettings();

        WidgetColorBlackWhite textColor;
        WidgetColorBlackWhite backgroundColor;
        byte backgroudOpacity;

        private WidgetSettings()
        {
            textColor = ApplicationSettings.Instance.GetSetting<WidgetColorBlackWhite>("WidgetSettings.TextColor", WidgetColorBlackWhite.White);
            backgroundColor = ApplicationSettings.Instance.GetSetting<WidgetColorBlackWhite>("WidgetSettings.BackgroundColor", WidgetColorBlackWhite.Black);
            // The stored int is cast to byte, so only its low 8 bits are kept.
            backgroudOpacity = (byte)ApplicationSettings.Instance.GetSetting<int>("WidgetSettings.BackgroundOpacity", 128);
        }

        internal WidgetColorBlackWhite TextColor
        {
            get
            {
                return textColor;
            }
            set
            {
                ApplicationSettings.Instance.SetSetting<int>("WidgetSettings.TextColor", (int)value);
                SetProperty(ref textColor, value);
            }
        }

        internal WidgetColorBlackWhite BackgroundColor
        {
            get
            {
                return backgroundColor;
            }
            set
            {
                ApplicationSettings.Instance.SetSetting<int>("WidgetSettings.BackgroundColor", (int)value);
                SetProperty(ref backgroundColor, value);
            }
        }

        internal byte BackgroundOpacity
        {
            get
            {
                return backgroudOpacity;
            }
            set
            {
                ApplicationSettings.Instance.SetSetting<int>("WidgetSettings.BackgroundOpacity", (int)value);
                SetProperty(ref backgroudOpacity, value);
            }
        }

        public XColor GetTextXColor()
        {
            return GetTextXColor(TextColor);
        }

        public XColor GetBackgroundXColor()
        {
            return GetBackgroundXColor(BackgroundColor, BackgroundOpacity);
        }

        public XColor GetTextXColor(WidgetColorBlackWhite bw)
        {
            // Any value other than Black maps to white.
            return bw == WidgetColorBlackWhite.Black ? XColorDark : XColors.White;
        }

        /// <summary>
        /// The opacity becomes the alpha channel and R, G, B come from black or white; with the
        /// default 128 the background is about half transparent.
        /// </summary>
        public XColor GetBackgroundXColor(WidgetColorBlackWhite bw, byte opacity)
        {
            XColor backColor = bw == WidgetColorBlackWhite.Black ? XColors.Black : XColors.White;
            return new XColor(opacity, backColor.R, backColor.G, backColor.B);
        }
    }
}
