namespace BraneLin.Apps.Common.ApplicationThemes;

/// <summary>
/// System means following the device theme rather than a fixed choice.
/// </summary>
public enum ApplicationThemeType
{
    /// <summary>
    /// theme is light
    /// </summary>
    Light,
    /// <summary>
    /// theme is dark
    /// </summary>
    Dark,
    /// <summary>
    /// theme should be the same as the device/system theme
    /// </summary>
    System
}
