/*
 * Theme choices, including following the system, and a contract to read and apply them.
 */
namespace XCalendarApp.Common.ApplicationThemes
{
  public enum ApplicationThemeType
  {
    Light,
    Dark,
    System
  }

  public interface IXApplicationThemes
  {
    ApplicationThemeType GetCurrentSystemTheme();
    void SetTheme(ApplicationThemeType applicationTheme);
  }
}
