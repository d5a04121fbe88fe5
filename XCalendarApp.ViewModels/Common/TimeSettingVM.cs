/*
 * Represents a reminder offset in minutes, where null means no reminder. The value is turned into
 * localized text built from weeks, days, hours and minutes. GetAppointmentReminderOptions supplies
 * the fixed choice list. FormattedValue (also used by ToString) goes through GetFormattedValue.
 * CompareTo orders the null option first.
 */
using BraneLin.Apps.Common.ExceptionHandling;
using XCalendarApp.Common;
using XCalendarApp.Common.Settings;

namespace XCalendarApp.ViewModels.Common;

public class TimeSettingVM : IComparable
{
    /// <summary>
    /// Optional text used instead of the computed wording when Minutes is exactly 0.
    /// </summary>
    public string FormattedValue0Minutes { get; protected set; }

    public TimeSettingVM(int? minutes)
    {
        Minutes = minutes;
    }

    public TimeSettingVM(int? minutes, string formattedValue0Minutes)
        : this(minutes)
    {
        FormattedValue0Minutes = formattedValue0Minutes;
    }

    /// <summary>
    /// Eighteen options from no reminder up to two weeks, in ascending order with null first; each
    /// entry uses the default 0-minute wording.
    /// </summary>
    public static List<TimeSettingVM> GetAppointmentReminderOptions()
    {
        return new List<TimeSettingVM>
        {
            new TimeSettingVM(null),
            new TimeSettingVM(0),
            new TimeSettingVM(5),
            new TimeSettingVM(10),
            new TimeSettingVM(15),
            new TimeSettingVM(30),
            new TimeSettingVM(45),
            new TimeSettingVM(60),
            new TimeSettingVM(2 * 60),
            new TimeSettingVM(3 * 60),
            new TimeSettingVM(4 * 60),
            new TimeSettingVM(6 * 60),
            new TimeSettingVM(12 * 60),
            new TimeSettingVM(18 * 60),
            new TimeSettingVM(24 * 60),
            new TimeSettingVM(48 * 60),
            new TimeSettingVM(7 * 24 * 60),
            new TimeSettingVM(14 * 24 * 60)
        };
    }

    public int? Minutes { get; private set; }

    public string FormattedValue
    {
        get
        {
            // Null is reported as the localized None and never reaches GetFormattedValue.
            if (Minutes == null)
                return Localizer.GetString("None");

            return GetFormattedValue(Minutes.Value);
        }
    }

    private string GetFormattedValue(int minutes)
    {
        List<string> textList = new List<string>();
        // A custom zero label wins over the computed "0 Minutes" text.
        if (minutes == 0 && FormattedValue0Minutes != null)
            return FormattedValue0Minutes;

        // Units are peeled off greedily from largest to smallest. For example, 1500 minutes gives
        // 1 Day (1440), leaving 60, which gives 1 Hour and then 0. The result is "1 Day And 1
        // Hour" in localized words.
        int weekInMinutes = 7 * 24 * 60;
        if (minutes >= weekInMinutes)
        {
            int numberOfWeeks = minutes / weekInMinutes;
            textList.Add(numberOfWeeks + " " + Localizer.GetString(numberOfWeeks == 1 ? "Week" : "Weeks"));
            minutes -= numberOfWeeks * weekInMinutes;
        }

        int dayInMinutes = 24 * 60;
        if (minutes >= dayInMinutes)
        {
            int numberOfDays = minutes / dayInMinutes;
            textList.Add(numberOfDays + " " + Localizer.GetString(numberOfDays == 1 ? "Day" : "Days"));
            minutes -= numberOfDays * dayInMinutes;
        }

        int hourInMinutes = 60;
        if (minutes >= hourInMinutes)
        {
            int numberOfHours = minutes / hourInMinutes;
            textList.Add(numberOfHours + " " + Localizer.GetString(numberOfHours == 1 ? "Hour" : "Hours"));
            minutes -= numberOfHours * hourInMinutes;
        }

        if (minutes > 0)
            textList.Add(minutes + " " + Localizer.GetString((minutes == 1) ? "Minute" : "Minutes"));

        // When the value is 0 and no custom label is set, the result is "0 Minutes".
        if (textList.Count == 0 && minutes == 0)
            textList.Add(0 + " " + Localizer.GetString("Minutes"));

        // The list holds at most four parts (weeks, days, hours, minutes). The last two are joined
        // with the localized And and any earlier ones with commas, e.g. "1 Week, 2 Days And 3
        // Hours".
        if (textList.Count == 1)
            return textList[0];
        else if (textList.Count == 2)
            return textList[0] + " " + Localizer.GetString("And") + " " + textList[1];
        else if (textList.Count == 3)
            return textList[0] + ", " + textList[1] + " " + Localizer.GetString("And") + " " + textList[2];
        else if (textList.Count == 4)
            return textList[0] + ", " + textList[1] + ", " + textList[2] + " " + Localizer.GetString("And") + " " + textList[3];

        // A negative value adds no parts, so it falls through to here; it is reported to the
        // global handler and an error string is returned instead of throwing.
        if (minutes < 0)
        {
            GlobalExceptionHandler.HandleUnexpectedError($"Unexpected negative number of minutes {minutes}");
            return $"ERROR {minutes} minutes";
        }
            

        throw new Exception($"Not possible, minutes {minutes}");
    }
    
    /// <summary>
    /// obj must be a TimeSettingVM. A null Minutes on this instance sorts before anything, and
    /// otherwise before a null on the other side; non-null values compare numerically.
    /// </summary>
    public int CompareTo(object obj)
    {
        TimeSettingVM datetime = (TimeSettingVM)obj;

        if (Minutes == null) return -1;
        if (datetime.Minutes == null) return 1;

        return Minutes.Value.CompareTo(datetime.Minutes.Value);
    }

    public override string ToString()
    {
        return FormattedValue;
    }

}
