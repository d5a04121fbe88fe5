/*
 * Gives a calendar item its place in a day view as fractions of one day: height and vertical
 * offset come from its start and end times, while width and horizontal offset are set from
 * outside.
 */
using System;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Native.ViewModels.Common;

namespace XCalendarApp.Native.ViewModels.DayView
{
    public class DayCalendarItemBase : CalendarItemBase, IDayCalendarItemLocation
    {
        #region IDayCalendarItemLocation Members

        public TimeSpan Duration
        {
            get { return AppEndDateTime - AppStartDateTime; }
        }

        public double RelativeWidth { get; set; }

        public double RelativeLocationX { get; set; }

        public double RelativeHeight
        {
            get { return Duration.TotalMinutes / (24 * 60); }
        }

        public double RelativeLocationY
        {
            get 
            {
                // Seconds are dropped, so a 09:30 start gives 570 minutes and a vertical offset of
                // 570/1440 ≈ 0.396.
                int totalMinutes = AppStartDateTime.Hour * 60 + AppStartDateTime.Minute;
                return totalMinutes / (double)(24 * 60); 
            }
        }

        #endregion
    }
}
