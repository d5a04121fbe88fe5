/*
 * View model for one day column of the week view. WeeksVM.CreatePage fills its date, name, column
 * and today fields, and WeeksVM.UpdateCalendarItems later replaces HourCalendarItems. Its commands
 * turn a header click into navigation to the day view, a click on the whole-day strip or an hour
 * slot into a new appointment, and a drop into the drag-and-drop handler for that day or hour.
 */
using PrideTia.Apps.ViewModels.Common;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.ViewModels.Views.DayView;
using System;
using System.Collections.Generic;
using XCalendarApp.ViewModels.Views.ContentView;
using XCalendarApp.ViewModels.Main;
using XCalendarApp.Common.Settings;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.Queries.CalendarItems;
using XCalendarApp.Model.Data;
using XCalendarApp.ViewModels.Extensions;
using XCalendarApp.Common;
using XCalendarApp.ViewModels.Colors;
using XCalendarApp.ViewModels.Themes;
using BraneLin.Apps.Common.Drawing;
using Color = BraneLin.Apps.Common.Drawing.Color;

namespace XCalendarApp.ViewModels.Views.WeekView;

public class WeekDayVM : BindableBase
{
    /// <summary>
    /// Starts empty, so the column shows no items until the background load assigns a list.
    /// </summary>
    private List<DayViewCalendarItemVM> calendarItems = new();

    public AppDate Date { get; set; }

    public DayOfWeek Weekday { get; set; }

    public string Name { get; set; }

    /// <summary>
    /// Position 0 to 6 within the week, set from the loop index in WeeksVM.CreatePage.
    /// </summary>
    public int Column { get; set; }

    public bool IsToday { get; set; }

    /// <summary>
    /// Assigned through SetProperty, unlike the plain auto-properties around it.
    /// </summary>
    public List<DayViewCalendarItemVM> HourCalendarItems
    {
        get => this.calendarItems;
        set => this.SetProperty(ref this.calendarItems, value);
    }

    /// <summary>
    /// WeeksVM gives this the shared TimeTickerVM only for today's column and null for every other
    /// day.
    /// </summary>
    public TimeTickerVM TimeTickerVM { get; set; }

    public void OnClickDayHeaderCommand()
    {
        MainVM.Instance.NavigateToView(ContentViewType.Day, this.Date);
    }

    public void OnClickWholeDayCommand()
    {
        CalendarItemVMBuilder builder = new CalendarItemVMBuilder();
        // The whole-day click passes true with the day's start, where the hour click passes false
        // with a specific hour.
        builder.ShowNewAppointment(true, this.Date.ToAppDateTime());
    }

    public void OnClickHourCommand(int hour)
    {
        CalendarItemVMBuilder builder = new CalendarItemVMBuilder();
        // The hour counts from the day's start: hour 14 gives the start plus 14 hours, that is
        // 14:00.
        builder.ShowNewAppointment(false, this.Date.ToAppDateTime().AddHours(hour));
    }

    /// <summary>
    /// Today's header uses the theme's signal colour and other days use the chrome text colour,
    /// read from the theme on every get.
    /// </summary>
    public Color DayHeaderTextColor =>
        this.IsToday
            ? ThemeController.Instance.SignalColor
            : ThemeController.Instance.GetChromeTextColor();

    public void OnDropWholeDayCommand(string modelId, Action onCloseAction)
    {
        DragAndDropOptionPickerVM.HandleDropOnWholeDay(modelId, onCloseAction, this.Date);
    }

    public void OnDropHourCommand(string modelId, Action onCloseAction, int hour)
    {
        DragAndDropOptionPickerVM.HandleDropOnHour(modelId, onCloseAction, this.Date, hour);
    }
}
