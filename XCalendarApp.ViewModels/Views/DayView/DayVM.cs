/*
 * View model for a single day page. It exposes header texts and all-day and timed item lists, and
 * it turns taps and drops on the page into navigation, new-appointment dialogs or drag-and-drop
 * handling for this page's date.
 */
using BraneLin.Apps.Common.Drawing;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Updates;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Main;
using XCalendarApp.ViewModels.Themes;
using XCalendarApp.ViewModels.Views.ContentView;

namespace XCalendarApp.ViewModels.Views.DayView;

public class DayVM : ContentViewPageBase
{
    /// <summary>
    /// The page's date is always its DayDate.
    /// </summary>
    public override XCalendarApp.Common.Timezones.DateTimes.AppDate Date
    {
        get { return DayDate; }
    }

    public string DayName { get; set; }

    public string MonthName { get; set; }

    public string WeekNumber { get; set; }

    public XCalendarApp.Common.Timezones.DateTimes.AppDate DayDate { get; set; }

    public bool IsToday { get; set; }

    #region CalendarItems

    private List<DayViewCalendarItemVM> wholeDayCalendarItems = new List<DayViewCalendarItemVM>();

    /// <summary>
    /// Setting either list through SetProperty raises a change notification; the owning DaysVM
    /// assigns both lists from a background load.
    /// </summary>
    public List<DayViewCalendarItemVM> WholeDayCalendarItems
    {
        get { return this.wholeDayCalendarItems; }
        set { this.SetProperty(ref this.wholeDayCalendarItems, value); }
    }

    private List<DayViewCalendarItemVM> calendarItems = new List<DayViewCalendarItemVM>();

    /// <summary>
    /// Timed items whose relative position and width are already computed.
    /// </summary>
    public List<DayViewCalendarItemVM> HourCalendarItems
    {
        get { return this.calendarItems; }
        set { this.SetProperty(ref this.calendarItems, value); }
    }

    #endregion CalendarItems

    public static string[] Hours
    {
        get { return XCalendarApp.ViewModels.Common.HoursVM.Hours(); }
    }

    /// <summary>
    /// Set only for today's page, so other days show no current-time line.
    /// </summary>
    public TimeTickerVM TimeTickerVM { get; set; }

    public void OnClickSubTitleCommand()
    {
        XCalendarApp.ViewModels.Main.MainVM.Instance.NavigateToView(XCalendarApp.ViewModels.Main.ContentViewType.Month, Date);
    }

    public void OnClickDayHeaderCommand()
    {
        XCalendarApp.ViewModels.Main.MainVM.Instance.NavigateToView(XCalendarApp.ViewModels.Main.ContentViewType.Week, Date);
    }

    /// <summary>
    /// A whole-day tap proposes an all-day appointment on this date.
    /// </summary>
    public void OnClickWholeDayCommand()
    {
        var builder = new CalendarItemVMBuilder();
        builder.ShowNewAppointment(isWholeDay: true, Date.ToAppDateTime());
    }

    /// <summary>
    /// Hour 14 proposes a timed appointment starting at 14:00 on this date.
    /// </summary>
    public void OnClickHourCommand(int hour)
    {
        var builder = new CalendarItemVMBuilder();
        builder.ShowNewAppointment(isWholeDay: false, Date.ToAppDateTime().AddHours(hour));
    }

    public static Color HeaderTextColor
    {
        get { return ThemeController.Instance.GetHeaderTextXColor(); }
    }

    public static Color ChromeTextColor
    {
        get { return ThemeController.Instance.GetChromeTextColor(); }
    }

    public void OnDropWholeDayCommand(string modelId, Action onCloseAction)
    {
        DragAndDropOptionPickerVM.HandleDropOnWholeDay(modelId, onCloseAction, this.Date);
    }

    /// <summary>
    /// Passes the hour along so the drop can target the slot that was hit.
    /// </summary>
    public void OnDropHourCommand(string modelId, Action onCloseAction, int hour)
    {
        DragAndDropOptionPickerVM.HandleDropOnHour(modelId, onCloseAction, this.Date, hour);
    }
}
