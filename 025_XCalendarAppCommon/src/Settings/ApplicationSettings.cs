using XCalendarApp.Common.Colors;
using XCalendarApp.Common.Configuration;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.Extensions;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Locations;
using XCalendarApp.Common.Logging;

namespace XCalendarApp.Common.Settings
{
  public enum SizeSetting
  {
    Small,
    Medium,
    Large
  }
  public enum ColorPaletteType
  {
    Classic,
    Modern
  }

}
