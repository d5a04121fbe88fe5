/*
 * One row of the year view's month grid, with seven dates in Day.
 */
using XCalendarApp.Common.Timezones.DateTimes;


namespace XCalendarApp.ViewModels.Views.YearView;

public class YearViewWeekVM
{
    public static readonly YearViewWeekVM EmptyWeek = new YearViewWeekVM();
    public AppDate[] Day = new AppDate[7];

    public AppDate FirstDayOfWeek { get; set; }

    public string WeekNumber { get; set; }

    public int MonthNumber { get; set; }

    public string GetDayText(int daynr)
    {
        AppDate loopDay = this.Day[daynr];

        // Dates outside MonthNumber show as an empty string.
        if (loopDay.Month != this.MonthNumber)
        {
            return "";
        }

        return loopDay.Day.ToString();
    }
}
