/*
 * Looks up a localized string by its resource identifier.
 */
using XCalendarApp.Common.Logging;

namespace XCalendarApp.Common.Localization
{
  public interface IXLocalization
  {
    string GetString(string identifier);
  }
}
