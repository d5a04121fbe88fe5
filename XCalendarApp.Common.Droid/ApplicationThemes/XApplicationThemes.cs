/*
 * Maps Android's night-mode configuration to the shared ApplicationThemeType and back. Reading
 * masks the current UI mode, and setting a theme writes AppCompat's process-wide default night
 * mode.
 */
using AndroidX.AppCompat.App;
using Std = System;
using XCalendarApp.Common.ApplicationThemes;

namespace XCalendarApp.Common.Droid.ApplicationThemes
{
    public class XApplicationThemes : IXApplicationThemes
    {
        public ApplicationThemeType GetCurrentSystemTheme()
        {
            // Masking with NightMask keeps only the night bits of UiMode, so other UI mode bits
            // such as the device type don't affect the comparison.
            var nightModeFlags = (int)(Android.App.Application.Context.Resources.Configuration.UiMode & Android.Content.Res.UiMode.NightMask);
			switch (nightModeFlags)
			{
				case (int)Android.Content.Res.UiMode.NightNo:
                    return ApplicationThemeType.Light;
                case (int)Android.Content.Res.UiMode.NightYes:
                    return ApplicationThemeType.Dark;
			}
                    // Any other masked value, such as an undefined night mode, falls back to
                    // Default.
                    return ApplicationThemeType.Default;
        }

        public void SetTheme(ApplicationThemeType applicationTheme)
        {
            switch (applicationTheme)
            {
                case ApplicationThemeType.Dark:
                    // DefaultNightMode is a static AppCompat setting, so it applies to AppCompat
                    // activities app-wide, not only the current one.
                    AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightYes;
                    break;
                case ApplicationThemeType.Light:
                    AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightNo;
                    break;
                case ApplicationThemeType.Default:
                    AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightFollowSystem;
                    break;
                default:
                    // Enum values outside these three throw rather than leave the mode unchanged.
                    throw new Std.NotImplementedException();
            }
        }
    }
}
