/*
 * Reads expanded calendar items from the SQLite database, both for display ranges and for text
 * search. Both GetCalendarItems overloads end in the private Query, which builds SQL from excluded
 * categories, RSVP statuses and an optional widget filter. Query narrows rows through the day
 * index table, then keeps only items whose app-time span overlaps the range. Search builds its own
 * statement with LIKE matching, a direction relative to the current time and a row limit. Both
 * paths add emoji prefixes to birthday and task subjects in place before returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Settings;
using XCalendarApp.SQLite;
using XCalendarApp.SQLite.Entities;
using XCalendarApp.SQLite.Extensions;

namespace XCalendarApp.QueryHandlers.Handlers.CalendarItems
{
    internal class CalendarItemsHelper
    {
        /// <summary>
        /// Supplies the RSVP statuses used by the GetCalendarItems path; Search receives its
        /// statuses from the caller instead.
        /// </summary>
        private readonly QuerySettings _querySettings;
        /// <summary>
        /// Fallback view settings used when a caller passes null; their excluded categories feed
        /// Query.
        /// </summary>
        private readonly ViewSettings _viewSettings;
        /// <summary>
        /// Decides whether birthday rows get an emoji and which one.
        /// </summary>
        private readonly ApplicationSettings _applicationSettings;
        private readonly CalendarDatabase _database;

        public CalendarItemsHelper(
            QuerySettings querySettings,
            ViewSettings viewSettings,
            ApplicationSettings applicationSettings,
            CalendarDatabase database)
        {
            _querySettings = querySettings;
            _viewSettings = viewSettings;
            _applicationSettings = applicationSettings;
            _database = database;
        }

        /// <summary>
        /// A null viewSettings falls back to the injected settings, and RSVP statuses always come
        /// from query settings. The result is a new list typed as ICalendarItem that holds the same
        /// entity objects Query returned.
        /// </summary>
        public List<ICalendarItem> GetCalendarItems(
            UtcDateTime dayStartDate,
            UtcDateTime dayEndDate,
            ViewSettings? viewSettings,
            bool widgetFilter)
        {
            viewSettings ??= _viewSettings;
            var caleListExpanded = Query(
                dayStartDate,
                dayEndDate,
                viewSettings.ExcludedCategories.ToList(),
                _querySettings.QueryRsvpStatus,
                widgetFilter);
            return caleListExpanded.ToList<ICalendarItem>();
        }

        /// <summary>
        /// Converts both bounds to UTC and runs the UTC overload, then filters again against the
        /// original bounds. Because the comparisons are strict, an item ending exactly at the range
        /// start, or starting exactly at its end, is dropped.
        /// </summary>
        public List<ICalendarItem> GetCalendarItems(
            AppDate rangeDayStartDate,
            AppDate rangeDayEndDate,
            ViewSettings? viewSettings,
            bool widgetFilter)
        {
            var rangeStartUtc = rangeDayStartDate.ToUtcDateTime();
            var rangeEndUtc = rangeDayEndDate.ToUtcDateTime();

            var caleListExpanded = GetCalendarItems(
                rangeStartUtc,
                rangeEndUtc,
                viewSettings,
                widgetFilter
               ).Where(ci => ci.AppStartDateTime < rangeDayEndDate &&
                             ci.AppEndDateTime > rangeDayStartDate);
            return caleListExpanded.ToList();
        }

        public List<CIExpandedDataEntity> Search(string searchText,
            List<int> excludeCategories,
            List<RsvpType> rsvpStatus,
            bool future,
            int maxResults)
        {
            string sqlCategoryExclude = "";
            // Category ids are written into the SQL as integers; when the list is empty the clause
            // is left out, so no category is excluded.
            if (excludeCategories.Count > 0)
            {
                sqlCategoryExclude = $" AND d.CategoryID NOT IN ({string.Join(",", excludeCategories.Select(i => i.ToString()))})" +
                                     Environment.NewLine;
            }

            // Each RSVP value gets its own placeholder, so the placeholder count follows the list
            // length; two statuses, for example, produce "IN (?,?)".
            string sql = "SELECT d.CIExpandedID, d.Subject, d.StartDateTimeTZ, d.StartDateTimeUtcTicks, d.EndDateTimeTZ, d.EndDateTimeUtcTicks, d.Location, d.IsAllDay, d.CategoryID, d.RsvpStatus, d.CalendarItemType, d.UniqueModelId FROM CIExpanded_data d" +
                         Environment.NewLine +
                         "WHERE (d.Subject like ? OR d.Location like ?)" +
                         Environment.NewLine +
                         $"{sqlCategoryExclude}" +
                         "AND d.RsvpStatus IN (" + string.Join(",", rsvpStatus.Select(_ => "?")) + ")" + Environment.NewLine;
            // Future search keeps rows that end after now, earliest start first, so an item
            // already in progress still appears. Otherwise it keeps rows that started before now,
            // latest end first.
            if (future)
            {
                sql += "AND d.EndDateTimeUtcTicks > ? ORDER BY d.StartDateTimeUtcTicks" + Environment.NewLine;
            }
            else
            {
                sql += "AND d.StartDateTimeUtcTicks < ? ORDER BY d.EndDateTimeUtcTicks DESC" + Environment.NewLine;
            }

            sql += "LIMIT ?" + Environment.NewLine;

            // Wrapping the text in % lets LIKE match it anywhere; for example, "tist" becomes
            // "%tist%" and matches the subject "Dentist".
            searchText = $"%{searchText}%";
            List<CIExpandedDataEntity> caleListExpanded;
            using (var con = new DbConnection(_database))
            {
                // Parameter order follows the placeholders: subject pattern, location pattern, the
                // RSVP values, the current tick count for the date test, then the row limit.
                var args = new List<object> { searchText, searchText };
                args.AddRange(rsvpStatus.Select(t => (object)(int)t));
                // Now is read once, and the single date test in either branch compares against
                // this value.
                args.Add(UtcDateTime.Now.Ticks);
                args.Add(maxResults);
                caleListExpanded = con.Query<CIExpandedDataEntity>(sql, args.ToArray());
            }

            AddBirthDayEmoji(caleListExpanded);
            AddTaskEmoji(caleListExpanded);

            return caleListExpanded;
        }

        /// <summary>
        /// Filters in two stages: a join on the index table selects candidate rows by day values,
        /// then an in-memory check keeps only exact overlaps in app time.
        /// </summary>
        private List<CIExpandedDataEntity> Query(
            UtcDateTime rangeStartUtc,
            UtcDateTime rangeEndUtc,
            List<int> excludeCategories,
            List<RsvpType> rsvpStatus,
            bool widgetFilter)
        {
            string sqlCategoryExclude = "";
            if (excludeCategories.Count > 0)
            {
                sqlCategoryExclude = $"  AND d.CategoryID NOT IN ({string.Join(",", excludeCategories.Select(i => i.ToString()))})" + Environment.NewLine;
            }

            string sqlWidget = "";
            // With the widget filter on, expanded items whose appointment belongs to a calendar
            // flagged HideOnWidget = 1 are left out.
            if (widgetFilter)
            {
                sqlWidget = "  AND d.CalendarItemId NOT IN (SELECT a.AppointmentItemID FROM AppointmentItem a WHERE a.CalendarID IN (SELECT c.CalendarID FROM Calendar c WHERE c.HideOnWidget = 1))" + Environment.NewLine;
            }


            // Unlike Search, the RSVP values are written in as integers through FormatRsvpStatus,
            // which leaves only the two day bounds as parameters.
            string sqlTemplate = @"SELECT d.CIExpandedID, d.Subject, d.StartDateTimeTZ, d.StartDateTimeUtcTicks, d.EndDateTimeTZ, d.EndDateTimeUtcTicks, d.Location, d.IsAllDay, d.CategoryID, d.RsvpStatus, d.CalendarItemType, d.UniqueModelId, d.ReminderMinutesBeforeStart FROM CIExpanded_data d, CIExpanded_index i" + Environment.NewLine +
                                 "WHERE d.CIExpandedId = i.CIExpandedId" + Environment.NewLine +
                                 $"{sqlCategoryExclude}" +
                                 $"{sqlWidget}" +
                                 "  AND d.RsvpStatus IN (" + FormatRsvpStatus(rsvpStatus) + ")" + Environment.NewLine +
                                 "  AND i.StartDayUtc < ? and i.EndDayUtc> ?";
            // The index test is an overlap check: a row's start day must fall before the upper end
            // day and its end day after the lower start day.
            var lowerStartDay = rangeStartUtc.ToLowerUtcInt();
            var upperEndDay = rangeEndUtc.ToUpperUtcInt();
            List<CIExpandedDataEntity> caleListExpanded;
            using (var con = new DbConnection(_database))
            {
                caleListExpanded = con.Query<CIExpandedDataEntity>(sqlTemplate,
                    upperEndDay, //i.StartDayUtc
                    lowerStartDay);//i.EndDayUtc
            }

            // The exact test is strict. With a range from 10:00 to 12:00, an item from 12:00 to
            // 13:00 fails because 12:00 < 12:00 is false.
            var rangeStartAppDateTime = rangeStartUtc.ToAppDateTime();
            var rangeEndAppDateTime = rangeEndUtc.ToAppDateTime();

            caleListExpanded = caleListExpanded
                .Where(ci => ci.AppStartDateTime < rangeEndAppDateTime && ci.AppEndDateTime > rangeStartAppDateTime)
                .ToList();

            AddBirthDayEmoji(caleListExpanded);
            AddTaskEmoji(caleListExpanded);

            return caleListExpanded;
        }

        /// <summary>
        /// Joins the integer values of the enum with commas; statuses with values 1 and 3 give
        /// "1,3".
        /// </summary>
        private string FormatRsvpStatus(List<RsvpType> rsvpStatus)
        {
            return string.Join(",", rsvpStatus.Select(t => ((int)t).ToString()));
        }

        /// <summary>
        /// Runs only when emojis are enabled and prefixes the configured emoji and a space to
        /// birthday subjects. It changes the entities themselves, so each call adds another prefix.
        /// </summary>
        private void AddBirthDayEmoji(List<CIExpandedDataEntity> listExpanded)
        {
            if (_applicationSettings.EnableEmojis)
            {
                var emoji = _applicationSettings.BirthdayEmoji;
                foreach (var item in listExpanded.Where(e => e.CalendarItemType == CalendarItemType.Birthday))
                {
                    item.Subject = $"{emoji} {item.Subject}";
                }
            }
        }

        private void AddTaskEmoji(List<CIExpandedDataEntity> listExpanded)
        {
            // Task rows always get the ballot-box-with-check emoji from NeoSmart.Unicode, whatever
            // EnableEmojis says.
            string emoji = NeoSmart.Unicode.Emoji.BallotBoxWithCheck.Sequence.AsString;
            foreach (var item in listExpanded.Where(e => e.CalendarItemType == CalendarItemType.Task))
            {
                item.Subject = $"{emoji} {item.Subject}";
            }
        }
    }
}
