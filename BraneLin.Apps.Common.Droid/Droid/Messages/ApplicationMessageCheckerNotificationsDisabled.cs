/*
 * Adds one error message to the application message list when notifications are turned off or the
 * app's notification importance is below default. Detection needs API 24; on older versions no
 * message is added. The message button opens the system notification settings through
 * IAppLauncher.
 */
using BraneLin.Apps.Common.Analytics;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Launching;
using BraneLin.Apps.Common.Localization;
using BraneLin.Apps.Common.Messages;
using BraneLin.Apps.Common.Settings;

namespace BraneLin.Apps.Common.Droid.Messages;

/// <summary>
/// Application message checker for notifications disabled.
/// </summary>
public class ApplicationMessageCheckerNotificationsDisabled : ApplicationMessageCheckerBase
{
    private readonly ILocalizer _localizer;
    private readonly IAppLauncher _appLauncher;

    // SET
    public override string ApplicationMessageCheckerType => "NotificationsDisabled";

    // SET
    protected override string AnalyticsEventCheckerType => "NotificationsDisabled";

    /// <summary>
    /// Constructor.
    /// </summary>
    public ApplicationMessageCheckerNotificationsDisabled(IAppAnalytics appAnalytics, IAppSettings appSettings, ILocalizer localizer, IAppLauncher appLauncher, IExceptionHandler exceptionHandler) : base(appAnalytics, appSettings, exceptionHandler)
    {
        _localizer = localizer;
        _appLauncher = appLauncher;
    }

    /// <inheritdoc />
    protected override Task AddMessages(List<IApplicationMessage> messages, bool isNew)
    {
        // At most one message is added per call; the button text and texts come from the
        // localizer.
        if (isNotificationSoundDisabled())
            messages.Add(new ApplicationMessage(_exceptionHandler, _appAnalytics, ApplicationMessageType.Error, _localizer.GetString("titleNotificationsDisabled"),
                _localizer.GetString("textNotificationsDisabled"), isNew, AnalyticsEventCheckerType, _localizer.GetString("btnNotificationSettings"), () =>
                {
                    gotoNotificationSettings();
                    return Task.CompletedTask;
                }));

        return Task.CompletedTask;
    }

    /// <summary>
    /// Goto notification settings.
    /// </summary>
    private void gotoNotificationSettings()
    {
        // Runs from the message button's action; the launcher builds the settings intent.
        _appLauncher.OpenNotificationSettings();
    }

    /// <summary>
    /// Check if notification sounds are disabled.
    /// </summary>
    private bool isNotificationSoundDisabled()
    {
        // Below API 24 this returns false without checking, since AreNotificationsEnabled and
        // Importance need API 24.
        if (OperatingSystem.IsAndroidVersionAtLeast(24))
        {
            var nm = (Android.App.NotificationManager)Android.App.Application.Context.GetSystemService(Android.App.Application.NotificationService)!;
            if (!nm.AreNotificationsEnabled()) // for SDK 24 and above
                return true;
            var importance = nm.Importance;
            // The range None up to but not including Default counts as disabled, so Min and Low,
            // which play no sound, trigger the message, while Unspecified and Default or higher do
            // not.
            return importance is >= Android.App.NotificationImportance.None and < Android.App.NotificationImportance.Default;
        }

        return false;
    }
}
