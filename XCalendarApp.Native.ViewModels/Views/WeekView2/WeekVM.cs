using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Colors;
using XCalendarApp.Native.ViewModels.Themes;
using XCalendarApp.Native.ViewModels.Views.ContentView;
using XCalendarApp.Native.ViewModels.Main;

namespace XCalendarApp.Native.ViewModels.Views.WeekView2
{
    /// <summary>
    /// One page of the week view, located by its first day.
    /// </summary>
    public class WeekVM : ContentViewPageBase
    {
        /// <summary>
        /// Current date for the week.
        /// </summary>
        public override AppDate Date => FirstDayOfWeek; 

        public AppDate FirstDayOfWeek { get; set; }
        public string WeekName { get; set; }
        public string WeekNumber { get; set; }

        // Cell 0 is Sunday for example, cell 1 is Monday, etc.. up the week until 6 (Saturday) 
        public WeekDayVM[] Days { get; set; }
        /// <summary>
        /// Mini month overview for the month holding FirstDayOfWeek.
        /// </summary>
        public WeekMonthVM Month { get; set; } 

        /// <summary>
        /// Custom command <see cref="OnTitleClickCommand"/> that fires when the title is clicked on the week view itself. 
        /// This command allows the user to then access the month view from there, providing more information regarding 
        /// each day. 
        /// 
        /// There are no default calls made in this command.
        /// </summary>
        public void OnTitleClickCommand()
        {
            // No date is passed, so the Month view opens at its own default date rather than this
            // week.
            MainVM.Instance.NavigateToView(ContentViewType.Month);
        }

        /// <summary>
        /// Custom command that is used to set the header text color.
        /// </summary>
        public static XColor HeaderTextColor => ThemeController.Instance.GetHeaderTextXColor(); 

    }
}
