/*
 * One day cell of a month week row: its date, whether it is today or in the displayed month, and
 * the colors that follow from these. Selecting the cell opens MonthDayPopupVM for that date, and a
 * drop passes the dragged item's ID to the drag-and-drop option picker.
 */
using System;
using Color = BraneLin.Apps.Common.Drawing.Color;
using BraneLin.Apps.Common.Drawing;
using BraneLin.Apps.Common.DependencyServices;
using PrideTia.Apps.ViewModels.Dialogs;
using PrideTia.Apps.ViewModels.Interfaces;
using static PrideTia.Apps.ViewModels.VMBase;
using XCalendarApp.ViewModels.Themes;
using XCalendarApp.ViewModels.Widgets;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.ViewModels.Views.MonthView.MonthDayPopup;

namespace XCalendarApp.ViewModels.Views.MonthView;

public class MonthWeekDayVM
{
    public AppDate Day { get; set; }

    public int DayNumber => Day.Day;

    public bool IsDayInMonth { get; set; }

    public bool IsToday { get; set; }

    public Color DayHeaderTextColor
    {
        // Today takes priority over month membership, so today's cell uses the signal color even
        // when it falls outside the displayed month.
        get
        {
            if (IsToday)
            {
                return ThemeController.Instance.SignalColor;
            }

            if (IsDayInMonth)
            {
                return ThemeController.Instance.GetChromeTextColor();
            }

            return ThemeController.Instance.GetDisabledChromeTextColor();
        }
    }

    public Color WidgetDayHeaderTextColor
    {
        // Same order as DayHeaderTextColor, but with the widget's text color, and plain gray for
        // days outside the month.
        get
        {
            if (IsToday)
            {
                return ThemeController.Instance.SignalColor;
            }

            if (IsDayInMonth)
            {
                return WidgetSettings.Instance.GetTextXColor();
            }

            return BraneLin.Apps.Common.Drawing.Color.Gray;
        }
    }

    public static Color DayBackgroundColor => ThemeController.Instance.ChromeTransparentBackgroundColor;

    public void OnDaySelectedCommand()
    {
        // The popup subscribes to model events in its constructor and releases them in its
        // Dispose.
        var popup = new MonthDayPopupVM(this.Day);
        XDependencyService.Get<INavigationManager>().Show((IVM)popup);
    }

    public void OnDropCommand(string modelId, Action onCloseAction)
    {
        DragAndDropOptionPickerVM.HandleDropOnDay(modelId, onCloseAction, Day);
    }
}
