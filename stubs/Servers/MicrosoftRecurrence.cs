// Part of the Microsoft mailbox stand-in (Graph / Outlook REST): expands a patternedRecurrence
// {pattern:{type,interval,month,dayOfMonth,daysOfWeek,firstDayOfWeek,index},
//  range:{type,startDate,endDate,numberOfOccurrences}} into the local start times of its occurrences.
using System.Globalization;
using System.Text.Json.Nodes;

namespace Stubs.Servers;

public static class MicrosoftRecurrence
{
    /// <summary>Local start times of the series from its first occurrence up to (not past) until.</summary>
    public static IEnumerable<DateTime> Starts(JsonNode recurrence, DateTime seriesStart, DateTime until)
    {
        var pattern = recurrence?["pattern"];
        var range = recurrence?["range"];
        var type = (Json.Str(pattern, "type") ?? "daily").ToLowerInvariant();
        var interval = Math.Max(1, Int(pattern, "interval", 1));
        var rangeType = (Json.Str(range, "type") ?? "noEnd").ToLowerInvariant();
        var first = Date(Json.Str(range, "startDate")) ?? seriesStart.Date;
        var end = rangeType == "enddate" ? Date(Json.Str(range, "endDate")) : null;
        var count = rangeType == "numbered" ? Int(range, "numberOfOccurrences", 1) : int.MaxValue;
        var days = (pattern?["daysOfWeek"] as JsonArray ?? new JsonArray())
            .Select(d => Enum.Parse<DayOfWeek>(d.GetValue<string>(), true)).ToHashSet();
        if (days.Count == 0)
        {
            days.Add(seriesStart.DayOfWeek);
        }
        var firstDayOfWeek = Enum.TryParse<DayOfWeek>(Json.Str(pattern, "firstDayOfWeek"), true, out var fdw) ? fdw : DayOfWeek.Sunday;
        var month = Int(pattern, "month", first.Month);
        var dayOfMonth = Int(pattern, "dayOfMonth", first.Day);
        var index = (Json.Str(pattern, "index") ?? "first").ToLowerInvariant();
        var monthStart = new DateTime(first.Year, first.Month, 1);
        var weekStart = first.AddDays(-((7 + (int)first.DayOfWeek - (int)firstDayOfWeek) % 7));
        var produced = 0;

        for (var period = 0; ; period++)
        {
            DateTime periodStart;
            IEnumerable<DateTime> dates;
            switch (type)
            {
                case "daily":
                    periodStart = first.AddDays(period * interval);
                    dates = [periodStart];
                    break;
                case "weekly":
                    periodStart = weekStart.AddDays(7 * interval * period);
                    dates = Enumerable.Range(0, 7).Select(i => periodStart.AddDays(i)).Where(d => days.Contains(d.DayOfWeek)).ToList();
                    break;
                case "absolutemonthly":
                    periodStart = monthStart.AddMonths(period * interval);
                    dates = dayOfMonth <= DateTime.DaysInMonth(periodStart.Year, periodStart.Month) ? [periodStart.AddDays(dayOfMonth - 1)] : [];
                    break;
                case "relativemonthly":
                    periodStart = monthStart.AddMonths(period * interval);
                    dates = Relative(periodStart, days, index);
                    break;
                case "absoluteyearly":
                    periodStart = new DateTime(first.Year + period * interval, month, 1);
                    dates = dayOfMonth <= DateTime.DaysInMonth(periodStart.Year, month) ? [periodStart.AddDays(dayOfMonth - 1)] : [];
                    break;
                case "relativeyearly":
                    periodStart = new DateTime(first.Year + period * interval, month, 1);
                    dates = Relative(periodStart, days, index);
                    break;
                default:
                    yield break;
            }
            if (periodStart + seriesStart.TimeOfDay > until || (end != null && periodStart > end))
            {
                yield break;
            }
            foreach (var date in dates)
            {
                if (date < first)
                {
                    continue;
                }
                if ((end != null && date > end) || date + seriesStart.TimeOfDay > until)
                {
                    yield break;
                }
                yield return date + seriesStart.TimeOfDay;
                if (++produced >= count)
                {
                    yield break;
                }
            }
        }
    }

    /// <summary>The first/second/third/fourth/last day of the month that falls on one of the days.</summary>
    private static IEnumerable<DateTime> Relative(DateTime monthStart, HashSet<DayOfWeek> days, string index)
    {
        var matches = Enumerable.Range(0, DateTime.DaysInMonth(monthStart.Year, monthStart.Month))
            .Select(i => monthStart.AddDays(i)).Where(d => days.Contains(d.DayOfWeek)).ToList();
        var position = index switch { "second" => 1, "third" => 2, "fourth" => 3, "last" => matches.Count - 1, _ => 0 };
        return position < matches.Count ? [matches[position]] : [];
    }

    private static int Int(JsonNode node, string name, int fallback)
    {
        return int.TryParse(Json.Str(node, name), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) && value > 0 ? value : fallback;
    }

    private static DateTime? Date(string text)
    {
        return string.IsNullOrEmpty(text) || text.StartsWith("0001-01-01", StringComparison.Ordinal)
            ? null
            : DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal).Date;
    }
}
