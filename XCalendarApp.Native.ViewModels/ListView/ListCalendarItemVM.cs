/*
 * Holds one row of the list view: a calendar item placed on a single day, with the day's header
 * attached only to that day's first row, and a field-by-field equality check used when comparing
 * rebuilt lists.
 */
namespace XCalendarApp.Native.ViewModels.ListView
{
    using XCalendarApp.Common.Timezones;
    using XCalendarApp.Native.ViewModels.Common;

    public class ListCalendarItemVM : CalendarItemBase
    {
        public ListDayVM Header { get; set; }
        public AppDate Day { get; set; }
        public string TimeAndLocation { get; set; }

        /// <summary>
        /// Value comparison used to decide whether a rebuilt list differs.
        /// </summary>
        public bool Equals(ListCalendarItemVM y)
        {
            var x = this;
            // IDs are compared through their string form, and Header is not compared, so two rows
            // under different day objects can still be equal; y must not be null.
            if (x.UniqueModelID.ToString() != y.UniqueModelID.ToString())
            {
                return false;
            }
            if (x.Day != y.Day)
            {
                return false;
            }
            if (x.Color != y.Color)
            {
                return false;
            }
            if (x.Text != y.Text)
            {
                return false;
            }
            if (x.TimeAndLocation != y.TimeAndLocation)
            {
                return false;
            }
            if (x.RsvpStatus != y.RsvpStatus)
            {
                return false;
            }
            return true;
        }
    }

}
