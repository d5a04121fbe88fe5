/*
 * Lays out the calendar items of one week for the year view, where only the first row is laid out
 * in full. Items are sorted and converted to start columns and spans the same way as in the week
 * calculator. Overlaps in row 0 are resolved by trimming the later item's start. An item that
 * still cannot fit is sent to row 1 as a single day at column 1. No per-day totals are produced,
 * and spans are not clamped to the week.
 */
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;

namespace XCalendarApp.ViewModels.Common;

public class YearViewWeekCalendarItemLocationCalculator
{
    public void Calculate(List<IWeekCalendarItemLocation> inputCalendarItems, AppDate weekStartDate, AppDate weekEndDate)
    {
        List<IWeekCalendarItemLocation> calendarItems = new List<IWeekCalendarItemLocation>();
        inputCalendarItems = inputCalendarItems
            .OrderBy(a => a.AppStartDateTime)
            .ThenByDescending(a => a.AppEndDateTime)
            .ThenBy(a => a.UniqueModelID.ID)
            .ToList();

        foreach (IWeekCalendarItemLocation inputCalendarItem in inputCalendarItems)
        {
            AppDate calendarItemStartDate = inputCalendarItem.AppStartDateTime.ToAppDate();
            AppDate calendarItemEndDate = inputCalendarItem.AppEndDateTime > inputCalendarItem.AppEndDateTime.Date ? inputCalendarItem.AppEndDateTime.ToAppDate().AddDays(1) : inputCalendarItem.AppEndDateTime.ToAppDate();

            if (calendarItemStartDate < weekStartDate)
                calendarItemStartDate = weekStartDate;

            int startDay = (calendarItemStartDate - weekStartDate).Days;
            int numberOfDays = (calendarItemEndDate - calendarItemStartDate).Days;

            if (numberOfDays == 0)
                numberOfDays = 1;

            short row = 0;
            // IsRowTaken may rewrite startDay and numberOfDays by ref, and the adjusted values are
            // the ones stored on the item.
            while (IsRowTaken(calendarItems, row, ref startDay, ref numberOfDays))
            {
                row++;
            }

            inputCalendarItem.Row = row;
            inputCalendarItem.StartDay = (short)startDay;
            inputCalendarItem.NumberOfDays = (short)numberOfDays;

            calendarItems.Add(inputCalendarItem);
        }
    }

    private bool IsRowTaken(List<IWeekCalendarItemLocation> calendarItems, int row, ref int startDay, ref int numberOfDays)
    {
        // Any row after 0 is always accepted, so an item never goes below row 1, and its position
        // is forced to column 1 for one day.
        if (row > 0)
        {
            startDay = 1;
            numberOfDays = 1;
            return false;
        }

        var previous = calendarItems.Where(a => a.Row == row).LastOrDefault();
        var previousNextDay = 0;
        if (previous != null)
        {
            previousNextDay = previous.StartDay + previous.NumberOfDays;
        }

        // With an earlier item in row 0 covering columns 0–2 (previousNextDay 3), an item at
        // startDay 1 for 4 days ends at column 4. It is trimmed to start at 3 for 2 days.
        var currentLastDay = startDay + (numberOfDays - 1);

        // Only an item ending before the previous one's next free column is rejected from row 0.
        // An item at column 1 for 1 day in the example above ends at 1, which is less than 3.
        if (currentLastDay >= previousNextDay)
        {
            if (startDay < previousNextDay)
                startDay = previousNextDay;

            numberOfDays = currentLastDay - startDay + 1;

            return false;
        }

        return true;
    }
}
