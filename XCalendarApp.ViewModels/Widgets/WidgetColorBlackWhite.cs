/*
 * Two-value widget color choice; White is the default zero value.
 */
namespace XCalendarApp.ViewModels.Widgets;
public enum WidgetColorBlackWhite
{
    White, Black
}
