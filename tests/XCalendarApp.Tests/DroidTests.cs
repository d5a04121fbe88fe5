using XCalendarApp.Native.Droid;
using Xunit;

namespace XCalendarApp.Tests;

/// <summary>
/// Rules of the Android app's own code (XCalendarApp.Native.Droid) that its jobs rest on.
/// </summary>
public class DroidTests
{
    [Fact]
    public void ThemeConverter_FindsTheBackgroundPicture_AndZeroForNone()
    {
        Assert.Equal(Resource.Drawable.bg_cherryblossom_0_56, ThemeConverter.ConvertBackgroundPictureToResId(BackgroundPictures.BgCherryBlossom056));
        Assert.Equal(0, ThemeConverter.ConvertBackgroundPictureToResId("bg_unknown"));
        Assert.Equal(0, ThemeConverter.ConvertBackgroundPictureToResId(null));
        Assert.Equal(0, ThemeConverter.ConvertBackgroundPictureToThumbResId(XCalendarApp.ViewModels.Themes.BackgroundPictureType.None));
    }
}
