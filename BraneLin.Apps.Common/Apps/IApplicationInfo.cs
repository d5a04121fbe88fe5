using BraneLin.Apps.Common.Drawing;

namespace BraneLin.Apps.Common.Apps;

public interface IApplicationInfo
{
    /// <summary>
    /// Get ID for the app (this is a value stored in the settings )
    /// </summary>
    string ApplicationId { get; }

    string ApplicationName { get; }

    string AppUriScheme { get; }

    Color PrimaryAppColor { get; }

    Color PrimaryAppColorDarkMode { get; }

    /// <summary>
    /// The first startup of the application 
    /// </summary>
    DateTime FirstStartupDateTime { get; }

    /// <summary>
    /// The number of times the app has started 
    /// </summary>
    int ApplicationStartCount { get; }

    /// <summary>
    /// Checks if this is the first time the app has been started 
    /// </summary>
    bool IsFirstStartup { get; }

    /// <summary>
    /// Checks if the user has been requested to allow notifications from this applciation 
    /// </summary>
    bool AllowNotificationsRequested { get; set; }

    string WebsiteUrl { get; }

    string PrivacyPolicyUrl { get; }

    string? DownloadUrl { get; }

    /// <summary>
    /// The url to the faq page 
    /// </summary>
    string? FaqUrl { get; }

    /// <summary>
    /// May be null when the current platform has no feedback url.
    /// </summary>
    string? FeedbackUrl { get; }

    /// <summary>
    /// May be null when the current platform has no support address.
    /// </summary>
    string? SupportEMailAddress { get; }
}
