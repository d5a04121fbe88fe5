using BraneLin.Apps.Common.Drawing;
using BraneLin.Apps.Common.Platform;

namespace BraneLin.Apps.Common.Apps;

/// <summary>
/// Per-app fixed values. The required members must be set in the object initializer.
/// </summary>
public class ApplicationInfoOptions
{
    public required string ApplicationName { get; set; }

    public required Color PrimaryAppColor { get; set; }
    public required Color PrimaryAppColorDarkMode { get; set; }

    public required string AppUriScheme { get; set; }
    public required string WebsiteUrl { get; set; }
    public required string PrivacyPolicyUrl { get; set; }
    /// <summary>
    /// Apps without a download page can leave this null.
    /// </summary>
    public required string? DownloadUrl { get; set; }
    /// <summary>
    /// The url to the faq page 
    /// </summary>
    public required string? FaqUrl { get; set; }

    /// <summary>
    /// Returns feedback url on the specific platform
    /// </summary>
    public required Func<OSType, string?> FeedbackUrl { get; set; }

    /// <summary>
    /// Returns support email address on the specific platform
    /// </summary>
    public required Func<OSType, string?> SupportEMailAddress { get; set; }
}
