/*
 * Holds one month page of the date picker. It stores the first day, which serves as the page Date,
 * and the span of whole weeks shown, from the first shown day to an exclusive end. It also holds
 * the month and year texts and six week rows, where trailing rows may be null. SetSelectedDate
 * marks the chosen day in each row by index, using -1 for rows that do not contain it.
 */
using BraneLin.Apps.Common.Drawing;
using PrideTia.Apps.ViewModels.Common;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Themes;
using XCalendarApp.ViewModels.Views.ContentView;


namespace XCalendarApp.ViewModels.Views.DatePicker;


public class DatePickerMonthVM : ContentViewPageBase
{    
    public override AppDate Date => FirstDayOfMonth;

    public AppDate FirstDayOfMonth { get; set; }

    public AppDate FirstDayOfMonthFirstWeek { get; set; }

    public AppDate LastDayOfMonthLastWeek { get; set; }

    public WeekHeaderDescription WeekHeaderDescription { get; set; } = null!;

    public DatePickerMonthWeekVM?[] Weeks { get; set; } = null!;

    public string MonthName { get; set; } = null!;

    public string YearName { get; set; } = null!;
    
    public static Color HeaderTextColor => ThemeController.XColorDark;



    internal void SetSelectedDate(AppDate date)
    {
        foreach (DatePickerMonthWeekVM? week in Weeks)
        {
            // Null rows are padding added for months shorter than six weeks.
            if (week == null)
                continue;
            
            int selectedDayIndex = GetSelectedDayIndex(week, date);

            week.SelectedDayIndex = selectedDayIndex;
        }
    }


    
    /// <summary>
    /// Linear scan over the row's days. Returns -1 when the date is not in the row, which clears
    /// any earlier selection in it.
    /// </summary>
    private int GetSelectedDayIndex(DatePickerMonthWeekVM week, AppDate date)
    {
        for (int i = 0; i < week.Days.Length; i++)
        {
            if (week.Days[i].Day == date)
                return i;                
        }

        return -1;
    }
}
