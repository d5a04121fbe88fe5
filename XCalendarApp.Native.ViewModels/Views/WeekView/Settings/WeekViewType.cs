/*
 * Layout choices for the week view. Columns8 is the zero default.
 */
namespace XCalendarApp.Native.ViewModels.Views.WeekView.Settings
{
    public enum WeekViewType
    {
        Columns8,
        RowsWithSubColumns,
        ColumnsWithSubRows
    }
}
