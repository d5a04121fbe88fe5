/*
 * Keeps the widget's text colour, background colour and background opacity in a single shared
 * instance. Values are read from IAppSettings once, in the constructor. Each setter writes its
 * value back before raising change notification. The Get...XColor methods turn the black/white
 * choices into drawing colours: dark grey or white text, and a black or white background that uses
 * the stored opacity as alpha.
 */
using BraneLin.Apps.Common.Drawing;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Settings;
using PrideTia.Apps.ViewModels.Common;

namespace XCalendarApp.ViewModels.Widgets;

public class WidgetSettings : BindableBase
{
    /// <summary>
    /// Text colour used for the Black choice; a Black background uses pure black instead.
    /// </summary>
    public static Color XColorDark = Color.FromArgb(0xFF, 66, 66, 66);

    readonly IAppSettings _settings;

    /// <summary>
    /// Created when the type is first used. The private constructor resolves IAppSettings, so the
    /// dependency service must be ready before WidgetSettings is touched.
    /// </summary>
    public static WidgetSettings Instance = new();

    WidgetColorBlackWhite textColor;
    WidgetColorBlackWhite backgroundColor;
    byte backgroudOpacity;

    private WidgetSettings()
    {
        _settings = XDependencyService.Get<IAppSettings>();

        textColor = _settings.GetSetting("WidgetSettings.TextColor", WidgetColorBlackWhite.White);
        backgroundColor = _settings.GetSetting("WidgetSettings.BackgroundColor", WidgetColorBlackWhite.Black);
        // The default 128 is about half opacity on the 0–255 alpha scale. The stored int is cast
        // back to byte.
        backgroudOpacity = (byte) _settings.GetSetting("WidgetSettings.BackgroundOpacity", 128);
    }

    internal WidgetColorBlackWhite TextColor
    {
        get => textColor;
        set
        {
            // The value is saved as int before SetProperty, so it is written even when unchanged.
            _settings.SetSetting("WidgetSettings.TextColor", (int) value);
            SetProperty(ref textColor, value);
        }
    }

    internal WidgetColorBlackWhite BackgroundColor
    {
        get => backgroundColor;
        set
        {
            _settings.SetSetting("WidgetSettings.BackgroundColor", (int) value);
            SetProperty(ref backgroundColor, value);
        }
    }

    internal byte BackgroundOpacity
    {
        get => backgroudOpacity;
        set
        {
            _settings.SetSetting("WidgetSettings.BackgroundOpacity", (int) value);
            SetProperty(ref backgroudOpacity, value);
        }
    }

    public Color GetTextXColor() => GetTextXColor(TextColor);

    public Color GetBackgroundXColor() => GetBackgroundXColor(BackgroundColor, BackgroundOpacity);

    public Color GetTextXColor(WidgetColorBlackWhite bw)
    {
        if (bw == WidgetColorBlackWhite.Black)
        {
            return XColorDark;
        }
        else
        {
            return Color.White;
        }
    }

    public Color GetBackgroundXColor(WidgetColorBlackWhite bw, byte opacity)
    {
        var rgb = bw == WidgetColorBlackWhite.Black ? Color.Black : Color.White;
        // Only the alpha comes from opacity. For example, Black with opacity 128 gives ARGB (128,
        // 0, 0, 0).
        return Color.FromArgb(opacity, rgb.R, rgb.G, rgb.B);
    }
}
