/*
 * Translates iCalendar recurrence text (RRULE, RDATE and EXDATE lines) into the app's recurrence
 * pattern objects, and writes a pattern back as one RRULE line. The constructor parses each line
 * into protected fields, taking either an Event's serialized recurrences or a ready list of lines;
 * any parse failure is logged and sets Frequency to Error instead of throwing.
 * GetRecurrencePattern then reads those fields to pick a daily, weekly, monthly, yearly or
 * date-list pattern, fills gaps from the start date, and attaches the RDATE and EXDATE values. The
 * static methods at the end go the other way, from a pattern to RRULE text, emitting only keys the
 * parser accepts. Problems go to GlobalExceptionHandler with the raw lines and the start time
 * attached.
 */
using CalDav.iCalendar;
using System;
using System.Collections.Generic;
using System.Linq;
using XCalendarApp.Common;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Common.TimeZones;
using XCalendarApp.Model.Recurrences;

namespace XCalendarApp.ICal
{
    /// <summary>
    /// Not thread safe: parsing writes the protected fields, and GetRecurrencePattern may also fill
    /// ByMonth and ByMonthDay, so one instance holds one parsed rule.
    /// </summary>
    public class InternetCalendarRecurrenceHelper
    {
        /// <summary>
        /// The 'T' and 'Z' characters are not .NET format specifiers, so they must appear literally
        /// in the text, as in 20170206T215959Z.
        /// </summary>
        const string FormatUtcDateTime = "yyyyMMddTHHmmssZ";
        /// <summary>
        /// Same layout without the trailing Z. It is used for floating local times and for times
        /// carrying a TZID parameter.
        /// </summary>
        const string FormatZoneDateTime = "yyyyMMddTHHmmss";
        /// <summary>
        /// Date-only values, as used with VALUE=DATE and all-day UNTIL.
        /// </summary>
        const string FormatDate = "yyyyMMdd";

        /// <summary>
        /// Kept only so that logged errors can carry the input lines and start time. Parsing never
        /// reads them.
        /// </summary>
        List<string> debugRecurrenceList;
        TZDateTime debugStartDateTime;

        //Values
        protected FrequencyType Frequency { get; set; }
        /// <summary>
        /// Defaults to 1 in the constructor. An RRULE INTERVAL part replaces it.
        /// </summary>
        protected int Interval { get; set; }
        /// <summary>
        /// COUNT and UNTIL stay null when the rule has no ending. GetRecurrencePatternEnding turns
        /// them into the pattern's ending.
        /// </summary>
        protected int? Count { get; set; }
        protected TZDateTime? Until { get; set; }
        protected DayOfWeek WeekStart { get; set; }
        /// <summary>
        /// May be filled in by GetRecurrencePattern for yearly rules, so its value can change after
        /// the first call.
        /// </summary>
        protected int? ByMonth { get; set; }
        /// <summary>
        /// A null value is replaced by the start date's day inside CreateMonthYearPattern. The
        /// value -1 means the last day of the month.
        /// </summary>
        protected int? ByMonthDay { get; set; }
        protected int? BySetPos { get; set; }
        /// <summary>
        /// Starts as an empty list. A BYDAY part replaces the whole list rather than adding to it.
        /// </summary>
        protected ByDayList ByDayList { get; set; }
        protected List<TZDateTime> RDatesLocal { get; set; }
        protected List<TZDateTime> ExDatesLocal { get; set; }

        private void LogWarning(string message)
        {
            // Warnings are wrapped in a fresh exception so that they go through the same reporting
            // path as real failures.
            Exception ex = new Exception(message);
            LogRecurrenceException(ex);
        }

        private void LogRecurrenceException(Exception ex)
        {
            //Log start time
            try
            {
                // Each raw line is attached under its own key, so two lines become "line0" and
                // "line1".
                if (debugRecurrenceList != null)
                {
                    for (int i = 0; i < debugRecurrenceList.Count; i++)
                    {
                        string row = debugRecurrenceList[i];
                        ex.Data.Add("line" + i.ToString(), "<string>" + row + "</string>");
                    }
                }
                // The try/catch around the Data.Add calls keeps reporting going. An exception that
                // already carries these keys would make Add throw, and the handler would then get
                // only the data added so far.
                ex.Data.Add("StartDateTime", debugStartDateTime.ToString("yyyy-MM-dd HH:mm:ss"));
            }
            catch { }
            GlobalExceptionHandler.HandleUnexpectedError(ex);
        }

        private (string command, Dictionary<string, string> parameters, string value) ParseLine(string line)
        {
            // Only the first colon splits the line, so the value may itself contain colons.
            int seperatorIndex = line.IndexOf(':');
            if (seperatorIndex < 0)
                throw new Exception("Invalid recurrence line: " + line);

            var cs = line.Substring(0, seperatorIndex);
            var value = line.Substring(seperatorIndex + 1);

            Dictionary<string, string> parameters = new Dictionary<string, string>();
            // Example: "RDATE;VALUE=DATE:20170122,20170123" gives command "RDATE", parameters
            // {VALUE=DATE} and value "20170122,20170123". Only the command is upper-cased;
            // parameter names and values keep their case.
            var splitted = cs.Split(';');
            cs = splitted[0].ToUpper();
            for (int i = 1; i < splitted.Length; i++)
            {
                var split = splitted[i].Split('=');
                // A parameter without '=' is dropped, and anything after a second '=' is ignored.
                // A repeated parameter name makes Dictionary.Add throw, which the constructor
                // turns into an Error frequency.
                if (split.Length > 1)
                {
                    parameters.Add(split[0], split[1]);
                }
            }

            return (cs, parameters, value);
        }

        /// <summary>
        /// Builds the same line list that the list-based constructor parses, so both paths share
        /// one parser.
        /// </summary>
        public InternetCalendarRecurrenceHelper(Event evt, TZDateTime startDateTime)
            : this(CreateRecurrenceList(evt), startDateTime) { }

        static List<string> CreateRecurrenceList(Event evt)
        {
            List<string> recurecies = new List<string>();

            // Each recurrence object is written as its string form after an "RRULE:" prefix, so
            // the command is restored before ParseLine splits it off again.
            foreach (var r in evt.Recurrences)
            {
                recurecies.Add("RRULE:" + r);
            }

            foreach (var rDate in evt.RDates.SerializeToString("RDATE"))
            {
                recurecies.Add(rDate);
            }

            foreach (var exDate in evt.ExDates.SerializeToString("EXDATE"))
            {
                recurecies.Add(exDate);
            }

            return recurecies;
        }
        /// <summary>
        /// Lines are handled in list order, and later lines override earlier values. Any exception
        /// from parsing ends the loop, is logged, and leaves Frequency as Error, so callers never
        /// see the throw.
        /// </summary>
        public InternetCalendarRecurrenceHelper(List<string> recurrenceList, TZDateTime startDateTime)
        {
            this.debugRecurrenceList = recurrenceList;
            this.debugStartDateTime = startDateTime;
            try
            {
                Interval = 1;
                ExDatesLocal = new List<TZDateTime>();
                RDatesLocal = new List<TZDateTime>();
                // The week start comes from the application settings unless the rule has a WKST
                // part.
                WeekStart = ApplicationSettings.Instance.FirstDayOfWeek;
                this.ByDayList = new ByDayList();

                foreach (var line in recurrenceList)
                {
                    var parsedVal = ParseLine(line);
                    switch (parsedVal.command)
                    {
                        case "RRULE":
                            ParseRRule(parsedVal.value, startDateTime);
                            break;

                        case "EXDATE":
                            var exDates = ParseExRDate(parsedVal.value, parsedVal.parameters);
                            this.ExDatesLocal.AddRange(exDates);
                            break;
                        case "RDATE":
                            var rDates = ParseExRDate(parsedVal.value, parsedVal.parameters);
                            this.RDatesLocal.AddRange(rDates);
                            // An RDATE sets the RDate frequency only while no FREQ has been set. A
                            // later RRULE still replaces it, because ParseFrequency always
                            // overwrites Frequency.
                            if (this.Frequency == FrequencyType.Unsupported)
                                this.Frequency = FrequencyType.RDate;
                            break;

                        default:
                            throw new Exception("Unknown recurrence type");
                    }
                }

                // This relies on Frequency's starting value. If no FREQ and no RDATE set another
                // value, the input counts as unsupported and is logged like any other parse error.
                if (this.Frequency == FrequencyType.Unsupported)
                {
                    //Rule is missing..
                    throw new Exception("Unsupported recurrence info");
                }
            }
            catch (Exception ex)
            {
                this.LogRecurrenceException(ex);
                this.Frequency = FrequencyType.Error;
            }
        }

        /// <summary>
        /// Returns the dates of one EXDATE or RDATE value, in one of three forms. VALUE=DATE gives
        /// dates with an undefined zone. A TZID parameter gives local times in that zone. With
        /// neither, each value must be a UTC time ending in Z. A value that fails to parse throws,
        /// and the constructor catches it.
        /// </summary>
        List<TZDateTime> ParseExRDate(string exDates, Dictionary<string, string> parameters)
        {
            // VALUE=DATE:20170122,20170123,20170124,20170125
            List<TZDateTime> tempExDates = new List<TZDateTime>();

            var splitted = exDates.Split(',');

            if (
                parameters.ContainsKey("VALUE") &&
                parameters["VALUE"] == "DATE")
            {
                foreach (var stringDate in splitted)
                {
                    // Empty entries, for example from a trailing comma, are skipped only in the
                    // date-only form. In the time forms an empty entry fails to parse and throws.
                    if (!string.IsNullOrEmpty(stringDate))
                    {
                        if (!DateTime.TryParseExact(stringDate, FormatDate, null, System.Globalization.DateTimeStyles.None, out var date))
                        {
                            throw new Exception("Unknown recurrence EXDATE date");
                        }
                        tempExDates.Add(new TZDateTime(date, TimeZoneId.Undefined));
                    }
                }
                return tempExDates;
            }

            string timezoneString = null;
            if (parameters.ContainsKey("TZID"))
            {
                timezoneString = parameters["TZID"];
            }

            foreach (var stringDate in splitted)
            {
                if (timezoneString != null)
                {
                    if (!DateTime.TryParseExact(stringDate, FormatZoneDateTime, null, System.Globalization.DateTimeStyles.None, out var date))
                    {
                        throw new Exception("Unknown recurrence EXDATE date: " + stringDate);
                    }

                    //With timezone
                    var xTimezone = TimeZoneHelper.Instance.GetTimeZone(timezoneString);
                    tempExDates.Add(new TZDateTime(date, xTimezone.DallaLinId));
                }
                else
                {
                    //With UTC without timezone
                    if (!DateTime.TryParseExact(stringDate, FormatUtcDateTime, null, System.Globalization.DateTimeStyles.None, out var utcDate))
                    {
                        throw new Exception("Unknown recurrence EXDATE date: " + stringDate);
                    }

                    //With timezone
                    var xTimezone = TimeZoneHelper.Instance.GetTimeZone("UTC");
                    tempExDates.Add(new TZDateTime(utcDate, xTimezone.DallaLinId));
                }
            }

            return tempExDates;
        }

        /// <summary>
        /// Reads "KEY=VALUE" parts separated by ';', for example "FREQ=WEEKLY;INTERVAL=2;BYDAY=MO".
        /// Keys are case-sensitive. A part without '=', such as an empty part after a trailing ';',
        /// makes data[1] throw. An unknown key also throws, and the constructor turns either case
        /// into an Error frequency.
        /// </summary>
        void ParseRRule(string rrule, TZDateTime startDateTime)
        {
            var splitted = rrule.Split(';');

            foreach (var s in splitted)
            {
                var data = s.Split('=');
                string command = data[0];
                string value = data[1];

                switch (command)
                {
                    case "FREQ":
                        this.ParseFrequency(value);
                        break;

                    case "COUNT":
                        // int.Parse throws on non-numeric text. Negative or zero values are stored
                        // as they are.
                        this.Count = int.Parse(value);
                        break;

                    case "UNTIL":
                        // The start time's zone is passed so that a floating UNTIL (no Z) is read
                        // in the event's own zone.
                        this.Until = ParseUntil(value, startDateTime.TimeZoneId);
                        break;

                    case "INTERVAL":
                        this.Interval = int.Parse(value);
                        break;

                    case "BYDAY":
                        // Example: "MO,WE" becomes two entries without occurrence numbers, and
                        // "-1FR" becomes Friday with occurrence -1.
                        this.ByDayList = ParseByDays(value);
                        break;

                    case "WKST":
                        this.WeekStart = ParseDay(value);
                        break;

                    case "BYMONTH":
                        this.ByMonth = int.Parse(value);
                        break;

                    case "BYMONTHDAY":
                        this.ByMonthDay = int.Parse(value);
                        break;

                    case "BYSETPOS":
                        this.BySetPos = int.Parse(value);
                        break;

                    default:
                        throw new Exception("Unknown recurrence key: " + command);
                }
            }
        }

        /// <summary>
        /// Only the four FREQ values shown are mapped. Any other value throws instead of falling
        /// back to a default.
        /// </summary>
        void ParseFrequency(string frequencyString)
        {
            switch (frequencyString)
            {
                case "DAILY":
                    this.Frequency = FrequencyType.Daily;
                    return;
                case "WEEKLY":
                    this.Frequency = FrequencyType.Weekly;
                    return;
                case "MONTHLY":
                    this.Frequency = FrequencyType.Monthly;
                    return;
                case "YEARLY":
                    this.Frequency = FrequencyType.Yearly;
                    return;
            }

            throw new Exception("Unknown recurrence FREQ");
        }

        /// <summary>
        /// The order of the checks decides the result: "20170206" is date-only with an undefined
        /// zone, "20170206T215959Z" is UTC, and "20170206T215959" takes the start's zone. Each
        /// exact format rejects the others, so only one check can match.
        /// </summary>
        TZDateTime ParseUntil(string untilString, short startTimezoneId)
        {
            if (DateTime.TryParseExact(untilString, FormatDate, null, System.Globalization.DateTimeStyles.None, out var untilDate))
            {
                return new TZDateTime(untilDate, TimeZoneId.Undefined);
            }

            // AdjustToUniversal keeps the Z time as UTC; it is then tied to the UTC zone id.
            if (DateTime.TryParseExact(untilString, FormatUtcDateTime, null, System.Globalization.DateTimeStyles.AdjustToUniversal, out untilDate))
            {
                var utcTimezone = TimeZoneHelper.Instance.GetTimeZone("UTC");
                return new TZDateTime(untilDate, utcTimezone.DallaLinId);
            }

            if (DateTime.TryParseExact(untilString, FormatZoneDateTime, null, System.Globalization.DateTimeStyles.None, out untilDate))
            {
                return new TZDateTime(untilDate, startTimezoneId);
            }

            throw new Exception("Unknown Until parse: " + untilString);
        }

        ByDayList ParseByDays(string byDaysString)
        {
            var splitted = byDaysString.Split(',');
            ByDayList byDayList = new ByDayList();
            foreach (var byDay in splitted)
            {
                var day = ParseByDay(byDay);
                byDayList.Add(day);
            }
            return byDayList;
        }

        ByDay ParseByDay(string byDayString)
        {
            // Two characters or fewer means a bare day code such as "MO". A shorter unknown code
            // such as "M" throws in ParseDay.
            if (byDayString.Length <= 2)
            {
                return new ByDay()
                {
                    OccurenceNumber = null,
                    DayOfWeek = this.ParseDay(byDayString)
                };
            }

            // Everything before the last two characters is the occurrence number. For example,
            // "-1MO" gives "-1" and "2TU" gives "2", and int.TryParse also accepts a leading '+'.
            string occurecneNumber = byDayString.Substring(0, byDayString.Length - 2);

            string dayString = byDayString.Substring(byDayString.Length - 2);
            if (!int.TryParse(occurecneNumber, out var occurenceNumberInt))
            {
                throw new Exception("Unkonwn occurenceNumber");
            }

            return new ByDay()
            {
                OccurenceNumber = occurenceNumberInt,
                DayOfWeek = this.ParseDay(dayString)
            };
        }

        DayOfWeek ParseDay(string dayString)
        {
            switch (dayString)
            {
                case "MO":
                    return DayOfWeek.Monday;
                case "TU":
                    return DayOfWeek.Tuesday;
                case "WE":
                    return DayOfWeek.Wednesday;
                case "TH":
                    return DayOfWeek.Thursday;
                case "FR":
                    return DayOfWeek.Friday;
                case "SA":
                    return DayOfWeek.Saturday;
                case "SU":
                    return DayOfWeek.Sunday;
            }

            throw new ArgumentException("Unknown day: " + dayString);
        }

        /// <summary>
        /// Maps .NET days onto the pattern model's day type. The Day, Weekday and WeekendDay values
        /// are never produced here.
        /// </summary>
        RecurrenceDayOfWeekType DayOfWeekToRecurrenceDayOfWeekType(DayOfWeek dayOfWeek)
        {
            switch (dayOfWeek)
            {
                case DayOfWeek.Sunday: return RecurrenceDayOfWeekType.Sunday;
                case DayOfWeek.Monday: return RecurrenceDayOfWeekType.Monday;
                case DayOfWeek.Tuesday: return RecurrenceDayOfWeekType.Tuesday;
                case DayOfWeek.Wednesday: return RecurrenceDayOfWeekType.Wednesday;
                case DayOfWeek.Thursday: return RecurrenceDayOfWeekType.Thursday;
                case DayOfWeek.Friday: return RecurrenceDayOfWeekType.Friday;
                case DayOfWeek.Saturday: return RecurrenceDayOfWeekType.Saturday;
            }
            throw new NotImplementedException("Unknown DayOfWeek: " + dayOfWeek.ToString());
        }

        /// <summary>
        /// Returns null when the rule has neither COUNT nor UNTIL, which the patterns treat as no
        /// ending. If both are present, both are copied across unchanged.
        /// </summary>
        RecurrencePatternEnding GetRecurrencePatternEnding()
        {
            if (Count.HasValue || Until.HasValue)
            {
                return new RecurrencePatternEnding()
                {
                    ByDate = this.Until,
                    ByNumber = this.Count
                };
            }
            return null;
        }

        /// <summary>
        /// Only one branch can match, because Frequency holds one value. Unsupported and Error
        /// match none and end up as an error pattern below. Parts that the chosen frequency does
        /// not use only cause warnings, not failures. The method writes ByMonth and ByMonthDay, so
        /// the start date from the first call fixes those values for later calls.
        /// </summary>
        public RecurrencePatternBase GetRecurrencePattern(TZDateTime startDateTime)
        {
            RecurrencePatternBase recurrencePattern = null;
            try
            {
                // The ending is computed once and shared by whichever pattern is built.
                var recurrencePatternEnding = GetRecurrencePatternEnding();

                if (Frequency == FrequencyType.Daily)
                {
                    if (this.ByMonth != null)
                        this.LogWarning("Unexpected ByMonth");
                    if (this.ByMonthDay != null)
                        this.LogWarning("Unexpected ByMonthDay");
                    if (this.BySetPos != null)
                        this.LogWarning("Unexpected BySetPos");
                    if (this.ByDayList.Count != 0)
                        this.LogWarning("Unexpected ByDay");

                    // Any BY parts are ignored for daily rules after the warnings above.
                    recurrencePattern = new RecurrencePatternDaily(Interval, recurrencePatternEnding, WeekStart);
                }

                if (Frequency == FrequencyType.Weekly)
                {
                    if (this.ByMonth != null)
                        this.LogWarning("Unexpected ByMonth");
                    if (this.ByMonthDay != null)
                        this.LogWarning("Unexpected ByMonthDay");
                    if (this.BySetPos != null)
                        this.LogWarning("Unexpected BySetPos");
                    if (this.ByDayList.Any(bd => bd.OccurenceNumber != null))
                        this.LogWarning("Unexpected ByDay OccurenceNumber");

                    List<DayOfWeek> dayOfWeels;
                    // A weekly rule without BYDAY repeats on the start date's weekday. For
                    // example, a start on a Tuesday gives Tuesdays.
                    if (this.ByDayList.Count == 0)
                    {
                        dayOfWeels = new List<DayOfWeek>();
                        dayOfWeels.Add(startDateTime.DayOfWeek);
                    }
                    else
                    {
                        dayOfWeels = this.ByDayList.Select(bd => bd.DayOfWeek).ToList();
                    }
                    recurrencePattern = new RecurrencePatternWeekly(Interval, recurrencePatternEnding, dayOfWeels, WeekStart);
                }

                if (Frequency == FrequencyType.Monthly)
                {
                    // The parsed ByMonth is passed along unchanged. When it is null the
                    // month-based builders create monthly patterns, and when it is set they create
                    // yearly ones.
                    recurrencePattern = CreateMonthYearPattern(this.ByMonth, startDateTime, recurrencePatternEnding);
                }

                if (Frequency == FrequencyType.Yearly)
                {
                    if (this.ByMonth == null)
                    {
                        // A yearly rule without BYMONTH uses the start date's month. This value is
                        // stored in the field, so it remains for later calls.
                        this.ByMonth = startDateTime.Month;
                    }
                    recurrencePattern = this.CreateMonthYearPattern(this.ByMonth.Value, startDateTime, recurrencePatternEnding);
                }

                if (Frequency == FrequencyType.RDate)
                {
                    // The occurrences of this pattern come only from the IncludedDates added
                    // below.
                    recurrencePattern = new RecurrencePatternDatesList(0, null);
                }

                if (recurrencePattern != null)
                {
                    // Every successfully built pattern gets the parsed RDATE and EXDATE values, so
                    // extra and excluded dates apply on top of the rule.
                    recurrencePattern.IncludedDates.AddRange(RDatesLocal);
                    recurrencePattern.ExcludedDates.AddRange(ExDatesLocal);
                }

            }
            catch (Exception ex)
            {
                // Exceptions thrown while building a pattern, such as an out-of-range occurrence
                // index, end up as an error pattern rather than reaching the caller.
                LogRecurrenceException(ex);
                recurrencePattern = new RecurrencePatternError();
            }

            // A frequency with no branch here (Unsupported or Error from the constructor) or a null
            // month pattern becomes an error pattern.
            if (recurrencePattern == null)
            {
                recurrencePattern = new RecurrencePatternError();
                this.LogWarning("Error recurrence pattern");
            }

            return recurrencePattern;
        }

        /// <summary>
        /// Decides between an absolute pattern (a day number) and a relative pattern (an nth
        /// weekday or day type). It returns null when the BYDAY combination cannot be mapped.
        /// </summary>
        RecurrencePatternBase CreateMonthYearPattern(int? month, TZDateTime startDateTime, RecurrencePatternEnding ending)
        {
            if (ByDayList.Count == 0)
            {
                //AbsoluteMonthly
                if (this.ByMonthDay == null)
                {
                    // Without BYMONTHDAY the start date's day is used. For example, a start on the
                    // 15th gives the 15th of each month.
                    this.ByMonthDay = startDateTime.Day;
                }

                // -1 is the only negative day turned into "last day of the month", using the
                // relative Day type with index -1. Other values, including other negatives, go to
                // the absolute pattern as they are.
                if (this.ByMonthDay == -1)
                {
                    //Last day on month
                    return this.CreateRelativeMonthYearPattern(month, ending, RecurrenceDayOfWeekType.Day, -1);
                }

                return CreateAbsoluteMonthYearPattern(month, ending, this.ByMonthDay.Value);
            }

            if (this.ByDayList.Count == 1)
            {
                //One ByDay, could be specific or "every day"
                var byDay = ByDayList.Single();

                // A single weekday with no occurrence number and no BYSETPOS, such as "BYDAY=MO",
                // would mean every Monday. That cannot be expressed here, so it is logged and
                // falls through to return null.
                if (byDay.OccurenceNumber == null && BySetPos == null)
                {
                    //Every day
                    this.LogWarning("Monthly ByDay.OccurenceNumber && SetPos = null");
                }
                else
                {
                    // An occurrence number inside BYDAY, as in "2MO" (second Monday), takes
                    // priority over BYSETPOS.
                    if (byDay.OccurenceNumber != null)
                    {
                        //Specific day, something like "2MO" - or occurread on certain day
                        return this.CreateRelativeMonthYearPattern(month, ending,
                            DayOfWeekToRecurrenceDayOfWeekType(byDay.DayOfWeek), byDay.OccurenceNumber.Value);
                    }
                    else
                    {
                        return this.CreateRelativeMonthYearPattern(month, ending,
                            DayOfWeekToRecurrenceDayOfWeekType(byDay.DayOfWeek), BySetPos.Value);
                    }
                }
            }
            else
            {
                //Could be worktime..
                if (this.DetermineRelativeMonthFromDays(out var recurrenceDayOfWeekType, out int index))
                {
                    return this.CreateRelativeMonthYearPattern(month, ending, recurrenceDayOfWeekType, index);
                }

                this.LogWarning("Unknown relative month");
            }
            return null;
        }

        /// <summary>
        /// The allowed indexes run from -1 to 4, where -1 is the last one. For example, "-2MO" or
        /// "5FR" throw here, and GetRecurrencePattern turns that into an error pattern.
        /// </summary>
        public RecurrencePatternBase CreateRelativeMonthYearPattern(int? month,
            RecurrencePatternEnding ending,
            RecurrenceDayOfWeekType recurrenceDayOfWeekType,
            int dayOfWeekIndex)
        {
            if (dayOfWeekIndex > 4 || dayOfWeekIndex < -1)
            {
                var exception = new Exception("Illegal dayOfWeekIndex");
                exception.Data.Add("dayOfWeekIndex", dayOfWeekIndex.ToString());
                throw exception;
            }

            // A null month selects the monthly class, and a month number selects the yearly class
            // in that month.
            if (month == null)
            {
                return new RecurrencePatternRelativeMonthly(this.Interval,
                   ending,
                   recurrenceDayOfWeekType,
                   dayOfWeekIndex,
                   this.WeekStart);
            }

            return new RecurrencePatternRelativeYearly(this.Interval,
                ending,
                recurrenceDayOfWeekType,
                dayOfWeekIndex,
                month.Value,
                this.WeekStart);
        }

        /// <summary>
        /// Same month-null rule as the relative builder. The day number is passed through without a
        /// range check.
        /// </summary>
        public RecurrencePatternBase CreateAbsoluteMonthYearPattern(int? month,
            RecurrencePatternEnding ending,
            int dayOfMonth)
        {
            if (month == null)
            {
                return new RecurrencePatternAbsoluteMonthly(this.Interval,
                    ending,
                    dayOfMonth, true,
                    this.WeekStart);
            }

            return new RecurrencePatternAbsoluteYearly(this.Interval,
                ending,
                dayOfMonth,
                month.Value,
                true, this.WeekStart);
        }

        /// <summary>
        /// Returns false when the days cannot be mapped. In that case the out values keep their
        /// starting values, Day and 0, which callers ignore.
        /// </summary>
        bool DetermineRelativeMonthFromDays(out RecurrenceDayOfWeekType recurrenceDayOfWeekType, out int index)
        {
            recurrenceDayOfWeekType = RecurrenceDayOfWeekType.Day; //Just to remove compiler errors
            index = 0;

            // This first case needs both a BYSETPOS and a shared occurrence number on the listed
            // days. Only -1 on both sides, as in "BYDAY=-1MO,...,-1SU;BYSETPOS=-1", is mapped. Any
            // other shared value is skipped by the next check too, so it returns false.
            if (this.BySetPos != null && this.ByDayList.SameOccurence != null)
            {
                //have set position
                if (this.ByDayList.SameOccurence != null &&
                    this.ByDayList.SameOccurence.Value == -1 &&
                    this.BySetPos == -1)
                {
                    //Last occurence of each day listed
                    index = -1;
                    if (this.ByDayList.IsEveryDay)
                    {
                        recurrenceDayOfWeekType = RecurrenceDayOfWeekType.Day;
                        return true;
                    }
                    else if (this.ByDayList.IsWeekdays)
                    {
                        recurrenceDayOfWeekType = RecurrenceDayOfWeekType.Weekday;
                        return true;
                    }
                    else if (this.ByDayList.IsWeekendDag)
                    {
                        recurrenceDayOfWeekType = RecurrenceDayOfWeekType.WeekendDay;
                        return true;
                    }
                }
            }

            // This second case covers days without a shared occurrence number. BYSETPOS becomes
            // the index. For example, "BYDAY=MO,TU,WE,TH,FR;BYSETPOS=2" gives index 2 with the
            // Weekday type when the list reports IsWeekdays.
            if (this.BySetPos != null && this.ByDayList.SameOccurence == null)
            {
                index = BySetPos.Value;
                if (this.ByDayList.IsEveryDay)
                {
                    recurrenceDayOfWeekType = RecurrenceDayOfWeekType.Day;
                    return true;
                }
                else if (this.ByDayList.IsWeekdays)
                {
                    recurrenceDayOfWeekType = RecurrenceDayOfWeekType.Weekday;
                    return true;
                }
                else if (this.ByDayList.IsWeekendDag)
                {
                    recurrenceDayOfWeekType = RecurrenceDayOfWeekType.WeekendDay;
                    return true;
                }
            }
            return false;
        }

        #region Recurrence creating
        /// <summary>
        /// The result always holds exactly one line, the RRULE built from the pattern.
        /// </summary>
        public static List<string> GetRecurrenceListFromPattern(RecurrencePatternBase recurrencePattern,
            bool isAllDay)
        {
            var recurrsString = GetRecurrenceString(recurrencePattern, isAllDay);

            List<string> list = new List<string>();
            list.Add(recurrsString);
            return list;
        }

        /// <summary>
        /// COUNT takes priority when both are set. All-day events write UNTIL as a plain date.
        /// </summary>
        static string GetRecurrenceEnding(RecurrencePatternEnding ending, bool isAllDay)
        {
            if (ending != null)
            {
                if (ending.ByNumber.HasValue)
                {
                    return string.Format(";COUNT={0}", ending.ByNumber.Value);
                }
                if (ending.ByDate.HasValue)
                {
                    //END: UNTIL=
                    if (isAllDay)
                    {
                        return string.Format(";UNTIL={0}", ending.ByDate.Value.ToString(FormatDate));
                    }
                    else
                    {
                        // For timed events, the end of the ByDate day is written in UTC. For
                        // example, a ByDate at local midnight on 2017-02-06 in a UTC+2 zone
                        // becomes 23:59:59 local, which is 20170206T215959Z.
                        return string.Format(";UNTIL={0}", ending.ByDate.Value.AddDays(1).AddSeconds(-1).ToUtcDateTime().ToString(FormatUtcDateTime));
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// The output order is FREQ, then the ending, then the other parts. For example, a weekly
        /// pattern every 2 weeks on Monday with 5 occurrences gives
        /// "RRULE:FREQ=WEEKLY;COUNT=5;INTERVAL=2;BYDAY=MO". Pattern types without a case, such as
        /// date lists or error patterns, throw.
        /// </summary>
        static string GetRecurrenceString(RecurrencePatternBase basePattern, bool isAllDay)
        {
            string frequencyString;
            string otherData;
            string ending = GetRecurrenceEnding(basePattern.Ending, isAllDay);
            switch (basePattern.PatternType)
            {
                case RecurrencePatternType.Daily:
                    var daily = (RecurrencePatternDaily)basePattern;
                    frequencyString = "DAILY";
                    otherData = string.Format(";INTERVAL={0}", daily.Interval);
                    break;

                case RecurrencePatternType.Weekly:
                    var weekly = (RecurrencePatternWeekly)basePattern;
                    frequencyString = "WEEKLY";
                    //RRULE:FREQ=WEEKLY;INTERVAL=2;BYDAY=MO;UNTIL=20170206T215959Z
                    string byDayString = string.Join(",", weekly.DaysOfWeek.Select(d => DayOfWeekToDayString(d)));
                    otherData = string.Format(";INTERVAL={0};BYDAY={1}", weekly.Interval, byDayString);
                    break;

                case RecurrencePatternType.AbsoluteMonthly:
                    var absoluteMonthly = (RecurrencePatternAbsoluteMonthly)basePattern;
                    frequencyString = "MONTHLY";
                    // A day number of -1 from a parsed "last day" rule never reaches this case,
                    // because the parser stores that rule as a relative pattern.
                    otherData = string.Format(";INTERVAL={0};BYMONTHDAY={1}", absoluteMonthly.Interval, absoluteMonthly.DayOfMonth);
                    break;

                case RecurrencePatternType.RelativeMonthly:
                    var relativeMonthly = (RecurrencePatternRelativeMonthly)basePattern;
                    frequencyString = "MONTHLY";
                    otherData = GetRelativeMonthSpecifciation(relativeMonthly);
                    break;

                case RecurrencePatternType.AbsoluteYearly:
                    var absoluteYearly = (RecurrencePatternAbsoluteYearly)basePattern;
                    frequencyString = "YEARLY";
                    otherData = string.Format(";INTERVAL={0};BYMONTHDAY={1};BYMONTH={2}", absoluteYearly.Interval, absoluteYearly.DayOfMonth, absoluteYearly.MonthOfYear);
                    break;

                case RecurrencePatternType.RelativeYearly:
                    var relativeYearly = (RecurrencePatternRelativeYearly)basePattern;
                    frequencyString = "YEARLY";
                    // The yearly relative pattern is passed where a
                    // RecurrencePatternRelativeMonthly is expected, so it shares the monthly BYDAY
                    // and BYSETPOS text and only appends BYMONTH.
                    otherData = string.Format("{0};BYMONTH={1}", GetRelativeMonthSpecifciation(relativeYearly), relativeYearly.MonthOfYear);
                    break;

                default:
                    throw ExceptionCreator.CreateNotImplementedException();
            }

            return string.Format("RRULE:FREQ={0}{1}{2}", frequencyString, ending, otherData);
        }

        /// <summary>
        /// This is the inverse of the parser's relative branches. A named day becomes
        /// "BYDAY=2MO"-style text. Day groups become a day list with BYSETPOS, in the shapes that
        /// DetermineRelativeMonthFromDays reads back.
        /// </summary>
        static string GetRelativeMonthSpecifciation(RecurrencePatternRelativeMonthly pattern)
        {
            switch (pattern.RecurrenceDayOfWeekType)
            {
                case RecurrenceDayOfWeekType.Sunday:
                case RecurrenceDayOfWeekType.Monday:
                case RecurrenceDayOfWeekType.Tuesday:
                case RecurrenceDayOfWeekType.Wednesday:
                case RecurrenceDayOfWeekType.Thursday:
                case RecurrenceDayOfWeekType.Friday:
                case RecurrenceDayOfWeekType.Saturday:
                    //Normal looking - on week
                    string day = pattern.RecurrenceDayOfWeekType.ToString().Substring(0, 2).ToUpper();
                    return string.Format(";INTERVAL={0};BYDAY={1}{2}", pattern.Interval, pattern.DayOfWeekIndex, day);


                case RecurrenceDayOfWeekType.Day:
                case RecurrenceDayOfWeekType.Weekday:
                case RecurrenceDayOfWeekType.WeekendDay:
                    //relative
                    //FREQ=MONTHLY;INTERVAL=1;BYDAY=-1MO,-1TU,-1WE,-1TH,-1FR,-1SA,-1SU

                    if (pattern.DayOfWeekIndex == -1)
                    {
                        //Last one of this type..
                        return string.Format(";INTERVAL={0};BYDAY={1};BYSETPOS={2}", pattern.Interval, GetRecurrenceDaysString(pattern.RecurrenceDayOfWeekType, -1), -1);
                    }

                    // Other indexes leave the days unprefixed and put the index only in BYSETPOS.
                    // This matches the parser case where the days share no occurrence number.
                    return string.Format(";INTERVAL={0};BYDAY={1};BYSETPOS={2}", pattern.Interval, GetRecurrenceDaysString(pattern.RecurrenceDayOfWeekType, null), pattern.DayOfWeekIndex);
            }

            throw ExceptionCreator.CreateNotImplementedException();
        }

        /// <summary>
        /// This is the inverse of ParseDay, so written codes parse back to the same weekday.
        /// </summary>
        static string DayOfWeekToDayString(DayOfWeek dayOfWeek)
        {
            switch (dayOfWeek)
            {
                case DayOfWeek.Monday: return "MO";
                case DayOfWeek.Tuesday: return "TU";
                case DayOfWeek.Wednesday: return "WE";
                case DayOfWeek.Thursday: return "TH";
                case DayOfWeek.Friday: return "FR";
                case DayOfWeek.Saturday: return "SA";
                case DayOfWeek.Sunday: return "SU";
            }
            throw new ArgumentException("Unknown day: " + dayOfWeek.ToString());
        }

        static string GetRecurrenceDaysString(RecurrenceDayOfWeekType recurrenceDayOfWeekType, int? index)
        {
            // A null index gives bare codes such as "MO". An index prefixes every code, so -1
            // gives "-1MO".
            string startTag = "";
            if (index != null)
                startTag = index.Value.ToString();

            switch (recurrenceDayOfWeekType)
            {
                case RecurrenceDayOfWeekType.Day:
                    return string.Format("{0}MO,{0}TU,{0}WE,{0}TH,{0}FR,{0}SA,{0}SU", startTag);

                case RecurrenceDayOfWeekType.Weekday:
                    return string.Format("{0}MO,{0}TU,{0}WE,{0}TH,{0}FR", startTag);

                case RecurrenceDayOfWeekType.WeekendDay:
                    return string.Format("{0}SA,{0}SU", startTag);

                default:
                    throw ExceptionCreator.CreateNotImplementedException();
            }
        }
        #endregion
    }
}
