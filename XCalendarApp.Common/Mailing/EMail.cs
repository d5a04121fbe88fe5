/*
 * Support e-mail helpers: opens the platform mail app through IXAppLauncher, builds subject and
 * body text carrying the OS version, app version, UI culture, time zone and application ID for
 * support requests, and checks address syntax with a regular expression.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.Diagnostics;
using XCalendarApp.Common.Launching;
using XCalendarApp.Common.Settings;

namespace XCalendarApp.Common.Mailing
{
    public class EMail
    {
        public static void StartEMailClient(string to, string subject, string body = "")
        {
            XDependencyService.Get<IXAppLauncher>().OpenMailApp(to, subject, body);
        }

        private static string UrlEncode(string val)
        {
            return Uri.EscapeUriString(val);
        }

        public static string GetSubjectSupportInfo()
        {
            return $"OsVersion {OSVersion.GetOsVersion()},AppVersion {ApplicationVersion.GetApplicationVersion()},Culture {CultureInfo.CurrentUICulture.Name},TimeZone {TimeZoneInfo.Local.DisplayName}, ID={ApplicationSettings.Instance.ApplicationID}";
        }

        /// <summary>
        /// The body begins with a placeholder for the user's text, then a separator block, then one
        /// key=value line per diagnostic value, so the data sits below whatever the user writes.
        /// </summary>
        public static string GetBodySupportInfo()
        {
            return "<Type text here>" +
                   $"{Environment.NewLine}" +
                   $"{Environment.NewLine}" +
                   $"{Environment.NewLine}" +
                   "------" +
                   $"{Environment.NewLine}" +
                   "Please leave text below for support" +
                   $"{Environment.NewLine}" +
                   "------" +
                   $"{Environment.NewLine}" +
                   $"Os={OSVersion.GetOsVersion()}{Environment.NewLine}" +
                   $"Version={ApplicationVersion.GetApplicationVersion()}{Environment.NewLine}" +
                   $"Culture={CultureInfo.CurrentUICulture.Name}{Environment.NewLine}" +
                   $"TimeZone={TimeZoneInfo.Local.DisplayName}{Environment.NewLine}" +
                   $"ID={ApplicationSettings.Instance.ApplicationID}{Environment.NewLine}";
        }

        /// <summary>
        /// Same as the support subject, but without the time zone and application ID.
        /// </summary>
        public static string GetTranslationInfo()
        {
            return $"OsVersion {OSVersion.GetOsVersion()},AppVersion {ApplicationVersion.GetApplicationVersion()},Culture {CultureInfo.CurrentUICulture.Name}";
        }

        public static bool IsValidEMail(string email)
        {
            const string regEMailPattern = @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z";
            return Regex.IsMatch(email, regEMailPattern, RegexOptions.IgnoreCase);
        }
    }
}
