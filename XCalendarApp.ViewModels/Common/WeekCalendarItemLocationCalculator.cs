/*
 * Lays out the calendar items of one week in stacked rows. Each item gets a start column (0–6), a
 * span in days and the lowest row that is free at its start day. It also reports how many rows
 * each day needs. Items are placed in start order, and each is checked against the last item
 * already placed in a row, so the sort step must run first.
 */
using BraneLin.Apps.Common.ExceptionHandling;
using PrideTia.Apps.Common;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;

namespace XCalendarApp.ViewModels.Common;

public class WeekCalendarItemLocationCalculator
{
    public void Calculate(List<IWeekCalendarItemLocation> inputCalendarItems, AppDate weekStartDate, AppDate weekEndDate, out int[] totalAppointmentList)
    {
        List<IWeekCalendarItemLocation> calendarItems = new List<IWeekCalendarItemLocation>();
        // Earlier starts come first, and longer items come before shorter ones at the same start.
        // The ID gives a fixed order for exact ties, so the layout is repeatable.
        inputCalendarItems = inputCalendarItems
            .OrderBy(a => a.AppStartDateTime)
            .ThenByDescending(a => a.AppEndDateTime)
            .ThenBy(a => a.UniqueModelID.ID)
            .ToList();

        foreach (IWeekCalendarItemLocation inputCalendarItem in inputCalendarItems)
        {
            AppDate calendarItemStartDate = inputCalendarItem.AppStartDateTime.ToAppDate();
            // An end time past midnight counts its whole day. An item from Mon 10:00 to Tue 09:00
            // ends on Wed (2 days). One ending at Tue 00:00 ends on Tue (1 day).
            AppDate calendarItemEndDate = inputCalendarItem.AppEndDateTime > inputCalendarItem.AppEndDateTime.Date 
                ? inputCalendarItem.AppEndDateTime.ToAppDate().AddDays(1) 
                : inputCalendarItem.AppEndDateTime.ToAppDate();

            // Items that began in an earlier week are drawn from the first column.
            if (calendarItemStartDate < weekStartDate)
                calendarItemStartDate = weekStartDate;

            int startDay = (calendarItemStartDate - weekStartDate).Days;
            int numberOfDays = (calendarItemEndDate - calendarItemStartDate).Days;

            // A negative span means the end date is before the clamped start; it is reported with
            // all dates attached through the fatal error handler.
            if (numberOfDays < 0)
            {
                Exception e = new Exception("numberOfDays < 0");
                e.Data.Add("numberOfDays", numberOfDays.ToString());
                e.Data.Add("weekStartDate", weekStartDate.ToString("dd-MM-yyyyTHH:mm:sszzz", System.Globalization.CultureInfo.InvariantCulture));
                e.Data.Add("weekEndDate", weekEndDate.ToString("dd-MM-yyyyTHH:mm:sszzz", System.Globalization.CultureInfo.InvariantCulture));
                e.Data.Add("inputCalendarItem.StartDateTime", inputCalendarItem.AppStartDateTime.ToString("dd-MM-yyyyTHH:mm:sszzz", System.Globalization.CultureInfo.InvariantCulture));
                e.Data.Add("inputCalendarItem.EndDateTime", inputCalendarItem.AppEndDateTime.ToString("dd-MM-yyyyTHH:mm:sszzz", System.Globalization.CultureInfo.InvariantCulture));
                e.Data.Add("calendarItemStartDate", calendarItemStartDate.ToString("dd-MM-yyyyTHH:mm:sszzz", System.Globalization.CultureInfo.InvariantCulture));
                e.Data.Add("calendarItemEndDate", calendarItemEndDate.ToString("dd-MM-yyyyTHH:mm:sszzz", System.Globalization.CultureInfo.InvariantCulture));
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
            }

            // An item that starts and ends on the same date still takes one column.
            if (numberOfDays == 0)
                numberOfDays = 1;

            short row = 0;
            // Rows are tried from 0 upward until the last item in that row ends on or before this
            // item's start day.
            while (IsRowTaken(calendarItems, row, startDay))
            {
                row++;
            }

            inputCalendarItem.Row = row;
            inputCalendarItem.StartDay = (short)startDay;

            // The span is cut at the week's end only after the row is chosen, e.g. startDay 5 with
            // 4 days becomes 2 days.
            if (numberOfDays + startDay > 7)
                numberOfDays = 7 - startDay;

            inputCalendarItem.NumberOfDays = (short)numberOfDays;

            calendarItems.Add(inputCalendarItem);
        }

        totalAppointmentList = new int[7];
        for (int i = 0; i < 7; i++)
        {
            // A day's count is the highest row among the items covering it plus one, so rows 0 and
            // 2 on Wednesday give 3. LINQ Max over an empty nullable sequence returns null, giving
            // 0.
            int? max = calendarItems.Where(a => a.StartDay <= i && (a.StartDay + a.NumberOfDays) > i).Select(a => (int?)a.Row).Max();
            totalAppointmentList[i] = max == null ? 0 : (int)max + 1;
        }
    }

    private bool IsRowTaken(List<IWeekCalendarItemLocation> calendarItems, int row, int startDay)
    {
        // Because items arrive in start order and never overlap within a row, the last one added
        // to a row is the one that ends latest there.
        var previous = calendarItems.Where(a => a.Row == row).LastOrDefault();
        if (previous == null)
            return false;

        if (startDay >= (previous.StartDay + previous.NumberOfDays))
            return false;

        return true;
    }
}
