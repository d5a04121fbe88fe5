/*
 * Supplies 24 hour-of-day labels in either 24-hour or AM/PM form. Both arrays are built once in
 * the static constructor. The Hours getter checks the current TimeDisplayFormat setting on each
 * read.
 */
using XCalendarApp.Common.Configuration;
using XCalendarApp.Common.Extensions;
using XCalendarApp.Common.Platform;
using XCalendarApp.Common.Settings;

namespace XCalendarApp.Native.ViewModels.Common
{
    public class HoursVM
    {
        static string[] hours24 { get; set; }
        static string[] hoursAmPm { get; set; }

        public static string[] Hours
        {
            get
            {
                // Any format other than TwentyfourHour falls back to the AM/PM labels.
                if (ApplicationSettings.Instance.TimeDisplayFormat != TimeDisplayFormat.TwentyfourHour)
                {
                    return hoursAmPm;
                }
                else
                {
                    return hours24;
                }
            }
        }

        static HoursVM()
        {
            hours24 = new string[24];
            hoursAmPm = new string[24];
            for (int i = 0; i < 24; i++)
            {
                // Hour 0 maps to 12 AM and hour 12 to 12 PM; for example, i = 13 gives 1 PM.
                int pmAmHour = i % 12;
                if (pmAmHour == 0)
                {
                    pmAmHour = 12;
                }
                string amPm = i >= 12 ? "PM" : "AM";
                // The form factor is read only once, in the static constructor. Desktop labels
                // look like "13:00" and "1 PM". Others use the bare hour and the lowercased
                // Left(1) of the marker.
                if (DeviceInfo.FormFactor == FormFactorType.Desktop)
                {
                    hours24[i] = i.ToString() + ":00";
                    hoursAmPm[i] = pmAmHour.ToString() + " " + amPm;
                }
                else
                {
                    hours24[i] = i.ToString();
                    hoursAmPm[i] = pmAmHour.ToString() + amPm.Left(1).ToLower();
                }
            }
        }

    }
}
