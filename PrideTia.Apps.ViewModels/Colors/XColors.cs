/*
 * Two fixed RGB colors for dark-theme backgrounds: a base black and a lighter secondary shade.
 */
using BraneLin.Apps.Common.Drawing;

namespace PrideTia.Apps.ViewModels.Colors;

public sealed class XColors
{
    public static Color DarkThemeBlack = Color.FromArgb(32, 33, 36);
    public static Color DarkThemeBlackSecondary = Color.FromArgb(54, 55, 58);
}
