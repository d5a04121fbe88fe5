/*
 * Holds an optional duration in minutes and renders it as localized text such as "1 Day and 2
 * Hours"; a null duration reads as "None". GetAppointmentReminderOptions builds the fixed reminder
 * choices, and CompareTo orders them so that a null duration sorts before any set one.
 */
using System;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Localization;
using System.Collections.Generic;

namespace PrideTia.Apps.ViewModels.Common;

public class TimeSettingVM : IComparable
{
    /// <summary>
    /// Optional override text returned instead of the computed string when Minutes is exactly 0.
    /// </summary>
    public string FormattedValue0Minutes { get; protected set; }
    private readonly ILocalizer _localizer = XDependencyService.Get<ILocalizer>();

    public TimeSettingVM(int? minutes)
    {
        Minutes = minutes;
    }

    public TimeSettingVM(int? minutes, string formattedValue0Minutes) : this(minutes)
    {
        this.FormattedValue0Minutes = formattedValue0Minutes;
    }

    public int? Minutes { get; private set; }

    public string FormattedValue
    {
        get
        {
            if (Minutes.HasValue == false)
            {
                return _localizer.GetString("None");
            }

            return GetFormattedValue(Minutes.Value);
        }
    }

    /// <summary>
    /// Builds a new list on each call, ordered from the null "None" entry through increasing
    /// minutes up to two weeks.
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
            new TimeSettingVM(120),
            new TimeSettingVM(180),
            new TimeSettingVM(240),
            new TimeSettingVM(360),
            new TimeSettingVM(720),    // Half a day
            new TimeSettingVM(1080),   // Three quarters of a day
            new TimeSettingVM(1440),   // 1 day
            new TimeSettingVM(2880),   // 2 days
            new TimeSettingVM(10080),  // 1 week
            new TimeSettingVM(20160),  // 2 weeks
        };
    }

    /// <summary>
    /// Splits minutes greedily into weeks, days, hours and minutes, skipping units that come out
    /// zero, then joins the parts with commas and a localized "And" before the last. Example: 1530
    /// gives 1 Day (90 left), 1 Hour (30 left) and 30 Minutes, joined as "1 Day, 1 Hour And 30
    /// Minutes" with localized words.
    /// </summary>
    private String GetFormattedValue(Int32 minutes)
    {
        var list = new List<String>();

        if (minutes == 0 && FormattedValue0Minutes != null)
        {
            return FormattedValue0Minutes;
        }

        // Week
        if (minutes >= 10080)
        {
            // Integer division gives whole weeks; the remainder carries on to the smaller units.
            var w = minutes / 10080;
            list.Add(String.Concat(w.ToString(), " ", _localizer.GetString(w == 1 ? "Week" : "Weeks")));
            minutes = minutes - (w * 10080);
        }

        // Day
        if (minutes >= 1440)
        {
            var d = minutes / 1440;
            list.Add(String.Concat(d.ToString(), " ", _localizer.GetString(d == 1 ? "Day" : "Days")));
            minutes = minutes - (d * 1440);
        }

        // Hour
        if (minutes >= 60)
        {
            var h = minutes / 60;
            list.Add(String.Concat(h.ToString(), " ", _localizer.GetString(h == 1 ? "Hour" : "Hours")));
            minutes = minutes - (h * 60);
        }

        // Minute
        if (minutes > 0)
        {
            list.Add(String.Concat(minutes.ToString(), " ", _localizer.GetString(minutes == 1 ? "Minute" : "Minutes")));
        }

        // Reached only for 0 minutes without an override, which would otherwise produce no parts.
        if (list.Count == 0 && minutes == 0)
        {
            list.Add(String.Concat(0.ToString(), " ", _localizer.GetString("Minutes")));
        }

        if (list.Count == 1)
        {
            return list[0];
        }

        if (list.Count == 2)
        {
            return list[0] + " " + _localizer.GetString("And") + " " + list[1];
        }

        if (list.Count == 3)
        {
            return list[0] + ", " + list[1] + " " + _localizer.GetString("And") + " " + list[2];
        }

        if (list.Count == 4)
        {
            return list[0] + ", " + list[1] + ", " + list[2] + " " + _localizer.GetString("And") + " " + list[3];
        }

        // Negative input skips every unit and the zero fallback, leaving the list empty, so it is
        // reported and rendered as an error text here.
        if (minutes < 0)
        {
            GlobalExceptionHandler.HandleUnexpectedError($"Unexpected negative number of minutes {minutes}");
            return $"ERROR {minutes} minutes";
        }

        throw new Exception($"Not possible, minutes {minutes}");
    }

    // Implementation of IComparable
    public int CompareTo(object obj)
    {
        // A null duration on this side sorts first; otherwise a null on the other side sorts after
        // this one.
        TimeSettingVM timeSettingVM = (TimeSettingVM)obj;

        if (Minutes.HasValue == false)
        {
            return -1;
        }

        if (timeSettingVM.Minutes.HasValue == false)
        {
            return 1;
        }

        return Minutes.Value.CompareTo(timeSettingVM.Minutes.Value);
    }

    /// <summary>
    /// Lets controls that display items through ToString show the formatted duration.
    /// </summary>
    public override String ToString()
    {
        return FormattedValue;
    }
}
