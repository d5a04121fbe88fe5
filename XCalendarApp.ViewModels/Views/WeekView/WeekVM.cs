/*
 * View model for one week page of the calendar content view. It names the week by its first day,
 * holds the per-day view models and the whole-day items, and serves hour labels and header colour
 * from shared sources. Replacing the whole-day list goes through SetProperty, and a title click
 * switches the app to month view.
 */
using System.Runtime.CompilerServices;

using BraneLin.Apps.Common.Drawing;
using static PrideTia.Apps.ViewModels.VMBase;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Main;
using XCalendarApp.ViewModels.Themes;
using XCalendarApp.ViewModels.Views.DayView;
using PrideTia.Apps.ViewModels.Common;
using XCalendarApp.ViewModels.Views.ContentView;
using System.Collections.Generic;
using XCalendarApp.Queries.CalendarItems;
using XCalendarApp.Model.Data;
using XCalendarApp.ViewModels.Colors;
using System.Linq;
using XCalendarApp.ViewModels.Extensions;
using XCalendarApp.Common;

namespace XCalendarApp.ViewModels.Views.WeekView;

public class WeekVM : ContentViewPageBase
{
    /// <summary>
    /// A public field rather than a property, so assigning a new list goes through no SetProperty
    /// call.
    /// </summary>
    public List<WeekDayVM> Days = new List<WeekDayVM>();
    private List<WeekViewWholeDayCalendarItemVM> wholeDayCalendarItems = new List<WeekViewWholeDayCalendarItemVM>();

    /// <summary>
    /// The page base reads the week's identity as its first day.
    /// </summary>
    public override AppDate Date => this.FirstDayOfWeek;

    public AppDate FirstDayOfWeek { get; set; }

    public string WeekName { get; set; }

    public string WeekNumber { get; set; }

    /// <summary>
    /// Recomputed by HoursVM on every read and shared by all week pages.
    /// </summary>
    public static string[] Hours => HoursVM.Hours();

    public List<WeekViewWholeDayCalendarItemVM> WholeDayCalendarItems
    {
        get => this.wholeDayCalendarItems;
        // Only assigning a new list reaches SetProperty; adding to the existing list does not.
        set => this.SetProperty(ref this.wholeDayCalendarItems, value);
    }

    /// <summary>
    /// Returns the used row count plus one spare row. Items in rows 0 and 2 give 3 + 1 = 4, and an
    /// empty list gives 1.
    /// </summary>
    public static int CalculateWholeDayRowCount(List<WeekViewWholeDayCalendarItemVM> items)
    {
        // The nullable cast makes Max return null instead of throwing on an empty list.
        int max = items.Max(i => (int?)(i.Row + 1)) ?? 0;
        return max + 1;
    }

    public TimeTickerVM TimeTickerVM { get; set; }

    public void OnTitleClickCommand()
    {
        // Goes through the shared MainVM instance to swap the content view to month.
        MainVM.Instance.NavigateToView(ContentViewType.Month);
    }

    public static Color HeaderTextColor => ThemeController.Instance.GetHeaderTextXColor();
}
