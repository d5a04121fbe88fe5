/*
 * Holds the time display format, loaded once at construction and written to IAppSettings on each
 * change.
 */
using System.Globalization;
using BraneLin.Apps.Common.Settings;
using BraneLin.Apps.Common.Types;

namespace BraneLin.Apps.Common.Apps;

public class CommonApplicationSettings : ICommonApplicationSettings
{
    private readonly IAppSettings _settings;
    private TimeDisplayFormat _timeDisplayFormat;

    public CommonApplicationSettings(IAppSettings settings)
    {
        _settings = settings;
        // Without a stored value, a culture short-time pattern with lowercase h, such as "h:mm
        // tt", picks 12-hour; "HH:mm" picks 24-hour.
        _timeDisplayFormat = _settings.GetSetting("TimeDisplayFormat", (DateTimeFormatInfo.CurrentInfo.ShortTimePattern.Contains("h") ? TimeDisplayFormat.Hours12AmPm : TimeDisplayFormat.Hours24));
    }

    public TimeDisplayFormat TimeDisplayFormat
    {
        get
        {
            return _timeDisplayFormat;
        }
        set
        {
            _timeDisplayFormat = value;
            _settings.SetSetting("TimeDisplayFormat", value);
        }
    }
}
