using Xunit;

namespace XCalendarApp.Tests;

/// <summary>
/// The app as a user runs it (stubs/start.sh): the Android host starts MainActivity.
/// </summary>
public class AppStartTests
{
    [Fact]
    public void FirstStart_ShowsTheStartupDialogs_ThenTheMonthView()
    {
        using var app = new AppHost();

        var output = app.Run("screen");

        Assert.Contains("FirstStartupDialogFragment", output[0]);
        Assert.Contains("MonthViewFragment", output[0]);
    }
}
