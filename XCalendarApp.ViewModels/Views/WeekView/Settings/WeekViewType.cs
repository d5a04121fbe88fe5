namespace XCalendarApp.ViewModels.Views.WeekView.Settings;

/// <summary>
/// 8 Cols: 8 columns is no resize: only one week
/// </summary>
public enum WeekViewType
{
    /// <summary>
    /// Columns8 shows exactly one week and is not resized.
    /// </summary>
    Columns8, RowsWithSubColumns, ColumnsWithSubRows
}
