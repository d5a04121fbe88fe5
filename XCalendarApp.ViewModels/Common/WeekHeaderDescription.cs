/*
 * Builds the seven localized weekday names for a week header, beginning at the first day of the
 * week from ApplicationSettings. Names come from formatting consecutive dates in the current
 * culture. The three static properties choose the full name, the abbreviation, or its first
 * character, and each access builds a new instance that reads the setting again.
 */
using BraneLin.Apps.Common.Extensions;
using XCalendarApp.Common.Settings;

namespace XCalendarApp.ViewModels.Common;

public class WeekHeaderDescription
{
    private const string ShortWeekdayPattern = "ddd";
    private const string LongWeekdayPattern = "dddd";

    private WeekHeaderDescription(string datePattern)
    {
        // Dates counted from this known Monday yield the weekday names in order, so only the
        // starting offset has to change.
        DateTime newDate = new DateTime(2013, 4, 1);//It was a Monday 
        // Going back one day starts the week on Sunday and two days starts it on Saturday. Any
        // other setting falls through to the default and uses Monday.
        switch (ApplicationSettings.Instance.FirstDayOfWeek)
        {
            case DayOfWeek.Sunday:
                newDate = newDate.AddDays(-1);
                break;
            case DayOfWeek.Saturday:
                newDate = newDate.AddDays(-2);
                break;
            case DayOfWeek.Monday:
                break;
            default:
                break;
        }

        // "1" is not a date format here but a marker for one-letter names, taken as the first
        // character of the short name through SafeSubstring.
        if (datePattern == "1")
        {
            FirstDayOfWeek = newDate.AddDays(0).ToString(ShortWeekdayPattern).SafeSubstring(0, 1);
            SecondDayOfWeek = newDate.AddDays(1).ToString(ShortWeekdayPattern).SafeSubstring(0, 1);
            ThirdDayOfWeek = newDate.AddDays(2).ToString(ShortWeekdayPattern).SafeSubstring(0, 1);
            FourthDayOfWeek = newDate.AddDays(3).ToString(ShortWeekdayPattern).SafeSubstring(0, 1);
            FifthDayOfWeek = newDate.AddDays(4).ToString(ShortWeekdayPattern).SafeSubstring(0, 1);
            SixthDayOfWeek = newDate.AddDays(5).ToString(ShortWeekdayPattern).SafeSubstring(0, 1);
            SeventhDayOfWeek = newDate.AddDays(6).ToString(ShortWeekdayPattern).SafeSubstring(0, 1);
        }
        else
        {
            // Any other pattern is passed to DateTime.ToString as is, so "dddd" gives e.g.
            // "Monday" and "ddd" gives "Mon" in the current culture.
            FirstDayOfWeek = newDate.AddDays(0).ToString(datePattern);
            SecondDayOfWeek = newDate.AddDays(1).ToString(datePattern);
            ThirdDayOfWeek = newDate.AddDays(2).ToString(datePattern);
            FourthDayOfWeek = newDate.AddDays(3).ToString(datePattern);
            FifthDayOfWeek = newDate.AddDays(4).ToString(datePattern);
            SixthDayOfWeek = newDate.AddDays(5).ToString(datePattern);
            SeventhDayOfWeek = newDate.AddDays(6).ToString(datePattern);
        }
    }

    public static WeekHeaderDescription WeekHeaderLongDescription
    {
        get
        {
            return new WeekHeaderDescription(LongWeekdayPattern);
        }
    }

    public static WeekHeaderDescription WeekHeaderShortDescription
    {
        get
        {
            return new WeekHeaderDescription(ShortWeekdayPattern);
        }
    }

    public static WeekHeaderDescription WeekHeaderOneLetterDescription
    {
        get
        {
            return new WeekHeaderDescription("1");
        }
    }

    public string FirstDayOfWeek { get; protected set; }

    public string SecondDayOfWeek { get; protected set; }

    public string ThirdDayOfWeek { get; protected set; }

    public string FourthDayOfWeek { get; protected set; }

    public string FifthDayOfWeek { get; protected set; }

    public string SixthDayOfWeek { get; protected set; }

    public string SeventhDayOfWeek { get; protected set; }
}
