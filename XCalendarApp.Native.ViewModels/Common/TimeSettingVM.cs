/*
 * Represents an optional duration in minutes, such as a reminder lead time, and turns it into
 * localized text. A null value displays as "None". Zero can show a caller-given text. Other values
 * are split into weeks, days, hours and minutes and joined with commas and a localized "And". A
 * static factory returns the fixed reminder choices in ascending order, and CompareTo orders
 * values by minutes.
 */
using System;
using System.Collections.Generic;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Localization;

namespace XCalendarApp.Native.ViewModels.Common
{
    public class TimeSettingVM : IComparable
    {

        /// <summary>
        /// Null means no value and is shown as "None"; it is not the same as zero.
        /// </summary>
        public int? Minutes { get; private set; }
        /// <summary>
        /// Optional text shown instead of "0 Minutes" when Minutes is zero; it is null with the
        /// one-argument constructor.
        /// </summary>
        public string FormattedValue0Minutes { get; protected set; }

        public string FormattedValue
        {
            get
            {
                if (Minutes.HasValue == false)
                {
                    return Localizer.GetString("None");
                }

                return GetFormattedValue(Minutes.Value);
            }
        }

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
        /// Splits the value greedily from largest unit to smallest, adding only units with a
        /// nonzero count. For example, 1530 minutes is 1 day, 1 hour and 30 minutes, giving "1 Day,
        /// 1 Hour And 30 Minutes" with localized words. Singular or plural words are picked per
        /// count.
        /// </summary>
        string GetFormattedValue(int minutes)
        {
            List<string> items = new List<string>();

            if (minutes == 0 && FormattedValue0Minutes != null)
            {
                return FormattedValue0Minutes;
            }
            int minutesPerWeek = 7 * 24 * 60;
            if (minutes >= minutesPerWeek)
            {
                int weeks = minutes / minutesPerWeek;
                items.Add(weeks.ToString() + " " + Localizer.GetString(weeks == 1 ? "Week" : "Weeks"));
                minutes -= weeks * minutesPerWeek;
            }
            int minutesPerDay = 24 * 60;
            if (minutes >= minutesPerDay)
            {
                int days = minutes / minutesPerDay;
                items.Add(days.ToString() + " " + Localizer.GetString(days == 1 ? "Day" : "Days"));
                minutes -= days * minutesPerDay;
            }
            int minutesPerHour = 60;
            if (minutes >= minutesPerHour)
            {
                int hours = minutes / minutesPerHour;
                items.Add(hours.ToString() + " " + Localizer.GetString(hours == 1 ? "Hour" : "Hours"));
                minutes -= hours * minutesPerHour;
            }
            if (minutes > 0)
            {
                items.Add(minutes.ToString() + " " + Localizer.GetString(minutes == 1 ? "Minute" : "Minutes"));
            }

            // This is reached only for an input of zero without an override, producing "0
            // Minutes".
            if (items.Count == 0 && minutes == 0) //must be zero for this to happen
            {
                items.Add(0.ToString() + " " + Localizer.GetString("Minutes"));
            }

            // At most four units exist, so for zero or positive input one of these four joins
            // always returns.
            if (items.Count == 1)
            {
                return items[0];
            }
            if (items.Count == 2)
            {
                return items[0] + " " + Localizer.GetString("And") + " " + items[1];
            }
            if (items.Count == 3)
            {
                return items[0] + ", " + items[1] + " " + Localizer.GetString("And") + " " + items[2];
            }
            if (items.Count == 4)
            {
                return items[0] + ", " + items[1] + ", " + items[2] + " " + Localizer.GetString("And") + " " + items[3];
            }

            // Negative input adds no units and matches no join above. It is reported as an
            // unexpected error and shown as an "ERROR" text instead of throwing.
            if (minutes < 0)
            {
                GlobalExceptionHandler.HandleUnexpectedError(string.Format("Unexpected negative number of minutes {0}", minutes));
                return string.Format("ERROR {0} minutes", minutes);
            }
            throw new Exception(string.Format("Not possible, minutes {0}", minutes));
        }

        public static List<TimeSettingVM> GetAppointmentReminderOptions()
        {
            // The null entry comes first so "None" heads the list; the rest rise from zero to two
            // weeks.
            var list = new List<TimeSettingVM>()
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
                new TimeSettingVM(4 * 60),
                new TimeSettingVM(6 * 60),
                new TimeSettingVM(12 * 60),
                new TimeSettingVM(18 * 60),
                new TimeSettingVM(24 * 60),
                new TimeSettingVM(2 * 24 * 60),
                new TimeSettingVM(7 * 24 * 60),
                new TimeSettingVM(2 * 7 * 24 * 60)
            };
            return list;
        }

        public int CompareTo(object obj)
        {
            // The cast throws if obj is not a TimeSettingVM.
            TimeSettingVM vm = (TimeSettingVM)obj;
            // If this instance has no minutes, it always returns -1, even against another instance
            // without minutes. Otherwise an argument without minutes sorts first, and two values
            // compare by minutes.
            if (this.Minutes.HasValue == false)
            {
                return -1;
            }
            else if (vm.Minutes.HasValue == false)
            {
                return 1;
            }
            else
            {
                return 1 * Minutes.Value.CompareTo(vm.Minutes.Value);
            }
        }

        public override string ToString()
        {
            // Returns the same localized text as FormattedValue, so list controls that call
            // ToString show it directly.
            return this.FormattedValue;
        }

    }
}
