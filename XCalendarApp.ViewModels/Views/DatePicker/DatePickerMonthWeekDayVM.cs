/*
 * One day cell of a date-picker week: the date, flags for today and for dates before the minimum,
 * and a header color derived from those flags. Selecting a day forwards its date to the owning
 * DatePickerMonthsVM, except for days before the minimum date.
 */
using BraneLin.Apps.Common.Drawing;
using PrideTia.Apps.ViewModels.Interfaces;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.ViewModels.Themes;


namespace XCalendarApp.ViewModels.Views.DatePicker;


public class DatePickerMonthWeekDayVM 
{
    private DatePickerMonthsVM? parentVM;


    public AppDate Day { get; set; }

    public int DayNumber => Day.Day;

    public bool IsLessThanMinimumDate { get; set; }

    public bool IsToday { get; set; }


    public static Color DayBackgroundColor => ThemeController.Instance.ChromeTransparentBackgroundColor;

    public Color DayHeaderTextColor
    {
        // Today takes priority, so today keeps the signal color even if it falls before the
        // minimum date. Other days before the minimum get the disabled color.
        get
        {            
            if (IsToday) return ThemeController.Instance.SignalColor;

            else if (!IsLessThanMinimumDate) return ThemeController.XColorDark;

            return ThemeController.XColorDarkDisabled;
        }
    }


        
    public DatePickerMonthWeekDayVM(DatePickerMonthsVM? parentVM)
    {
        this.parentVM = parentVM;
    }
            

    public void OnDaySelectedCommand()
    {
        if (IsLessThanMinimumDate)
            return;

        // With no parent the selection goes nowhere.
        parentVM?.SetSelectedDate(Day);
    }    
}
