/*
 * Holds the data for one page of the week view: its first day, its header texts, the seven day
 * models and the small month overview. The date this page reports to the paging base is the week's
 * first day, and tapping the title switches to the month view.
 */
using BraneLin.Apps.Common.Drawing;
using PrideTia.Apps.ViewModels;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Updates;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Main;
using XCalendarApp.ViewModels.Themes;
using XCalendarApp.ViewModels.Views.ContentView;

namespace XCalendarApp.ViewModels.Views.WeekView2;

/// <summary>
/// ViewModel for a single week view
/// </summary>
public class WeekVM : ContentViewPageBase
{
	#region Abstract method implementation
	public override AppDate Date => FirstDayOfWeek;
	#endregion

    public AppDate FirstDayOfWeek { get; set; }

    public string WeekName { get; set; }

    public string WeekNumber { get; set; }

    public WeekDayVM[] Days { get; set; }

	public WeekMonthVM Month { get; set; }

    public void OnTitleClickCommand()
    {
        MainVM.Instance.NavigateToView(ContentViewType.Month);
    }

    public static Color HeaderTextColor => ThemeController.Instance.GetHeaderTextXColor();
}
