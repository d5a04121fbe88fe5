/*
 * Holds store and download page addresses for two apps as constants, one general link plus one per
 * app store for each app.
 */
namespace PrideTia.Apps.Common;

public class Url
{
    public const string DallaLinDownload = "https://www.calendarapp.example/download/store";

    /// <summary>
    /// The referrer value is percent-encoded, so its inner '=' and '&amp;' stay inside that one
    /// parameter instead of becoming extra query keys.
    /// </summary>
    public const string DallaLinDownloadGoogleStore =
        "https://play.google.com/store/apps/details?id=YOUR_GOOGLE_PLAY_CALENDAR_APP_ID&referrer=utm_source%3Dapp%26utm_campaign%3Dapp";

    public const string DallaLinDownloadAppleStore =
        "https://apps.apple.com/app/apple-store/idYOUR_APPLE_CALENDAR_APP_ID?pt=YOUR_APPLE_PROVIDER_TOKEN&ct=app&mt=8";

    public const string DallaLinDownloadMicrosoftStore = "https://www.microsoft.com/store/apps/YOUR_MICROSOFT_STORE_CALENDAR_APP_ID?cid=app";

    /// <summary>
    /// Same layout as the set above, for the other app.
    /// </summary>
    public const string OneTaskDownload = "https://www.taskapp.example/download/store";

    public const string OneTaskDownloadGoogleStore =
        "https://play.google.com/store/apps/details?id=YOUR_GOOGLE_PLAY_TASK_APP_ID&referrer=utm_source%3Dapp%26utm_campaign%3Dapp";

    public const string OneTaskDownloadAppleStore =
        "https://apps.apple.com/app/apple-store/idYOUR_APPLE_TASK_APP_ID?pt=YOUR_APPLE_PROVIDER_TOKEN&ct=app&mt=8";

    public const string OneTaskDownloadMicrosoftStore = "https://www.microsoft.com/store/apps/YOUR_MICROSOFT_STORE_TASK_APP_ID?cid=app";
}
