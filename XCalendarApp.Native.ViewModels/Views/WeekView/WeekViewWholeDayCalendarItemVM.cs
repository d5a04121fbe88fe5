using XCalendarApp.Native.ViewModels.Common;

namespace XCalendarApp.Native.ViewModels.Views.WeekView
{
    /// <summary>
    /// Whole-day item placed in the week grid by start day, span in days and row.
    /// </summary>
    public class WeekViewWholeDayCalendarItemVM : CalendarItemBase, IWeekCalendarItemLocation
    {
        /// <summary>
        /// Gets or sets the start day that is to be used to calculate the position of the event.
        /// This position will be set dynamically based on the day of the week that it is meant
        /// to be displayed on. 
        /// </summary>
        /// <value>
        /// Value will be set dynamically, value is not set.
        /// </value>
        public short StartDay { get; set; }
        /// <summary>
        /// Determines how long the whole day event is to be shown on the screen. This number 
        /// is used in conjunction with the start day.
        /// </summary>
        /// <value>
        /// Value will be set dynamically, value is not set.
        /// </value>
        public short NumberOfDays { get; set; }
        /// <summary>
        /// Gets or sets the row of the event.
        /// </summary>
        /// <value>
        /// Value will be set dynamically, value is not set.
        /// </value>
        public short Row { get; set; }
    }
}
