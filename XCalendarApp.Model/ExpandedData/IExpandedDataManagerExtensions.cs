/*
 * Picks the end time for expanding data: about twenty-five months past today, unless the current
 * end is already near that.
 */
using XCalendarApp.Common.Timezones.DateTimes;


namespace XCalendarApp.Model.ExpandedData;

internal static class IExpandedDataManagerExtensions {
    public static UtcDateTime GetNewEndDateTime(this IExpandedDataManager expandedDataManager) {
        UtcDateTime todayDate = UtcDateTime.Today;
        UtcDateTime endDateLowerBoundTime = todayDate.AddMonths(25);
        UtcDateTime actualEndTime = expandedDataManager.GetCurrentRange().UtcExpandedEndDateTime;
        
        // Extends only when the current end is over a month short, e.g. a current end at today+24
        // months is returned unchanged.
        if (endDateLowerBoundTime > actualEndTime.AddMonths(1))
            return endDateLowerBoundTime;
        return actualEndTime;
    }
}
