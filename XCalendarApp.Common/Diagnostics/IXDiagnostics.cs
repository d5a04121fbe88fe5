/*
 * Platform contract reporting OS, app and framework versions and default browser.
 */
namespace XCalendarApp.Common.Diagnostics
{
  public interface IXDiagnostics
  {
    string GetOsVersion();
    string GetApplicationVersion();
    string GetDefaultBrowser();
    string GetXamarinVersion();
  }
}
