/*
 * Declares reading the system theme and applying a chosen application theme.
 */
namespace BraneLin.Apps.Common.ApplicationThemes;

public interface IApplicationThemes
{
    ApplicationThemeType GetCurrentSystemTheme();

    void SetTheme(ApplicationThemeType applicationTheme);
}
