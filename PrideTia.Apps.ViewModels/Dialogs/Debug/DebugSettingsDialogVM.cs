/*
 * Backs a debug dialog. It reads the UI culture name and the device time zone once, in the
 * constructor. Two toggles write straight through to the logger and to DebugSettings. It also
 * opens child dialogs for the log file and a color test. Two async void handlers run diagnostics:
 * the HTTP one brackets its run with IsBusy and shows either the result text or the exception. The
 * XML one runs three serialization checks in turn through RunTest, which reports each separately
 * so one failure does not stop the rest.
 */
using System.Globalization;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Logging;
using BraneLin.Apps.Common.Platform;
using PrideTia.Apps.Model.Settings;
using PrideTia.Apps.ViewModels.Dialogs.Debug.HttpHandling;
using PrideTia.Apps.ViewModels.Dialogs.Debug.XmlSerializationTests;

namespace PrideTia.Apps.ViewModels.Dialogs.Debug;

public class DebugSettingsDialogVM : DialogVMBase
{
    private readonly DebugSettings _debugSettings;

    public string Culture { get; }

    public string TimeZone { get; }

    public DebugSettingsDialogVM()
    {
        _debugSettings = XDependencyService.Get<DebugSettings>();
        Title = Localizer.GetString("titleDebug");
        Culture = CultureInfo.CurrentUICulture.Name;
        IDeviceInfo deviceInfo = XDependencyService.Get<IDeviceInfo>();
        TimeZone = deviceInfo.GetTimeZoneId();
    }

    /// <summary>
    /// There is no backing field, so both accessors reach the logger instance on each call.
    /// </summary>
    public bool LoggingOn
    {
        get => Logger.GetLogger().IsOn;
        set => Logger.GetLogger().IsOn = value;
    }

    public bool DebugOn
    {
        get => _debugSettings.DebugIsOn;
        set => _debugSettings.DebugIsOn = value;
    }

    public void OnViewLogfileCommand()
    {
        Show(new ViewLogfileVM());
    }

    public void OnTestColorsCommand()
    {
        Show(new TestColorsDialogVM());
    }

    public async void OnTestHttpHandling()
    {
        try
        {
            // IsBusy is cleared before either alert, so the busy state ends while the result or
            // error is still on screen.
            IsBusy = true;
            HttpHandlingTests test = new HttpHandlingTests();
            string result = await test.RunTests();
            IsBusy = false;
            await Alert.ShowInfo(result, "Test results");
        }
        catch (Exception exc)
        {
            IsBusy = false;
            await Alert.ShowError($"Error during running tests: {exc}");
        }
    }

    public async void OnTestXmlSerialization()
    {
        XmlTests test = new XmlTests();
        await RunTest(nameof(XmlTests.TestVirtual),
                      test.TestVirtual);

        await RunTest(nameof(XmlTests.TestEmptyNullableDateTime),
                      test.TestEmptyNullableDateTime);

        await RunTest(nameof(XmlTests.TestFilledNullableDateTime),
                      test.TestFilledNullableDateTime);
    }

    /// <summary>
    /// Runs the action synchronously. An exception from it, or from the success alert, is shown as
    /// that test's failure instead of reaching the caller.
    /// </summary>
    private async Task RunTest(string testName, Action action)
    {
        try
        {
            action.Invoke();
            await Alert.ShowInfo("Test " + testName + " succesfull",
                                 testName);
        }
        catch (Exception exc)
        {
            await Alert.ShowError($"Test {testName} has exception {exc}",
                                  testName);
        }
    }
}
