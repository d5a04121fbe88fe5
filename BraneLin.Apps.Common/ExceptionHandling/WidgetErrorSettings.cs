/*
 * Exposes one stored text setting, "WidgetError", through a shared instance resolved lazily from
 * XDependencyService; reads pass an empty string as the fallback to GetSetting, and writes go
 * straight to SetSetting.
 */
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Settings;

namespace BraneLin.Apps.Common.ExceptionHandling
{
    public class WidgetErrorSettings
    {
        private static Lazy<WidgetErrorSettings> _instance = new Lazy<WidgetErrorSettings>(() => XDependencyService.Get<WidgetErrorSettings>());
        private readonly IAppSettings _settings;

        public static WidgetErrorSettings Instance
        {
            get { return _instance.Value; }
        }

        public WidgetErrorSettings(IAppSettings settings)
        {
            _settings = settings;
        }

        public string WidgetError
        {
            get => _settings.GetSetting("WidgetError", "");
            set => _settings.SetSetting("WidgetError", value);
        }
    }
}
