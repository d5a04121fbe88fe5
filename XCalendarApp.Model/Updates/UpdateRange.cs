/*
 * Accumulates which dates need redrawing after data changes. It keeps one span from the earliest
 * to the latest changed appointment time, plus flags for calendar months touched by contact
 * birthdays. An empty range starts with its minimum at the latest possible time and its maximum at
 * the earliest, so the first added appointment sets both bounds. Merge widens the span and ORs the
 * month flags. IsUpdated checks a date window against either one.
 */
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;

namespace XCalendarApp.Model.Updates
{
    /// <summary>
    /// An instance of this class can be used to track the updated range of appointments.
    /// This will be used to determine which controls need a redraw.
    /// </summary>
    public class UpdateRange
    {
        /// <summary>
        /// These are shared instances. Merge, AddAppointment and AddContactBirthday change the
        /// object they are called on, so calling them on All or None changes the value every user
        /// sees.
        /// </summary>
        public static readonly UpdateRange All = new UpdateRange(AppDateTime.MinValue, AppDateTime.MaxValue);
        public static readonly UpdateRange None = new UpdateRange(AppDateTime.MaxValue, AppDateTime.MinValue);

        protected AppDateTime MinUpdateDateTime;
        protected AppDateTime MaxUpdateDateTime;
        /// <summary>
        /// Index 0 is January. A flag covers that month in every year, so a birthday marks its
        /// month in every year.
        /// </summary>
        protected bool[] UpdatedMonths;

        public UpdateRange() : this(AppDateTime.MaxValue, AppDateTime.MinValue)
        { }

        protected UpdateRange(AppDateTime minUpdateTime, AppDateTime maxUpdateTime)
        {
            MinUpdateDateTime = minUpdateTime;
            MaxUpdateDateTime = maxUpdateTime;
            UpdatedMonths = new bool[12];
        }

        public void Merge(UpdateRange otherRange)
        {
            MinUpdateDateTime = Min(MinUpdateDateTime, otherRange.MinUpdateDateTime);
            MaxUpdateDateTime = Max(MaxUpdateDateTime, otherRange.MaxUpdateDateTime);

            for (int i = 0; i < UpdatedMonths.Length; i++)
            {
                if (otherRange.UpdatedMonths[i])
                    UpdatedMonths[i] = true;
            }
        }

        protected AppDateTime Min(AppDateTime d1, AppDateTime d2)
        {
            return d1 < d2 ? d1 : d2;
        }

        protected AppDateTime Max(AppDateTime d1, AppDateTime d2)
        {
            return d1 > d2 ? d1 : d2;
        }

        public void AddAppointment(IAppointmentFields appointmentFields)
        {
            AppDateTime minDate = appointmentFields.AppStartDateTime;
            AppDateTime maxDate = appointmentFields.AppEndDateTime;
            // A series can have occurrences at any date, so it widens the span to all time.
            if (appointmentFields.RecurrenceType == RecurrenceType.Series)
            {
                minDate = AppDateTime.MinValue;
                maxDate = AppDateTime.MaxValue;
            }

            MinUpdateDateTime = Min(MinUpdateDateTime, minDate);
            MaxUpdateDateTime = Max(MaxUpdateDateTime, maxDate);
        }

        public void AddContactBirthday(IContact contact)
        {
            if (contact.HasBirthDate)
            {
                // BirthDateMonth is 1-based; a value outside 1–12 throws IndexOutOfRangeException.
                UpdatedMonths[contact.BirthDateMonth - 1] = true;
            }
        }

        public bool IsUpdated(AppDate startDate, AppDate endDate)
        {
            // The comparisons are strict, so a span that only touches endDate or startDate is not
            // counted by this test.
            if (MinUpdateDateTime < endDate && MaxUpdateDateTime > startDate)
                return true;

            // Otherwise checks each month from the first day of startDate's month through endDate.
            // For example, 20 Jan to 5 Mar checks January, February and March.
            AppDate currDate = startDate.GetFirstDayOfMonth();
            do
            {
                // NOTE AppDate has 1-based month number
                var i = (currDate.Month - 1);
                if (UpdatedMonths[i])
                    return true;

                currDate = currDate.AddMonths(1);
            } while (currDate <= endDate);

            return false;
        }

        public bool IsNone()
        {
            // Only the untouched initial bounds with no birthday month count as empty; merging None
            // into a range keeps it unchanged.
            return MinUpdateDateTime == AppDateTime.MaxValue && MaxUpdateDateTime == AppDateTime.MinValue && !UpdatedMonths.Contains(true);
        }

        public override string ToString()
        {
            return string.Format("UpdateRange: MinUpdateDateTime {0}, MaxUpdateTime {1}", MinUpdateDateTime, MaxUpdateDateTime);
        }
    }
}
