namespace BraneLin.Apps.Common.Launching;

public interface IAppLauncher
{
    /// <summary>
    /// An async platform call that opens the url outside the app.
    /// </summary>
    Task OpenUrl(string url);

    Task<bool> CanOpenUrl(string url);

    Task OpenMailApp(string to, string subject, string body = "");

    Task OpenStoreReview();

    Task ShareLink(string title, string link);

    /// <summary>
    /// data holds the raw file content to share under the given filename.
    /// </summary>
    Task ShareIcs(string filename, byte[] data);

    /// <summary>
    /// Open the system notification settings for this application   
    /// </summary>
    Task OpenNotificationSettings();
}
