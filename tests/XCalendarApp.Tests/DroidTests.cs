using Android.Content;
using XCalendarApp.Common.TimeZones;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Native.Droid;
using XCalendarApp.Native.Droid.Views.Main;
using Xunit;

namespace XCalendarApp.Tests;

/// <summary>
/// Rules of the Android app's own code (033) that its jobs rest on.
/// </summary>
public class DroidTests
{
    [Fact]
    public void InsertIntent_BecomesAnIcsEventAtTheSameInstant()
    {
        TestPlatform.StartCalendar(TestPlatform.CalendarServices(Directory.CreateTempSubdirectory("xcalendar-droid").FullName));
        var begin = new DateTimeOffset(2026, 7, 1, 8, 30, 0, TimeSpan.Zero);
        var intent = new Intent(Intent.ActionInsert);
        intent.PutExtra("title", "Lunch with Ada");
        intent.PutExtra("eventLocation", "Harbour Street 5");
        intent.Extras["beginTime"] = begin.ToUnixTimeMilliseconds();
        intent.Extras["endTime"] = begin.AddHours(1).ToUnixTimeMilliseconds();

        var ics = new IntentToIcsConverter().Convert(intent);

        var ev = Assert.Single(Assert.Single(new CalDav.iCalendar.Serializer().Deserialize<CalDav.iCalendar.CalendarCollection>(new StringReader(ics))).Events);
        Assert.Equal("Lunch with Ada", ev.Summary);
        Assert.Equal("Harbour Street 5", ev.Location);
        Assert.Equal(AppTimeZone.Instance.DefaultTimeZone.DefaultOlsonId, ev.Start.TimeZone);
        var start = TimeZoneInfo.ConvertTimeToUtc(ev.Start.DateTime, TimeZoneHelper.Instance.GetTimeZone(ev.Start.TimeZone).SystemTimeZoneInfo);
        Assert.Equal(begin.UtcDateTime, start);
        Assert.Equal(TimeSpan.FromHours(1), ev.End.DateTime - ev.Start.DateTime);
    }

    [Fact]
    public void ThemeConverter_FindsTheBackgroundPicture_AndZeroForNone()
    {
        Assert.Equal(Resource.Drawable.bg_cherryblossom_0_56, ThemeConverter.ConvertBackgroundPictureToResId(BackgroundPictures.BgCherryBlossom056));
        Assert.Equal(0, ThemeConverter.ConvertBackgroundPictureToResId("bg_unknown"));
        Assert.Equal(0, ThemeConverter.ConvertBackgroundPictureToResId(null));
        Assert.Equal(0, ThemeConverter.ConvertBackgroundPictureToThumbResId(XCalendarApp.ViewModels.Themes.BackgroundPictureType.None));
    }
}
