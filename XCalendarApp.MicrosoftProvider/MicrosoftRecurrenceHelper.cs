/*
 * Converts recurrence rules between Microsoft's patterned-recurrence JSON shape and the app's
 * RecurrencePatternBase model. GetRecurrencePattern reads a pattern type string plus a range and
 * builds the matching model class. GetMicrosoftPattern goes the other way, casting on PatternType.
 * Private helpers translate the pieces: week-of-month index names to and from integers, day-name
 * lists to and from RecurrenceDayOfWeekType, and range types to and from RecurrencePatternEnding.
 * The two directions use matching values, so a rule that is written out and read back keeps its
 * shape. For example, Weekday becomes five day names and is read back as Weekday because the list
 * has five entries.
 */
using XCalendarApp.Model.Recurrences;
using XCalendarApp.MicrosoftProvider.ProviderTypes;
using BraneLin.Apps.Common.ExceptionHandling;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Common.TimeZones;
using XCalendarApp.Common.DateTimes;

namespace XCalendarApp.MicrosoftProvider
{
    public class MicrosoftRecurrenceHelper
    {
        /// <summary>
        /// The ending is worked out first and shared by every branch. A pattern type string that
        /// matches no branch leaves the result null.
        /// </summary>
        public static RecurrencePatternBase GetRecurrencePattern(TZDateTime startDateTime, MSPatternedRecurrence recurrenceType)
        {
            var pattern = recurrenceType.Pattern;
            var ending = GetRecurrencePatternEnding(startDateTime, recurrenceType);
            RecurrencePatternBase ourPattern = null;

            if (pattern.Type == "Daily")
            {
                ourPattern = new RecurrencePatternDaily(pattern.Interval, ending);
            }

            if (pattern.Type == "Weekly")
            {
                // Days.ParseDayString turns the Microsoft day names into a list of DayOfWeek
                // values for the weekly model.
                var dayList = Days.ParseDayString(pattern.DaysOfWeek);
                ourPattern = new RecurrencePatternWeekly(pattern.Interval, ending, dayList);
            }

            if (pattern.Type == "AbsoluteMonthly")
            {
                ourPattern = new RecurrencePatternAbsoluteMonthly(pattern.Interval, ending, pattern.DayOfMonth, false);
            }

            if (pattern.Type == "RelativeMonthly")
            {
                ourPattern = new RecurrencePatternRelativeMonthly(pattern.Interval, ending, MicrosoftDayOfWeekTypeToRecurrenceDayOfWeekType(pattern.DaysOfWeek), DayOfWeekIndexToInt(pattern.Index));
            }

            if (pattern.Type == "AbsoluteYearly")
            {
                // Both yearly branches pass 1 as the interval instead of pattern.Interval.
                ourPattern = new RecurrencePatternAbsoluteYearly(1, ending, pattern.DayOfMonth, pattern.Month, false);
            }

            if (pattern.Type == "RelativeYearly")
            {
                ourPattern = new RecurrencePatternRelativeYearly(1, ending, MicrosoftDayOfWeekTypeToRecurrenceDayOfWeekType(pattern.DaysOfWeek), DayOfWeekIndexToInt(pattern.Index), pattern.Month);
            }

            return ourPattern;
        }

        /// <summary>
        /// "First" to "Fourth" become 1 to 4. Any other string, "Last" among them, becomes -1,
        /// which IntToDayOfWeekIndex writes back as "Last".
        /// </summary>
        private static int DayOfWeekIndexToInt(string dayOfWeekIndex)
        {
            switch (dayOfWeekIndex)
            {
                case "First":
                    return 1;

                case "Second":
                    return 2;

                case "Third":
                    return 3;

                case "Fourth":
                    return 4;

                default:
                    return -1;
            }
        }

        /// <summary>
        /// The grouped type is chosen from the number of days alone. Seven days give Day, five give
        /// Weekday and two give WeekendDay, without checking which days they are. A single day maps
        /// to its own value. Any other count, zero included, reaches the NotImplementedException.
        /// </summary>
        private static RecurrenceDayOfWeekType MicrosoftDayOfWeekTypeToRecurrenceDayOfWeekType(List<string> daysOfWeek)
        {
            switch (daysOfWeek.Count)
            {
                case 7:
                    return RecurrenceDayOfWeekType.Day;

                case 5:
                    return RecurrenceDayOfWeekType.Weekday;

                case 2:
                    return RecurrenceDayOfWeekType.WeekendDay;

                case 1:
                    var dayOfWeek = Days.ParseDayString(daysOfWeek).First();
                    switch (dayOfWeek)
                    {
                        case DayOfWeek.Sunday:
                            return RecurrenceDayOfWeekType.Sunday;
                        case DayOfWeek.Monday:
                            return RecurrenceDayOfWeekType.Monday;
                        case DayOfWeek.Tuesday:
                            return RecurrenceDayOfWeekType.Tuesday;
                        case DayOfWeek.Wednesday:
                            return RecurrenceDayOfWeekType.Wednesday;
                        case DayOfWeek.Thursday:
                            return RecurrenceDayOfWeekType.Thursday;
                        case DayOfWeek.Friday:
                            return RecurrenceDayOfWeekType.Friday;
                        case DayOfWeek.Saturday:
                            return RecurrenceDayOfWeekType.Saturday;
                    }
                    break;
            }

            throw new NotImplementedException("MS Unknown DayOfWeek");
        }

        /// <summary>
        /// The "EndDate" range is read as a date in the recurrence's own time zone. The start's
        /// time of day is then added to it, so the last allowed occurrence is compared at the same
        /// clock time as the series start. For example, a start at 09:30 moves the end date to
        /// 09:30 on that day. "Numbered" keeps the occurrence count. Any other range type, "NoEnd"
        /// among them, gives null, meaning no ending.
        /// </summary>
        private static RecurrencePatternEnding GetRecurrencePatternEnding(TZDateTime startDateTime, MSPatternedRecurrence recurrenceType)
        {
            var range = recurrenceType.Range;
            if (range.Type == "EndDate")
            {
                var endDateUTC = range.EndDate.Value;
                var timeZone = TimeZoneHelper.Instance.GetTimeZone(range.RecurrenceTimeZone);
                var endDate = new TZDateTime(endDateUTC, timeZone.DallaLinId);
                // Subtracting startDateTime.Date from startDateTime leaves only its time of day.
                endDate = endDate.Add(startDateTime - startDateTime.Date);
                return new RecurrencePatternEnding(endDate);
            }
            if (range.Type == "Numbered")
            {
                return new RecurrencePatternEnding(range.NumberOfOccurrences);
            }

            return null;
        }

        /// <summary>
        /// The range receives only the start's date part. The ending is taken from the pattern
        /// itself.
        /// </summary>
        public static MSPatternedRecurrence GetMicrosoftPattern(TZDateTime startDateTime, RecurrencePatternBase pattern)
        {
            return new MSPatternedRecurrence
            {
                Pattern = GetMicrosoftRecurrencePattern(pattern),
                Range = GetMicrosoftRange(startDateTime.Date, pattern.Ending)
            };
        }


        private static MSRecurrenceRange GetMicrosoftRange(TZDateTime startDate, RecurrencePatternEnding recurrencePatternEnding)
        {
            // A TimeZoneId of 0 leaves RecurrenceTimeZone null, so no Windows time zone id is
            // sent.
            string winTimeZoneId = null;
            if (startDate.TimeZoneId != 0)
                winTimeZoneId = TimeZoneHelper.Instance.GetTimeZone(startDate.TimeZoneId).WindowsTimeZoneId;

            if (recurrencePatternEnding != null)
            {
                // A count is checked before an end date, so an ending that carries both is written
                // as "Numbered".
                if (recurrencePatternEnding.ByNumber.HasValue)
                {
                    return new MSRecurrenceRange
                    {
                        Type = "Numbered",
                        NumberOfOccurrences = recurrencePatternEnding.ByNumber.Value,
                        RecurrenceTimeZone = winTimeZoneId,
                        StartDate = startDate.UnspecifiedDateTime
                    };
                }
                if (recurrencePatternEnding.ByDate.HasValue)
                {
                    return new MSRecurrenceRange
                    {
                        Type = "EndDate",
                        RecurrenceTimeZone = winTimeZoneId,
                        EndDate = recurrencePatternEnding.ByDate.Value.UnspecifiedDateTime,
                        StartDate = startDate.UnspecifiedDateTime
                    };
                }
            }


            // Reached when there is no ending, or when the ending has neither a count nor a date.
            return new MSRecurrenceRange
            {
                Type = "NoEnd",
                RecurrenceTimeZone = winTimeZoneId,
                StartDate = startDate.UnspecifiedDateTime
            };

        }

        private static MSRecurrencePattern GetMicrosoftRecurrencePattern(RecurrencePatternBase basePattern)
        {
            // Each case casts to the concrete class that goes with PatternType. A PatternType with
            // no case throws.
            switch (basePattern.PatternType)
            {
                case RecurrencePatternType.Daily:
                    var dailyPattern = (RecurrencePatternDaily)basePattern;
                    return new MSRecurrencePattern
                    {
                        Type = "Daily",
                        Interval = dailyPattern.Interval
                    };

                case RecurrencePatternType.Weekly:
                    var weeklyPattern = (RecurrencePatternWeekly)basePattern;
                    return new MSRecurrencePattern
                    {
                        Type = "Weekly",
                        Interval = weeklyPattern.Interval,
                        DaysOfWeek = weeklyPattern.DaysOfWeek.Select(d => d.ToString()).ToList()
                    };

                case RecurrencePatternType.AbsoluteMonthly:
                    var absoluteMonthly = (RecurrencePatternAbsoluteMonthly)basePattern;

                    return new MSRecurrencePattern
                    {
                        Type = "AbsoluteMonthly",
                        Interval = absoluteMonthly.Interval,
                        DayOfMonth = absoluteMonthly.DayOfMonth
                    };

                case RecurrencePatternType.RelativeMonthly:
                    var relativeMonthly = (RecurrencePatternRelativeMonthly)basePattern;

                    return new MSRecurrencePattern
                    {
                        Type = "RelativeMonthly",
                        Interval = relativeMonthly.Interval,
                        DaysOfWeek = RecurrenceDayOfWeekTypeToExchangeDayOfWeekType(relativeMonthly.RecurrenceDayOfWeekType),
                        Index = IntToDayOfWeekIndex(relativeMonthly.DayOfWeekIndex)
                    };

                case RecurrencePatternType.AbsoluteYearly:

                    var absoluteYearly = (RecurrencePatternAbsoluteYearly)basePattern;

                    return new MSRecurrencePattern
                    {
                        Type = "AbsoluteYearly",
                        DayOfMonth = absoluteYearly.DayOfMonth,
                        Interval = absoluteYearly.Interval,
                        Month = absoluteYearly.MonthOfYear
                    };

                case RecurrencePatternType.RelativeYearly:
                    var relativeYearly = (RecurrencePatternRelativeYearly)basePattern;

                    return new MSRecurrencePattern
                    {
                        Type = "RelativeYearly",
                        DaysOfWeek = RecurrenceDayOfWeekTypeToExchangeDayOfWeekType(relativeYearly.RecurrenceDayOfWeekType),
                        Index = IntToDayOfWeekIndex(relativeYearly.DayOfWeekIndex),
                        Interval = relativeYearly.Interval,
                        Month = relativeYearly.MonthOfYear
                    };
                default:
                    throw ExceptionCreator.CreateNotImplementedException();
            }
        }

        /// <summary>
        /// Expands a grouped day type into explicit day names: Weekday gives Monday to Friday (5),
        /// WeekendDay gives Saturday and Sunday (2), and Day gives all 7. These counts are the ones
        /// MicrosoftDayOfWeekTypeToRecurrenceDayOfWeekType uses when reading the list back.
        /// </summary>
        private static List<string> RecurrenceDayOfWeekTypeToExchangeDayOfWeekType(RecurrenceDayOfWeekType dayOfWeekType)
        {
            var daysList = new List<DayOfWeek>();
            switch (dayOfWeekType)
            {
                case RecurrenceDayOfWeekType.Sunday:
                    daysList.Add(DayOfWeek.Sunday);
                    break;
                case RecurrenceDayOfWeekType.Monday:
                    daysList.Add(DayOfWeek.Monday);
                    break;
                case RecurrenceDayOfWeekType.Tuesday:
                    daysList.Add(DayOfWeek.Tuesday);
                    break;
                case RecurrenceDayOfWeekType.Wednesday:
                    daysList.Add(DayOfWeek.Wednesday);
                    break;
                case RecurrenceDayOfWeekType.Thursday:
                    daysList.Add(DayOfWeek.Thursday);
                    break;
                case RecurrenceDayOfWeekType.Friday:
                    daysList.Add(DayOfWeek.Friday);
                    break;
                case RecurrenceDayOfWeekType.Saturday:
                    daysList.Add(DayOfWeek.Saturday);
                    break;
                case RecurrenceDayOfWeekType.Weekday:
                    daysList.Add(DayOfWeek.Monday);
                    daysList.Add(DayOfWeek.Tuesday);
                    daysList.Add(DayOfWeek.Wednesday);
                    daysList.Add(DayOfWeek.Thursday);
                    daysList.Add(DayOfWeek.Friday);
                    break;

                case RecurrenceDayOfWeekType.WeekendDay:
                    daysList.Add(DayOfWeek.Saturday);
                    daysList.Add(DayOfWeek.Sunday);
                    break;

                case RecurrenceDayOfWeekType.Day:
                    daysList.Add(DayOfWeek.Monday);
                    daysList.Add(DayOfWeek.Tuesday);
                    daysList.Add(DayOfWeek.Wednesday);
                    daysList.Add(DayOfWeek.Thursday);
                    daysList.Add(DayOfWeek.Friday);
                    daysList.Add(DayOfWeek.Saturday);
                    daysList.Add(DayOfWeek.Sunday);
                    break;

                default:
                    throw new NotImplementedException("Unknown DayOfWeek: " + dayOfWeekType.ToString());
            }

            return daysList.Select(d => d.ToString()).ToList();
        }

        /// <summary>
        /// The inverse of DayOfWeekIndexToInt, with -1 written as "Last". Values other than 1 to 4
        /// and -1 throw.
        /// </summary>
        private static string IntToDayOfWeekIndex(int index)
        {
            switch (index)
            {
                case 1:
                    return "First";

                case 2:
                    return "Second";

                case 3:
                    return "Third";

                case 4:
                    return "Fourth";

                case -1:
                    return "Last";

                default:
                    throw ExceptionCreator.CreateNotImplementedException();
            }
        }

    }
}
