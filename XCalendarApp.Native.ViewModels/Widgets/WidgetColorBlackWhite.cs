/*
 * Widget color choice between white and black. White is the zero default.
 */
namespace XCalendarApp.Native.ViewModels.Widgets
{
    public enum WidgetColorBlackWhite
    {
        White,
        Black
    }
}
