/*
 * View model for one day in the WeekView2 layout. It holds the date, name, screen index and today
 * flag, and keeps the day's items in CalendarItems, assigned through SetProperty. Clicks on the
 * title or the day body open a new appointment, and drops go to
 * DragAndDropOptionPickerVM.HandleDropOnDay with this day's date.
 */
using PrideTia.Apps.ViewModels.Common;
using XCalendarApp.Common.Timezones.DateTimes;
using System;
using System.Collections.Generic;
using XCalendarApp.ViewModels.Main;
using XCalendarApp.Common.Settings;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Extensions;
using BraneLin.Apps.Common.Drawing;
using XCalendarApp.ViewModels.Themes;

namespace XCalendarApp.ViewModels.Views.WeekView2;

public class WeekDayVM : BindableBase
{
    private List<WeekDayCalendarItemVM> calendarItems = new List<WeekDayCalendarItemVM>();

    public AppDate Date { get; set; }

    public DayOfWeek Weekday { get; set; }

    public string Name { get; set; }

    public int ScreenIndex { get; set; }

    public bool IsToday { get; set; }

    public List<WeekDayCalendarItemVM> CalendarItems
    {
        get => this.calendarItems;
        set => this.SetProperty(ref this.calendarItems, value);
    }

    public void OnClickDayTitleCommand()
    {
        CalendarItemVMBuilder builder = new CalendarItemVMBuilder();
        builder.ShowNewAppointment(true, this.Date.ToAppDateTime());
    }

    public void OnClickDayCommand()
    {
        CalendarItemVMBuilder builder = new CalendarItemVMBuilder();
        // Same call as OnClickDayTitleCommand: both pass true with the day's start.
        builder.ShowNewAppointment(true, this.Date.ToAppDateTime());
    }

    public void OnDropDayCommand(string modelId, Action onCloseAction)
    {
        DragAndDropOptionPickerVM.HandleDropOnDay(modelId, onCloseAction, this.Date);
    }

    /// <summary>
    /// Today's header gets the theme's signal colour and other days get the chrome text colour,
    /// read on every get.
    /// </summary>
    public Color DayHeaderTextColor =>
        this.IsToday
            ? ThemeController.Instance.SignalColor
            : ThemeController.Instance.GetChromeTextColor();

    /// <summary>
    /// Static, so every day reads the same theme value.
    /// </summary>
    public static Color ChromeTransparentBackgroundColor => ThemeController.Instance.ChromeTransparentBackgroundColor;
}
