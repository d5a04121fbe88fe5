/*
 * Builds and reads custom-scheme URIs that open screens in two apps or in the running one.
 * Builders write "scheme:/path?key=value" with the value URL-encoded, and the Get extensions read
 * the same keys back through UrlParam, so key names must match on both sides. TryParse turns
 * incoming text into a Uri, first rewriting the host-style OAuth redirect into the path style used
 * here.
 */
using System.Globalization;
using System.Net;
using BraneLin.Apps.Common.Apps;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Web;

namespace PrideTia.Apps.Common;

public static class XUri
{
    private static Lazy<string> _appUriScheme =
        new Lazy<string>(() => XDependencyService.Get<IApplicationInfo>().AppUriScheme);

    /// <summary>
    /// Reading Value here resolves the service while XUri's statics initialise, so IApplicationInfo
    /// must be registered before XUri is first used; the Lazy does not put it off further.
    /// </summary>
    public static readonly string CurrentAppUriScheme = _appUriScheme.Value;

    public const string DallaLinUriScheme = "biz.branelin.dallalin";
    public const string OneTaskUriScheme = "biz.brightforge.onetask";

    public const string OpenAppointmentPath = "/open-appointment";

    public const string AddAppointmentPath = "/add-appointment";
    public const string OpenWidgetSettingsPath = "/open-widget-settings";
    public const string OpenDayPath = "/open-day";
    public const string OpenMonthPath = "/open-month";
    public const string OpenAppPath = "/open-app";
    public const string OAuth2PrideTiaAccountRedirectPath = "/oauth2-account-redirect";
    public const string OAuth2RedirectPath = "/oauth2redirect";
    public const string OpenIcsPath = "/open-ics";
    public const string WebcalScheme = "webcal";
    public const string WebcalsScheme = "webcals";

    public const string OpenTaskPath = "/open-task";
    public const string AddTaskPath = "/add-task";
    public const string OpenTaskListPath = "/open-tasklist";
    
    /// <summary>
    /// A single colon and a leading slash give a Uri with no host; UrlEncode turns "a b&amp;c" into
    /// "a+b%26c".
    /// </summary>
    public static Uri CreateOpenAppointmentUri(string id) =>
        new Uri($"{DallaLinUriScheme}:{OpenAppointmentPath}?id={WebUtility.UrlEncode(id)}");

    public static Uri CreateAddAppointmentUri() => new Uri($"{DallaLinUriScheme}:{AddAppointmentPath}");

    /// <summary>
    /// Targets the running app's own scheme, unlike the fixed schemes used elsewhere.
    /// </summary>
    public static Uri CreateOpenWidgetSettingUri() => new Uri($"{_appUriScheme.Value}:{OpenWidgetSettingsPath}");

    public static Uri CreateOpenMonthUri(string month) =>
        new Uri($"{DallaLinUriScheme}:{OpenMonthPath}?month={WebUtility.UrlEncode(month)}");

    public static Uri CreateOpenDayUri(string day) =>
        new Uri($"{DallaLinUriScheme}:{OpenDayPath}?day={WebUtility.UrlEncode(day)}");

    public static Uri CreateOpenCalendarAppUri() => new Uri($"{DallaLinUriScheme}:{OpenAppPath}");

    public static Uri CreateIcsUri(string data) =>
        new Uri($"{DallaLinUriScheme}:{OpenIcsPath}?data={WebUtility.UrlEncode(data)}");

    
    public static Uri CreateOpenTaskAppUri() => new Uri($"{OneTaskUriScheme}:{OpenAppPath}");

    public static Uri CreateOpenTaskUri(string id) =>
        new Uri($"{OneTaskUriScheme}:{OpenTaskPath}?id={WebUtility.UrlEncode(id)}");

    public static Uri CreateAddNewTaskUri(string day) => 
        new Uri($"{OneTaskUriScheme}:{AddTaskPath}?day={WebUtility.UrlEncode(day)}");
    /// <summary>
    /// Invariant yyyy-MM-dd keeps digits Western and month and day two-digit whatever the culture;
    /// the time is dropped.
    /// </summary>
    public static Uri CreateAddNewTaskUri(DateTime date) => CreateAddNewTaskUri(date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));

    public enum TaskListType
    {
        Today,
        Planned,
        Overdue
    }

    /// <summary>
    /// The enum name goes in unencoded, e.g. Planned gives "?view=Planned".
    /// </summary>
    public static Uri CreateOpenTaskListUri(TaskListType taskListType) =>
        new Uri($"{OneTaskUriScheme}:{OpenTaskListPath}?view={taskListType}");


    private static string? GetQueryParam(this Uri? uri, string param) => new UrlParam(uri).Get(param);


    public static string? GetId(this Uri? uri) => uri.GetQueryParam("id");
    public static string? GetDay(this Uri? uri) => uri.GetQueryParam("day");

    public static string? GetMonth(this Uri? uri) => uri.GetQueryParam("month");

    public static string? GetData(this Uri? uri) => uri.GetQueryParam("data");

    /// <summary>
    /// Case-insensitive, so "today" maps to Today; a missing or unknown view gives null, while a
    /// numeric text such as "1" parses by value.
    /// </summary>
    public static TaskListType? GetTaskListView(this Uri? uri) =>
        Enum.TryParse(uri.GetQueryParam("view"), true, out TaskListType viewType) ? viewType : null;


    public static Uri? TryParse(string uri)
    {
        // The redirect in the host form, with or without the slash, becomes the app's path form.
        if (uri.Contains("://oauth2redirect"))
        {
            uri = uri.Replace("://oauth2redirect/", ":/oauth2redirect").Replace("://oauth2redirect", ":/oauth2redirect");
        }

        // Relative or malformed text gives null rather than an exception.
        if (Uri.TryCreate(uri, UriKind.Absolute, out Uri? result))
        {
            return result;
        }

        return null;
    }
}
