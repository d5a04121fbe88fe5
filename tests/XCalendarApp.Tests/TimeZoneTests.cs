/*
 * Checks the app's zoned date-time type against real zone rules, with the platform zone helper and
 * the calendar's common services registered in a container that the constructor starts before each
 * test. One test converts wall-clock times across daylight saving and between zones. The other
 * checks that all-day values keep their calendar date in any app zone and survive a parse round
 * trip. Both tests reach the zone data through the static TimeZoneHelper and AppTimeZone
 * instances.
 */
using BraneLin.Apps.Common.Files;
using Microsoft.Extensions.DependencyInjection;
using XCalendarApp.Common;
using XCalendarApp.Common.Droid.Timezones;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.TimeZones;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;
using Xunit;

namespace XCalendarApp.Tests;

/// <summary>
/// The app's own time values (XCalendarApp.Common TZDateTime, AppDateTime) on its time zone map and the
/// platform's zone helper (XCalendarApp.Common.Droid XTimeZoneHelper).
/// </summary>
public class TimeZoneTests
{
    public TimeZoneTests()
    {
        var services = TestPlatform.CommonServices();
        services.AddSingleton<IXTimeZoneHelper, XTimeZoneHelper>();
        services.AddSingleton<BraneLin.Apps.Common.Localization.ILocalization, TestLocalization>();
        services.AddCalendarCommonServices();
        TestPlatform.Start(services);
    }

    /// <summary>
    /// Maps a zone's Olson name to the short id that TZDateTime takes as its zone argument.
    /// </summary>
    private static short Zone(string olsonId) => TimeZoneHelper.Instance.GetTimeZone(olsonId).DallaLinId;

    [Fact]
    public void WallClockTimes_ConvertToUtc_WithTheZonesDaylightSaving()
    {
        var berlin = Zone("Europe/Berlin");

        // Berlin is UTC+2 in summer and UTC+1 in winter, so 10:00 local time gives 08:00 UTC in
        // the first case and 09:00 UTC in the second.
        Assert.Equal(new DateTime(2026, 7, 1, 8, 0, 0), new TZDateTime(2026, 7, 1, 10, 0, 0, berlin).ToUtcDateTime().DateTime);
        Assert.Equal(new DateTime(2026, 1, 15, 9, 0, 0), new TZDateTime(2026, 1, 15, 10, 0, 0, berlin).ToUtcDateTime().DateTime);
        // The hour skipped in spring does not exist; the hour repeated in autumn is ambiguous.
        Assert.True(new TZDateTime(2026, 3, 29, 2, 30, 0, berlin).IsInvalidTime());
        Assert.True(new TZDateTime(2026, 10, 25, 2, 30, 0, berlin).IsAmbiguousTime());
        // The same instant seen from another zone.
        var newYork = new TZDateTime(new TZDateTime(2026, 7, 1, 10, 0, 0, berlin).ToUtcDateTime().Ticks, Zone("America/New_York"));
        Assert.Equal(new DateTime(2026, 7, 1, 4, 0, 0), newYork.UnspecifiedDateTime);
        // Seen from UTC it is a wall-clock value too, which converts on into another zone.
        var utc = new TZDateTime(newYork.ToUtcDateTime().Ticks, Zone("Etc/UTC"));
        Assert.Equal(DateTimeKind.Unspecified, utc.UnspecifiedDateTime.Kind);
        Assert.Equal(new DateTime(2026, 7, 1, 10, 0, 0), TimeZoneHelper.Instance.ConvertTime(utc.UnspecifiedDateTime,
            TimeZoneInfo.FindSystemTimeZoneById("Etc/UTC"), TimeZoneInfo.FindSystemTimeZoneById("Europe/Berlin")));
    }

    [Fact]
    public void AllDayDates_KeepTheirDate_InEveryAppZone_AndSurviveStorage()
    {
        // The date-only constructor marks the value with the all-day id instead of a real zone.
        var allDay = new TZDateTime(2026, 5, 1);
        Assert.Equal(TZDateTime.TZ_ALLDAY, allDay.TimeZoneId);

        // The app zone is global state, so it is saved here and restored in finally; otherwise
        // later tests would run in whichever zone was set last.
        var appZone = AppTimeZone.Instance.Current;
        try
        {
            foreach (var zone in new[] { "Pacific/Auckland", "America/Los_Angeles" })
            {
                AppTimeZone.Instance.SetAppTimeZone(TimeZoneHelper.Instance.GetTimeZone(zone));
                // Auckland is ahead of UTC and Los Angeles is behind it, yet the all-day date
                // moves in neither.
                Assert.Equal(new DateTime(2026, 5, 1), allDay.ToAppDateTime().DateTime);
            }
        }
        finally
        {
            AppTimeZone.Instance.SetAppTimeZone(appZone);
        }

        // The stored string must carry the all-day marker, because the parsed value has to equal
        // the original and keep TZ_ALLDAY.
        var stored = TZDateTime.Parse(allDay.ToParsableString());
        Assert.Equal(allDay, stored);
        Assert.Equal(TZDateTime.TZ_ALLDAY, stored.TimeZoneId);
    }
}
