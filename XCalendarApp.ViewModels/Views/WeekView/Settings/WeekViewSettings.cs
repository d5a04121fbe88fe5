/*
 * Reads and writes week-view preferences through an IAppSettings store obtained from
 * XDependencyService in the constructor, using each property's name as its key. The shared
 * Instance is built on first access, but the constructor is public, so separate instances can also
 * be created.
 */
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Platform;
using BraneLin.Apps.Common.Settings;
using XCalendarApp.Common;

namespace XCalendarApp.ViewModels.Views.WeekView.Settings;

public class WeekViewSettings
{
    private static WeekViewSettings _instance;
    private readonly IAppSettings _settings;

    /// <summary>
    /// Built on first read; every later read returns the same object.
    /// </summary>
    public static WeekViewSettings Instance => _instance ??= new WeekViewSettings();


    public WeekViewSettings()
    {
        _settings = XDependencyService.Get<IAppSettings>();
    }

    public WeekViewType DefaultWeekViewType
    {
        // When nothing is stored, this is Columns8 on macOS and ColumnsWithSubRows elsewhere. The setter stores
        // the enum as an int.
        get => _settings.GetSetting(nameof(DefaultWeekViewType), DeviceInfo.GetOSType() == OSType.MacOS ? WeekViewType.Columns8 : WeekViewType.ColumnsWithSubRows);
        set => _settings.SetSetting(nameof(DefaultWeekViewType), (int)value);
    }

    public bool DefaultWeekViewSelected
    {
        // Returns false until a value has been stored under this key.
        get => _settings.GetSetting(nameof(DefaultWeekViewSelected), false);
        set => _settings.SetSetting(nameof(DefaultWeekViewSelected), value);
    }
}
