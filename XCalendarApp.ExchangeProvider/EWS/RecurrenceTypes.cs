/*
 * XmlSerializer shapes for an EWS recurrence: one pattern class says how often the series repeats,
 * and one range class says where it starts and stops. The interval patterns share Interval through
 * a common base, while the yearly patterns have no Interval.
 */
using System;
using System.Xml.Serialization;

namespace XCalendarApp.ExchangeProvider.EWS
{
    /// <summary>
    /// A recurrence: Item is the pattern, Item1 the range.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class RecurrenceType
    {
        /// <summary>
        /// The element name picks the pattern class. Item is declared before Item1, so the pattern
        /// is written first. Every two weeks on Monday and Wednesday for ten occurrences gives
        /// &lt;t:Recurrence&gt;&lt;t:WeeklyRecurrence&gt;&lt;t:Interval&gt;2&lt;/t:Interval&gt;&lt;t:DaysOfWeek&gt;Monday
        /// Wednesday&lt;/t:DaysOfWeek&gt;&lt;/t:WeeklyRecurrence&gt;&lt;t:NumberedRecurrence&gt;&lt;t:StartDate&gt;…&lt;/t:StartDate&gt;&lt;t:NumberOfOccurrences&gt;10&lt;/t:NumberOfOccurrences&gt;&lt;/t:NumberedRecurrence&gt;&lt;/t:Recurrence&gt;.
        /// </summary>
        [XmlElement("RelativeYearlyRecurrence", typeof(RelativeYearlyRecurrencePatternType))]
        [XmlElement("AbsoluteYearlyRecurrence", typeof(AbsoluteYearlyRecurrencePatternType))]
        [XmlElement("RelativeMonthlyRecurrence", typeof(RelativeMonthlyRecurrencePatternType))]
        [XmlElement("AbsoluteMonthlyRecurrence", typeof(AbsoluteMonthlyRecurrencePatternType))]
        [XmlElement("WeeklyRecurrence", typeof(WeeklyRecurrencePatternType))]
        [XmlElement("DailyRecurrence", typeof(DailyRecurrencePatternType))]
        public RecurrencePatternBaseType Item { get; set; }

        /// <summary>
        /// The element name picks the range class: no end, an end date, or a count of occurrences.
        /// </summary>
        [XmlElement("NoEndRecurrence", typeof(NoEndRecurrenceRangeType))]
        [XmlElement("EndDateRecurrence", typeof(EndDateRecurrenceRangeType))]
        [XmlElement("NumberedRecurrence", typeof(NumberedRecurrenceRangeType))]
        public RecurrenceRangeBaseType Item1 { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public abstract class RecurrencePatternBaseType
    {
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public abstract class IntervalRecurrencePatternBaseType : RecurrencePatternBaseType
    {
        /// <summary>
        /// An int with no Specified flag, so it is always written, 0 included, and it comes before
        /// the members of the derived pattern.
        /// </summary>
        public int Interval { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class DailyRecurrencePatternType : IntervalRecurrencePatternBaseType
    {
    }

    /// <summary>
    /// DaysOfWeek is a space separated list of day names, e.g. "Monday Wednesday".
    /// </summary>
    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class WeeklyRecurrencePatternType : IntervalRecurrencePatternBaseType
    {
        public string DaysOfWeek { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class AbsoluteMonthlyRecurrencePatternType : IntervalRecurrencePatternBaseType
    {
        public int DayOfMonth { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class RelativeMonthlyRecurrencePatternType : IntervalRecurrencePatternBaseType
    {
        /// <summary>
        /// A single enum value here, unlike the space separated string of the weekly and relative
        /// yearly patterns.
        /// </summary>
        public DayOfWeekType DaysOfWeek { get; set; }

        public DayOfWeekIndexType DayOfWeekIndex { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class AbsoluteYearlyRecurrencePatternType : RecurrencePatternBaseType
    {
        /// <summary>
        /// Month is written after DayOfMonth, following the declaration order.
        /// </summary>
        public int DayOfMonth { get; set; }

        public MonthNamesType Month { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class RelativeYearlyRecurrencePatternType : RecurrencePatternBaseType
    {
        /// <summary>
        /// Kept as plain text, like the weekly pattern's DaysOfWeek.
        /// </summary>
        public string DaysOfWeek { get; set; }

        public DayOfWeekIndexType DayOfWeekIndex { get; set; }

        public MonthNamesType Month { get; set; }
    }

    /// <summary>
    /// Dates are xs:date strings, e.g. "2020-05-10" or "2020-05-10+02:00".
    /// </summary>
    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public abstract class RecurrenceRangeBaseType
    {
        /// <summary>
        /// Written before the derived range's own member, e.g. StartDate and then EndDate.
        /// </summary>
        public string StartDate { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class NoEndRecurrenceRangeType : RecurrenceRangeBaseType
    {
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class EndDateRecurrenceRangeType : RecurrenceRangeBaseType
    {
        public string EndDate { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class NumberedRecurrenceRangeType : RecurrenceRangeBaseType
    {
        /// <summary>
        /// Always written; together with StartDate, it fixes the length of the series.
        /// </summary>
        public int NumberOfOccurrences { get; set; }
    }
}
