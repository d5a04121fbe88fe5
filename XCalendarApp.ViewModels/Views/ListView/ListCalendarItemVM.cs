/*
 * A list-view row for one calendar entry under a given day. It carries the entry's formatted time
 * and location, and has a field-by-field equality check that ListDayVM.Equals uses to compare item
 * lists.
 */
using PrideTia.Apps.ViewModels.Common;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Extensions;
using BraneLin.Apps.Common.Drawing;
using XCalendarApp.Common.Timezones.DateTimes;

namespace XCalendarApp.ViewModels.Views.ListView
{
    public class ListCalendarItemVM : CalendarItemBase
    {
        public ListDayVM Header { get; set; }

        public AppDate Day { get; set; }

        public string TimeAndLocation { get; set; }

        /// <summary>
        /// Compares the ID (by its string form), day, colour, text, time and location, and RSVP
        /// status. Header is not compared.
        /// </summary>
        public bool Equals(ListCalendarItemVM y)
        {
            var x = this;
            if (x.UniqueModelID.ToString() != y.UniqueModelID.ToString()) return false;
            if (x.Day != y.Day) return false;
            if (x.Color != y.Color) return false;
            if (x.Text != y.Text) return false;
            if (x.TimeAndLocation != y.TimeAndLocation) return false;
            if (x.RsvpStatus != y.RsvpStatus) return false;
            return true;
        }
    }
}
