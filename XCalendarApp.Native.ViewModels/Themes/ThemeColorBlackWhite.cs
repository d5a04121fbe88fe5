/*
 * Theme color choice between white and black. White is the zero default.
 */
namespace XCalendarApp.Native.ViewModels.Themes
{
    public enum ThemeColorBlackWhite
    {
        White,
        Black
    }
}
