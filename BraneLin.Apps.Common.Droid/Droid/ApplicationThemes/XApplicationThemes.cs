/*
 * Maps between the app's theme enum and Android night mode: one method reads the night bits of the
 * current configuration, the other sets the AppCompat default night mode.
 */
using Android.Content.Res;
using BraneLin.Apps.Common.ApplicationThemes;

namespace BraneLin.Apps.Common.Droid.ApplicationThemes;

internal class XApplicationThemes : IApplicationThemes
{
    /// <inheritdoc />
    public ApplicationThemeType GetCurrentSystemTheme()
    {
        // Masking leaves only the night bits; an undefined night mode maps to System.
        switch (Android.App.Application.Context.Resources!.Configuration!.UiMode & UiMode.NightMask)
        {
            case UiMode.NightNo:
                return ApplicationThemeType.Light;
            case UiMode.NightYes:
                return ApplicationThemeType.Dark;
            default:
                return ApplicationThemeType.System;
        }
    }

    /// <inheritdoc />
    public void SetTheme(ApplicationThemeType applicationTheme)
    {
        int mode;
        // System maps to following the system setting; any value outside the three cases throws
        // ArgumentOutOfRangeException.
        switch (applicationTheme)
        {
            case ApplicationThemeType.Dark:
                mode = AndroidX.AppCompat.App.AppCompatDelegate.ModeNightYes;
                break;
            case ApplicationThemeType.Light:
                mode = AndroidX.AppCompat.App.AppCompatDelegate.ModeNightNo;
                break;
            case ApplicationThemeType.System:
                mode = AndroidX.AppCompat.App.AppCompatDelegate.ModeNightFollowSystem;
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(applicationTheme));
        }
        // DefaultNightMode is a static setting, so it applies to AppCompat components across the
        // app, not one screen.
        AndroidX.AppCompat.App.AppCompatDelegate.DefaultNightMode = mode;
    }
}
