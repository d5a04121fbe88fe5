/*
 * Enumerations of device form factor and operating system.
 */
namespace XCalendarApp.Common.Platform
{
  public enum FormFactorType
  {
    Large,
    Small
  }

  public enum OSType
  {
    Windows,
    Android,
    iOS,
    MacOS,
    ChromeOS
  }

}
