/*
 * Translates recurrence rules between the EWS RecurrenceType and the app's RecurrencePatternBase
 * model. In RecurrenceType, Item holds the pattern and Item1 holds the range. GetRecurrencePattern
 * reads an EWS rule into a model pattern with a RecurrencePatternEnding. GetExchangePattern goes
 * the other way, building the EWS pattern and a range whose dates carry the default app time
 * zone's UTC offset. Private switch helpers map weekdays, week indexes and months in both
 * directions, and all but DayOfWeekIndexToInt throw on values they do not list. The class holds no
 * state, so its static methods can be called in any order.
 */
using System;
using System.Globalization;
using BraneLin.Apps.Common.ExceptionHandling;
using XCalendarApp.Common.DateTimes;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.ExchangeProvider.EWS;
using XCalendarApp.Model.Recurrences;

namespace XCalendarApp.ExchangeProvider
{
    public class ExchangeRecurrenceHelper
    {
        /// <summary>
        /// The pattern types are tested with separate ifs; if none of them matches, recurrence
        /// stays null and callers get null rather than an exception.
        /// </summary>
        public static RecurrencePatternBase GetRecurrencePattern(TZDateTime startDateTime, RecurrenceType recurrenceType)
        {
            var pattern = recurrenceType.Item;
            // The ending is computed before the pattern type is checked, so a malformed end date
            // throws even when the pattern itself is unrecognized.
            var ending = GetRecurrencePatternEnding(startDateTime, recurrenceType);

            RecurrencePatternBase recurrence = null;

            if (pattern is DailyRecurrencePatternType)
            {
                recurrence = new RecurrencePatternDaily((pattern as DailyRecurrencePatternType).Interval, ending);
            }

            if (pattern is WeeklyRecurrencePatternType)
            {
                var p = pattern as WeeklyRecurrencePatternType;
                // The weekly DaysOfWeek text goes to Days.ParseDayString; on the outbound side
                // GetExchangeRecurrencePattern builds this text by joining the model's days with
                // single spaces.
                var days = Days.ParseDayString(p.DaysOfWeek);
                recurrence = new RecurrencePatternWeekly(p.Interval, ending, days);
            }

            if (pattern is AbsoluteMonthlyRecurrencePatternType)
            {
                var p = pattern as AbsoluteMonthlyRecurrencePatternType;
                recurrence = new RecurrencePatternAbsoluteMonthly(p.Interval, ending, p.DayOfMonth, false);
            }

            if (pattern is RelativeMonthlyRecurrencePatternType)
            {
                var p = pattern as RelativeMonthlyRecurrencePatternType;
                // Relative monthly patterns already carry the weekday as a DayOfWeekType, so it
                // maps directly; the index goes through DayOfWeekIndexToInt, so Last arrives as
                // -1.
                recurrence = new RecurrencePatternRelativeMonthly(p.Interval, ending, ExchangeDayOfWeekTypeToRecurrenceDayOfWeekType(p.DaysOfWeek), DayOfWeekIndexToInt(p.DayOfWeekIndex));
            }

            if (pattern is AbsoluteYearlyRecurrencePatternType)
            {
                var p = pattern as AbsoluteYearlyRecurrencePatternType;
                // Yearly patterns are always built with interval 1; no interval is read from the
                // EWS yearly types here, and the outbound mapping writes none either.
                recurrence = new RecurrencePatternAbsoluteYearly(1, ending, p.DayOfMonth, MonthNamesTypeToInt(p.Month), false);
            }

            if (pattern is RelativeYearlyRecurrencePatternType)
            {
                var p = pattern as RelativeYearlyRecurrencePatternType;
                // The relative-yearly weekday arrives as a string, so it is first parsed by name
                // into DayOfWeekType. Enum.Parse without an ignore-case flag is case-sensitive and
                // throws ArgumentException for a name that is not a member, e.g. "Monday" parses
                // but "monday" does not.
                var ed = (DayOfWeekType)Enum.Parse(typeof(DayOfWeekType), p.DaysOfWeek);
                recurrence = new RecurrencePatternRelativeYearly(1, ending, ExchangeDayOfWeekTypeToRecurrenceDayOfWeekType(ed), DayOfWeekIndexToInt(p.DayOfWeekIndex), MonthNamesTypeToInt(p.Month));
            }
            return recurrence;
        }

        /// <summary>
        /// Converts the DayOfWeekIndexType to an integer. For Last and for any invalid value it returns -1.
        /// </summary>
        /// <param name="dayOfWeekIndex"></param>
        /// <returns></returns>
        static int DayOfWeekIndexToInt(DayOfWeekIndexType dayOfWeekIndex)
        {
            switch (dayOfWeekIndex)
            {
                case DayOfWeekIndexType.First:
                    return 1;
                case DayOfWeekIndexType.Second:
                    return 2;
                case DayOfWeekIndexType.Third:
                    return 3;
                case DayOfWeekIndexType.Fourth:
                    return 4;
                // -1 is the value IntToDayOfWeekIndex turns back into Last, so Last survives a
                // round trip through the model; any other unlisted value would also come back out
                // as Last.
                default:
                    return -1;
            }
        }

        static RecurrenceDayOfWeekType ExchangeDayOfWeekTypeToRecurrenceDayOfWeekType(DayOfWeekType dayOfWeekType)
        {
            // This is the reverse of RecurrenceDayOfWeekTypeToExchangeDayOfWeekType. The ten
            // members map one to one by name, and anything else throws NotImplementedException
            // instead of falling back to a default.
            switch (dayOfWeekType)
            {
                case DayOfWeekType.Sunday:
                    return RecurrenceDayOfWeekType.Sunday;
                case DayOfWeekType.Monday:
                    return RecurrenceDayOfWeekType.Monday;
                case DayOfWeekType.Tuesday:
                    return RecurrenceDayOfWeekType.Tuesday;
                case DayOfWeekType.Wednesday:
                    return RecurrenceDayOfWeekType.Wednesday;
                case DayOfWeekType.Thursday:
                    return RecurrenceDayOfWeekType.Thursday;
                case DayOfWeekType.Friday:
                    return RecurrenceDayOfWeekType.Friday;
                case DayOfWeekType.Saturday:
                    return RecurrenceDayOfWeekType.Saturday;
                case DayOfWeekType.Weekday:
                    return RecurrenceDayOfWeekType.Weekday;
                case DayOfWeekType.WeekendDay:
                    return RecurrenceDayOfWeekType.WeekendDay;
                case DayOfWeekType.Day:
                    return RecurrenceDayOfWeekType.Day;
                default:
                    throw new NotImplementedException("Unknown DayOfWeek: " + dayOfWeekType.ToString());
            }
        }

        static int MonthNamesTypeToInt(MonthNamesType monthNamesType)
        {
            // Months map to 1 to 12 with January as 1, the same numbering IntToMonthNamesType
            // reverses; an unlisted value throws.
            switch (monthNamesType)
            {
                case MonthNamesType.January:
                    return 1;
                case MonthNamesType.February:
                    return 2;
                case MonthNamesType.March:
                    return 3;
                case MonthNamesType.April:
                    return 4;
                case MonthNamesType.May:
                    return 5;
                case MonthNamesType.June:
                    return 6;
                case MonthNamesType.July:
                    return 7;
                case MonthNamesType.August:
                    return 8;
                case MonthNamesType.September:
                    return 9;
                case MonthNamesType.October:
                    return 10;
                case MonthNamesType.November:
                    return 11;
                case MonthNamesType.December:
                    return 12;
                default:
                    throw new NotImplementedException("Unknown MonthNamesType: " + monthNamesType.ToString());
            }
        }

        static RecurrencePatternEnding GetRecurrencePatternEnding(TZDateTime startDateTime, RecurrenceType recurrenceType)
        {
            // Item1 carries the EWS range. Only end-date and numbered ranges produce an ending;
            // any other range type yields null, which the outbound side writes as a range with no
            // end.
            var rangeType = recurrenceType.Item1;

            if (rangeType is EndDateRecurrenceRangeType)
            {
                // The end date may be a bare date or carry a zone designator, and K accepts forms
                // such as Z or +02:00. AdjustToUniversal converts an offset-bearing value to UTC,
                // so a midnight date with a positive offset lands on the previous UTC day before
                // its ticks are reused. If neither format matches, ParseExact throws
                // FormatException.
                var m = DateTime.ParseExact((rangeType as EndDateRecurrenceRangeType).EndDate, new[] { "yyyy-MM-dd", "yyyy-MM-ddK" }, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal);
                TZDateTime endDT;
                // For all-day starts, the end ticks are placed in the default app time zone,
                // truncated to the date and converted with ToAllDay; for timed starts, the ticks
                // are reused with the start's own time-zone id.
                if (startDateTime.TimeZoneId == TimeZoneId.AllDay)
                {
                    var temp = new TZDateTime(m.Ticks, AppTimeZone.Instance.DefaultTimeZone.DallaLinId);
                    endDT = temp.Date.ToAllDay();
                }
                else
                {
                    endDT = new TZDateTime(m.Ticks, startDateTime.TimeZoneId);
                }
                return new RecurrencePatternEnding(endDT);
            }

            // Numbered ranges become a count-based ending using NumberOfOccurrences exactly as
            // given.
            if (rangeType is NumberedRecurrenceRangeType)
                return new RecurrencePatternEnding((rangeType as NumberedRecurrenceRangeType).NumberOfOccurrences);

            return null;
        }

        /// <summary>
        /// Converts the recurring pattern to exchange recurring pattern.
        /// </summary>
        /// <remarks>
        /// http://msdn.microsoft.com/en-us/library/office/dn726536(v=exchg.150).aspx
        /// </remarks>
        /// <param name="pattern"></param>
        /// <returns></returns>
        public static RecurrenceType GetExchangePattern(TZDateTime startDateTime, RecurrencePatternBase pattern)
        {
            var recurrenceRange = GetExchangeRecurrencePattern(pattern);
            // The range start comes from the date part of startDateTime; pattern.Ending may be
            // null, and GetExchangeRange turns null into a range with no end.
            var recurrenceRangeEnding = GetExchangeRange(startDateTime.Date, pattern.Ending);

            // These are the same Item and Item1 slots that GetRecurrencePattern reads, so output
            // from here can be read back by that method.
            return new RecurrenceType { Item = recurrenceRange, Item1 = recurrenceRangeEnding };
        }

        private static string CreateDate(TZDateTime tzDt)
        {
            // Only the calendar date is kept, and the suffix uses the default app time zone's
            // offset on that date, not tzDt's own zone, so daylight saving can give different
            // suffixes for different dates.
            var dt = tzDt.UnspecifiedDateTime.Date;
            var offset = AppTimeZone.Instance.DefaultTimeZone.SystemTimeZoneInfo.GetUtcOffset(dt);
            return dt.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + GetOffsetString(offset);
        }

        private static String GetOffsetString(TimeSpan offset)
        {
            // Custom TimeSpan formats print no sign, so the sign is added by hand: -5 hours gives
            // "-05:00", +5:30 gives "+05:30" and zero gives "+00:00".
            return (offset < TimeSpan.Zero ? "-" : "+") + offset.ToString("hh\\:mm");
        }

        private static RecurrenceRangeBaseType GetExchangeRange(TZDateTime startDate, RecurrencePatternEnding recurrencePatternEnding)
        {
            // If both ByNumber and ByDate are set, the count wins because it is checked first.
            if (recurrencePatternEnding != null)
            {
                if (recurrencePatternEnding.ByNumber.HasValue)
                {
                    return new NumberedRecurrenceRangeType
                    {
                        NumberOfOccurrences = recurrencePatternEnding.ByNumber.Value,
                        StartDate = CreateDate(startDate),
                    };
                }

                // Both the end date and the start date go through CreateDate, so both carry the
                // default zone's offset suffix.
                if (recurrencePatternEnding.ByDate.HasValue)
                {
                    return new EndDateRecurrenceRangeType
                    {
                        EndDate = CreateDate(recurrencePatternEnding.ByDate.Value.Date),
                        StartDate = CreateDate(startDate),
                    };
                }
            }

            // A null ending, or one with neither value set, becomes a range with no end date.
            return new NoEndRecurrenceRangeType { StartDate = CreateDate(startDate) };
        }

        private static RecurrencePatternBaseType GetExchangeRecurrencePattern(RecurrencePatternBase basePattern)
        {
            // Each case casts basePattern to the class that matches its PatternType, so a
            // PatternType that disagrees with the object's actual class throws
            // InvalidCastException.
            RecurrencePatternType patternType = basePattern.PatternType;
            switch (patternType)
            {
                case RecurrencePatternType.Daily:
                    {
                        var pattern = (RecurrencePatternDaily)basePattern;

                        return new DailyRecurrencePatternType
                        {
                            Interval = pattern.Interval,
                        };
                    }
                case RecurrencePatternType.Weekly:
                    {
                        var pattern = (RecurrencePatternWeekly)basePattern;
                         
                        // Each day's ToString output is joined with single spaces into the one
                        // DaysOfWeek string that EWS expects.
                        return new WeeklyRecurrencePatternType
                        {
                            Interval = pattern.Interval,
                            DaysOfWeek = string.Join(" ", pattern.DaysOfWeek)
                        };
                    }
                case RecurrencePatternType.AbsoluteMonthly:
                    {
                        var pattern = (RecurrencePatternAbsoluteMonthly)basePattern;
                         
                        return new AbsoluteMonthlyRecurrencePatternType
                        {
                            Interval = pattern.Interval,
                            DayOfMonth = pattern.DayOfMonth
                        };
                    }
                case RecurrencePatternType.RelativeMonthly:
                    {
                        var pattern = (RecurrencePatternRelativeMonthly)basePattern;
                         
                        return new RelativeMonthlyRecurrencePatternType
                        {
                            Interval = pattern.Interval,
                            DaysOfWeek = RecurrenceDayOfWeekTypeToExchangeDayOfWeekType(pattern.RecurrenceDayOfWeekType),
                            DayOfWeekIndex = IntToDayOfWeekIndex(pattern.DayOfWeekIndex)
                        };
                    }
                case RecurrencePatternType.AbsoluteYearly:
                    {
                        var pattern = (RecurrencePatternAbsoluteYearly)basePattern;
                         
                        // No Interval is set for yearly patterns, which matches the fixed interval
                        // of 1 used when reading them in.
                        return new AbsoluteYearlyRecurrencePatternType
                        {
                            DayOfMonth = pattern.DayOfMonth,
                            Month = IntToMonthNamesType(pattern.MonthOfYear)
                        };
                    }
                case RecurrencePatternType.RelativeYearly:
                    {
                        var pattern = (RecurrencePatternRelativeYearly)basePattern;
                         
                        // The weekday and the index are read through a cast to
                        // RecurrencePatternRelativeMonthly, so this path relies on the
                        // relative-yearly object also being a relative-monthly one. The weekday is
                        // written as its enum name, which is the string the inbound Enum.Parse
                        // reads back.
                        return new RelativeYearlyRecurrencePatternType
                        {
                            DaysOfWeek = RecurrenceDayOfWeekTypeToExchangeDayOfWeekType(((RecurrencePatternRelativeMonthly)pattern).RecurrenceDayOfWeekType).ToString(),
                            DayOfWeekIndex = IntToDayOfWeekIndex(((RecurrencePatternRelativeMonthly)pattern).DayOfWeekIndex),
                            Month = IntToMonthNamesType(pattern.MonthOfYear)
                        };
                    }
            }

            // Pattern types that have no case fall through to this exception, which
            // ExceptionCreator builds.
            throw ExceptionCreator.CreateNotImplementedException("GetExchangeRecurrencePattern");
        }

        static DayOfWeekType RecurrenceDayOfWeekTypeToExchangeDayOfWeekType(RecurrenceDayOfWeekType dayOfWeekType)
        {
            switch (dayOfWeekType)
            {
                case RecurrenceDayOfWeekType.Sunday:
                    return DayOfWeekType.Sunday;
                case RecurrenceDayOfWeekType.Monday:
                    return DayOfWeekType.Monday;
                case RecurrenceDayOfWeekType.Tuesday:
                    return DayOfWeekType.Tuesday;
                case RecurrenceDayOfWeekType.Wednesday:
                    return DayOfWeekType.Wednesday;
                case RecurrenceDayOfWeekType.Thursday:
                    return DayOfWeekType.Thursday;
                case RecurrenceDayOfWeekType.Friday:
                    return DayOfWeekType.Friday;
                case RecurrenceDayOfWeekType.Saturday:
                    return DayOfWeekType.Saturday;
                case RecurrenceDayOfWeekType.Weekday:
                    return DayOfWeekType.Weekday;
                case RecurrenceDayOfWeekType.WeekendDay:
                    return DayOfWeekType.WeekendDay;
                case RecurrenceDayOfWeekType.Day:
                    return DayOfWeekType.Day;
                default:
                    throw new NotImplementedException("Unknown DayOfWeek: " + dayOfWeekType.ToString());
            }
        }

        static DayOfWeekIndexType IntToDayOfWeekIndex(int index)
        {
            // Only 1 to 4 and -1 are accepted, which are the values DayOfWeekIndexToInt produces;
            // any other index, such as 0 or 5, throws.
            switch (index)
            {
                case 1:
                    return DayOfWeekIndexType.First;
                case 2:
                    return DayOfWeekIndexType.Second;
                case 3:
                    return DayOfWeekIndexType.Third;
                case 4:
                    return DayOfWeekIndexType.Fourth;
                case -1:
                    return DayOfWeekIndexType.Last;
            }

            throw ExceptionCreator.CreateNotImplementedException("IntToDayOfWeekIndex");
        }

        static MonthNamesType IntToMonthNamesType(int monthNumber)
        {
            // Month numbers outside 1 to 12, such as 0 or 13, throw NotImplementedException.
            switch (monthNumber)
            {
                case 1:
                    return MonthNamesType.January;
                case 2:
                    return MonthNamesType.February;
                case 3:
                    return MonthNamesType.March;
                case 4:
                    return MonthNamesType.April;
                case 5:
                    return MonthNamesType.May;
                case 6:
                    return MonthNamesType.June;
                case 7:
                    return MonthNamesType.July;
                case 8:
                    return MonthNamesType.August;
                case 9:
                    return MonthNamesType.September;
                case 10:
                    return MonthNamesType.October;
                case 11:
                    return MonthNamesType.November;
                case 12:
                    return MonthNamesType.December;
                default:
                    throw new NotImplementedException("Unknown monthNumber: " + monthNumber.ToString());
            }
        }

    }
}
