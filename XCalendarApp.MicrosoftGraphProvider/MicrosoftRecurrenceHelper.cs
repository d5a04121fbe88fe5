/*
 * Translates recurrence rules between the app's pattern classes and Graph's patternedRecurrence
 * shape, in both directions. GetRecurrencePattern reads the Graph pattern type string, builds the
 * matching app pattern and attaches an ending taken from the range. GetMicrosoftPattern goes the
 * other way: it builds the pattern part from PatternType and the range part from the ending. Small
 * static helpers convert day sets and week indexes, and all methods are static with no shared
 * state. Unknown day sets, indexes or app pattern types throw, while an unknown Graph pattern type
 * string gives null.
 */
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.MicrosoftProvider.ProviderTypes;
using XCalendarApp.Common.TimeZones;
using BraneLin.Apps.Common.ExceptionHandling;
using XCalendarApp.Model.Recurrences;

namespace XCalendarApp.MicrosoftGraphProvider;

/// <summary>
/// Converts recurrence rules in both directions between the app's pattern classes and Graph's
/// patternedRecurrence.
/// </summary>
public class MicrosoftRecurrenceHelper
{
    /// <summary>
    /// Returns null for an unknown pattern type string; the ending is worked out first and is
    /// shared by every type.
    /// </summary>
    public static RecurrencePatternBase? GetRecurrencePattern(TZDateTime startDateTime, MSPatternedRecurrence recurrenceType)
    {
        var microsoftPattern = recurrenceType.Pattern;
        // The ending is worked out before any type check, so even a type string that ends in null
        // still resolves the range, including the time zone lookup for an endDate range.
        var ending = GetRecurrencePatternEnding(startDateTime, recurrenceType);

        RecurrencePatternBase? pattern = null;
        // These are separate ifs, but only one can match because Type holds a single string. The
        // comparison is case-sensitive, so a value such as "Daily" matches none of them.
        if (microsoftPattern.Type == "daily")
        {
            pattern = new RecurrencePatternDaily(microsoftPattern.Interval, ending);
        }
        if (microsoftPattern.Type == "weekly")
        {
            // The Graph list of day names is parsed into a collection of days, and the whole
            // collection is passed on. The relative types below instead reduce the list to a
            // single day type.
            var daysOfWeek = XCalendarApp.Common.DateTimes.Days.ParseDayString(microsoftPattern.DaysOfWeek);
            pattern = new RecurrencePatternWeekly(microsoftPattern.Interval, ending, daysOfWeek);
        }
        if (microsoftPattern.Type == "absoluteMonthly")
        {
            pattern = new RecurrencePatternAbsoluteMonthly(microsoftPattern.Interval, ending, microsoftPattern.DayOfMonth, false);
        }
        if (microsoftPattern.Type == "relativeMonthly")
        {
            // The day list is reduced by its count alone, and the index string is turned into a
            // number. For example, the five names Monday to Friday with Index "second" give
            // Weekday and 2.
            pattern = new RecurrencePatternRelativeMonthly(microsoftPattern.Interval, ending, MicrosoftDayOfWeekTypeToRecurrenceDayOfWeekType(microsoftPattern.DaysOfWeek), DayOfWeekIndexToInt(microsoftPattern.Index));
        }
        if (microsoftPattern.Type == "absoluteYearly")
        {
            // Yearly patterns are built with the interval the service sent.
            pattern = new RecurrencePatternAbsoluteYearly(microsoftPattern.Interval, ending, microsoftPattern.DayOfMonth, microsoftPattern.Month, false);
        }
        if (microsoftPattern.Type == "relativeYearly")
        {
            pattern = new RecurrencePatternRelativeYearly(microsoftPattern.Interval, ending, MicrosoftDayOfWeekTypeToRecurrenceDayOfWeekType(microsoftPattern.DaysOfWeek), DayOfWeekIndexToInt(microsoftPattern.Index), microsoftPattern.Month);
        }
        // Null here means the type string matched none of the six checks.
        return pattern;
    }

    /// <summary>
    /// Graph index names map to 1–4; every other value, including "last", maps to -1, the reverse
    /// of IntToDayOfWeekIndex.
    /// </summary>
    static int DayOfWeekIndexToInt(string dayOfWeekIndex)
    {
        // An unrecognised string also becomes -1, so when it is sent back through
        // IntToDayOfWeekIndex it is written as "last".
        switch (dayOfWeekIndex)
        {
            case "first":
                return 1;
            case "second":
                return 2;
            case "third":
                return 3;
            case "fourth":
                return 4;
            default:
                return -1;
        }
    }

    /// <summary>
    /// The type is read from the count of days: 7 is every day, 5 is weekdays, 2 is weekend days, 1
    /// is that one day; any other count throws.
    /// </summary>
    static RecurrenceDayOfWeekType MicrosoftDayOfWeekTypeToRecurrenceDayOfWeekType(List<string> daysOfWeek)
    {
        // Counts are checked before any name is parsed. So a two-day list of Monday and Tuesday
        // still gives WeekendDay, and any five names give Weekday.
        if (daysOfWeek.Count == 7) return RecurrenceDayOfWeekType.Day;
        if (daysOfWeek.Count == 5) return RecurrenceDayOfWeekType.Weekday;
        if (daysOfWeek.Count == 2) return RecurrenceDayOfWeekType.WeekendDay;

        // A single entry is parsed to a DayOfWeek and mapped to the matching named day type. If
        // nothing matches, control falls through to the throw.
        if (daysOfWeek.Count == 1)
        {
            var first = XCalendarApp.Common.DateTimes.Days.ParseDayString(daysOfWeek).First();
            switch (first)
            {
                case System.DayOfWeek.Sunday:
                    return RecurrenceDayOfWeekType.Sunday;
                case System.DayOfWeek.Monday:
                    return RecurrenceDayOfWeekType.Monday;
                case System.DayOfWeek.Tuesday:
                    return RecurrenceDayOfWeekType.Tuesday;
                case System.DayOfWeek.Wednesday:
                    return RecurrenceDayOfWeekType.Wednesday;
                case System.DayOfWeek.Thursday:
                    return RecurrenceDayOfWeekType.Thursday;
                case System.DayOfWeek.Friday:
                    return RecurrenceDayOfWeekType.Friday;
                case System.DayOfWeek.Saturday:
                    return RecurrenceDayOfWeekType.Saturday;
            }
        }
        // Lists of 0, 3, 4 or 6 days reach this throw.
        throw new NotImplementedException("MS Unknown DayOfWeek");
    }

    /// <summary>
    /// An "endDate" range becomes a date ending, "numbered" becomes a count, and anything else such
    /// as "noEnd" returns null.
    /// </summary>
    static RecurrencePatternEnding? GetRecurrencePatternEnding(TZDateTime startDateTime, MSPatternedRecurrence recurrenceType)
    {
        var range = recurrenceType.Range;

        // Range type strings are compared case-sensitively. An endDate range without an EndDate
        // throws at the Value read.
        if (range.Type == "endDate")
        {
            // Graph sends only a date, so it is built in the recurrence time zone and then moved
            // to the series start time. For example, end date 2024-05-10 with a 09:30 start gives
            // 2024-05-10 09:30.
            var date = range.EndDate!.Value;

            // The zone comes from the range's RecurrenceTimeZone, not from startDateTime, so the
            // end date is placed in the zone Graph named.
            var recurrenceTimeZone = TimeZoneHelper.Instance.GetTimeZone(range.RecurrenceTimeZone);

            // create as "event timezone"
            var ending = new TZDateTime(date, recurrenceTimeZone.DallaLinId);

            // ensure starttime
            ending = ending.Add(startDateTime - startDateTime.Date);

            return new RecurrencePatternEnding(ending);
        }

        if (range.Type == "numbered")
        {
            // The occurrence count is passed through unchanged, with no time zone or start time
            // involved.
            return new RecurrencePatternEnding(range.NumberOfOccurrences);
        }

        // "noEnd" and any unknown range type reach this line.
        return null;
    }

    /// <summary>
    /// Only the date part of the start is sent as the range start date.
    /// </summary>
    public static MSPatternedRecurrence? GetMicrosoftPattern(TZDateTime startDateTime, RecurrencePatternBase pattern)
    {
        // Pattern is built before Range, so an unsupported pattern type throws before any time
        // zone lookup. Despite the nullable return type, this method either returns an object or
        // throws.
        return new MSPatternedRecurrence
        {
            Pattern = GetMicrosoftRecurrencePattern(pattern),
            Range = GetMicrosoftRange(startDateTime.Date, pattern.Ending)
        };
    }

    /// <summary>
    /// Time zone id 0 leaves RecurrenceTimeZone null; otherwise the Windows time zone id is sent.
    /// </summary>
    static MSRecurrenceRange GetMicrosoftRange(TZDateTime startDate, RecurrencePatternEnding? recurrencePatternEnding)
    {
        // create "wanted" timezone
        string? recurrenceTimeZone = null;
        // The zone is read from the start date, so every range type below gets the same
        // RecurrenceTimeZone.
        if (startDate.TimeZoneId != 0)
        {
            recurrenceTimeZone = TimeZoneHelper.Instance.GetTimeZone(startDate.TimeZoneId).WindowsTimeZoneId;
        }

        // A null ending, or one with neither ByNumber nor ByDate set, falls through to "noEnd".
        // ByNumber is checked first, so if both were set, the count would win. EndDate keeps its
        // full wall-clock date-time, while StartDate carries only the date.
        if (recurrencePatternEnding != null)
        {
            // numbered event
            if (recurrencePatternEnding.ByNumber.HasValue)
            {
                return new MSRecurrenceRange
                {
                    Type = "numbered",
                    NumberOfOccurrences = recurrencePatternEnding.ByNumber.Value,
                    RecurrenceTimeZone = recurrenceTimeZone,
                    StartDate = startDate.UnspecifiedDateTime
                };
            }

            // ending event
            if (recurrencePatternEnding.ByDate.HasValue)
            {
                // this is a bit messed up, as startdate
                // and enddate have different semantic
                return new MSRecurrenceRange
                {
                    Type = "endDate",
                    RecurrenceTimeZone = recurrenceTimeZone,
                    EndDate = recurrencePatternEnding.ByDate.Value.UnspecifiedDateTime,
                    StartDate = startDate.UnspecifiedDateTime
                };
            }
        }

        // this is the default
        return new MSRecurrenceRange
        {
            Type = "noEnd",
            RecurrenceTimeZone = recurrenceTimeZone,
            StartDate = startDate.UnspecifiedDateTime
        };
    }

    /// <summary>
    /// Each pattern type is cast to its concrete class by PatternType; any other type throws.
    /// </summary>
    static MSRecurrencePattern GetMicrosoftRecurrencePattern(RecurrencePatternBase basePattern)
    {
        // Each case casts by PatternType. A pattern whose PatternType does not match its class
        // would throw InvalidCastException at that cast.
        RecurrencePatternType patternType = basePattern.PatternType;
        switch (patternType)
        {
            case RecurrencePatternType.Daily:
                RecurrencePatternDaily dailyPattern = (RecurrencePatternDaily)basePattern;

                return new MSRecurrencePattern
                {
                    Type = "daily",
                    Interval = dailyPattern.Interval,
                };

            // Weekly days are sent as DayOfWeek.ToString() names such as "Monday", which
            // ParseDayString reads back on the way in.
            case RecurrencePatternType.Weekly:
                RecurrencePatternWeekly weeklyPattern = (RecurrencePatternWeekly)basePattern;

                return new MSRecurrencePattern
                {
                    Type = "weekly",
                    Interval = weeklyPattern.Interval,
                    DaysOfWeek = weeklyPattern.DaysOfWeek.Select(d => d.ToString()).ToList()
                };

            case RecurrencePatternType.AbsoluteMonthly:
                RecurrencePatternAbsoluteMonthly absoluteMonthlyPattern = (RecurrencePatternAbsoluteMonthly)basePattern;

                return new MSRecurrencePattern
                {
                    Type = "absoluteMonthly",
                    Interval = absoluteMonthlyPattern.Interval,
                    DayOfMonth = absoluteMonthlyPattern.DayOfMonth
                };

            case RecurrencePatternType.RelativeMonthly:
                RecurrencePatternRelativeMonthly relativeMonthlyPattern = (RecurrencePatternRelativeMonthly)basePattern;


                // Relative patterns send a day list and an index name. For example, Weekday with
                // index 2 becomes the five names Monday to Friday with "second", which the parse
                // direction turns back into Weekday and 2 by count.
                return new MSRecurrencePattern
                {
                    Type = "relativeMonthly",
                    Interval = relativeMonthlyPattern.Interval,
                    DaysOfWeek = RecurrenceDayOfWeekTypeToExchangeDayOfWeekType(relativeMonthlyPattern.RecurrenceDayOfWeekType),
                    Index = IntToDayOfWeekIndex(relativeMonthlyPattern.DayOfWeekIndex)
                };

            // Only the interval, day of month and month are sent; MonthOfYear fills Graph's month
            // field.
            case RecurrencePatternType.AbsoluteYearly:
                RecurrencePatternAbsoluteYearly absoluteYearlyPattern = (RecurrencePatternAbsoluteYearly)basePattern;

                return new MSRecurrencePattern
                {
                    Type = "absoluteYearly",
                    DayOfMonth = absoluteYearlyPattern.DayOfMonth,
                    Interval = absoluteYearlyPattern.Interval,
                    Month = absoluteYearlyPattern.MonthOfYear
                };

            case RecurrencePatternType.RelativeYearly:
                RecurrencePatternRelativeYearly relativeYearlyPattern = (RecurrencePatternRelativeYearly)basePattern;

                return new MSRecurrencePattern
                {
                    Type = "relativeYearly",
                    DaysOfWeek = RecurrenceDayOfWeekTypeToExchangeDayOfWeekType(relativeYearlyPattern.RecurrenceDayOfWeekType),
                    Index = IntToDayOfWeekIndex(relativeYearlyPattern.DayOfWeekIndex),
                    Interval = relativeYearlyPattern.Interval,
                    Month = relativeYearlyPattern.MonthOfYear
                };
        }
        // Pattern types without a case in the switch reach this throw.
        throw ExceptionCreator.CreateNotImplementedException();
    }

    /// <summary>
    /// Expands the app's day type back to the list of day names Graph expects.
    /// </summary>
    static List<string> RecurrenceDayOfWeekTypeToExchangeDayOfWeekType(RecurrenceDayOfWeekType dayOfWeekType)
    {
        // Days are collected as DayOfWeek values and turned into names only at the end. Weekday
        // gives 5 names, WeekendDay gives 2 and Day gives 7. These counts are exactly what
        // MicrosoftDayOfWeekTypeToRecurrenceDayOfWeekType checks, so every type survives a round
        // trip.
        var days = new List<System.DayOfWeek>();
        switch (dayOfWeekType)
        {
            case RecurrenceDayOfWeekType.Sunday:
                days.Add(DayOfWeek.Sunday);
                break;
            case RecurrenceDayOfWeekType.Monday:
                days.Add(DayOfWeek.Monday);
                break;
            case RecurrenceDayOfWeekType.Tuesday:
                days.Add(DayOfWeek.Tuesday);
                break;
            case RecurrenceDayOfWeekType.Wednesday:
                days.Add(DayOfWeek.Wednesday);
                break;
            case RecurrenceDayOfWeekType.Thursday:
                days.Add(DayOfWeek.Thursday);
                break;
            case RecurrenceDayOfWeekType.Friday:
                days.Add(DayOfWeek.Friday);
                break;
            case RecurrenceDayOfWeekType.Saturday:
                days.Add(DayOfWeek.Saturday);
                break;
            case RecurrenceDayOfWeekType.Weekday:
                days.Add(DayOfWeek.Monday);
                days.Add(DayOfWeek.Tuesday);
                days.Add(DayOfWeek.Wednesday);
                days.Add(DayOfWeek.Thursday);
                days.Add(DayOfWeek.Friday);
                break;
            case RecurrenceDayOfWeekType.WeekendDay:
                days.Add(DayOfWeek.Saturday);
                days.Add(DayOfWeek.Sunday);
                break;
            case RecurrenceDayOfWeekType.Day:
                days.Add(DayOfWeek.Monday);
                days.Add(DayOfWeek.Tuesday);
                days.Add(DayOfWeek.Wednesday);
                days.Add(DayOfWeek.Thursday);
                days.Add(DayOfWeek.Friday);
                days.Add(DayOfWeek.Saturday);
                days.Add(DayOfWeek.Sunday);
                break;
            default:
                throw new NotImplementedException("Unknown DayOfWeek: " + dayOfWeekType.ToString());
        }
        return days.Select(d => d.ToString()).ToList();
    }

    /// <summary>
    /// Turns a week index back into Graph's name and is the inverse of DayOfWeekIndexToInt for 1–4.
    /// For example, 3 gives "third".
    /// </summary>
    static string IntToDayOfWeekIndex(int index)
    {
        switch (index)
        {
            case 1: return "first";
            case 2: return "second";
            case 3: return "third";
            case 4: return "fourth";
            // -1 maps back to "last"; any other value outside 1–4 throws.
            case -1: return "last";
            default:
                throw ExceptionCreator.CreateNotImplementedException();
        }
    }
}
