namespace XCalendarApp.Common.Web
{
    using BraneLin.Apps.Common.Platform;

    /// <remarks>
    /// NOTE : URL needs to be https://, if not mail links won't work on iOS.
    /// </remarks>
    public class DallaLinUrl
    {
        /// <summary>
        /// Website.
        /// </summary>
        public const string Website = "https://www.agenda-vendor.example";

        /// <summary>
        /// Url to Privacy policy.
        /// </summary>
        public const string PrivacyPolicy = "https://www.agenda-vendor.example/app/privacy-policy";

        /// <summary>
        /// Url to app store/google play.
        /// </summary>
        public const string Download = "https://www.agenda-vendor.example/download/store";

        /// <summary>
        /// Gets a URL to faq.
        /// </summary>
        public static string FaqUrl
        {
            get
            {
                // The platform is read on every access, so the value follows DeviceInfo at call
                // time and is never cached.
                switch (DeviceInfo.GetOSType())
                {
                    // Android and ChromeOS share one branch; every branch here returns the same
                    // address, so a platform-specific FAQ only needs its own case edited.
                    case OSType.Android:
                    case OSType.ChromeOS:
                        return "https://www.agenda-vendor.example/support/faq";

                    case OSType.iOS:
                        return "https://www.agenda-vendor.example/support/faq";

                    case OSType.MacOS:
                        return "https://www.agenda-vendor.example/support/faq";

                    // Any platform not listed above, including OS types added later, falls back to
                    // the general FAQ.
                    default:
                        return "https://www.agenda-vendor.example/support/faq";
                }
            }
        }

        /// <summary>
        /// Gets a URL to feedback on app.
        /// </summary>
        public static string FeedbackUrl
        {
            get
            {
                // Each mobile or desktop platform has its own ideas board; changing a case sends
                // that platform's users elsewhere.
                switch (DeviceInfo.GetOSType())
                {
                    case OSType.Android:
                    case OSType.ChromeOS:
                        return "https://support.agenda-vendor.example/s3-app-android/ideas";

                    case OSType.iOS:
                        return "https://support.agenda-vendor.example/s2-app-ios/ideas";

                    case OSType.MacOS:
                        return "https://support.agenda-vendor.example/s4-app-macos/ideas";

                    // Platforms without their own board get the support site root instead of an
                    // ideas page.
                    default:
                        return "https://support.agenda-vendor.example";
                }
            }
        }

        #region XCalendarApp FAQ urls

        /// <summary>
        /// FaqConfiguringExchange.
        /// </summary>
        public const string FaqConfiguringExchange = "https://www.agenda-vendor.example/support/faq/configuring_exchange";

        /// <summary>
        /// FaqMultipleGoogleAccounts.
        /// </summary>
        public const string FaqMultipleGoogleAccounts = "https://www.agenda-vendor.example/support/faq/multiple_google_accounts";

        /// <summary>
        /// FaqFacebookBirthdays.
        /// </summary>
        public const string FaqFacebookBirthdays = "https://www.agenda-vendor.example/support/faq/facebook_birthdays";

        /// <summary>
        /// FaqConfiguring.
        /// </summary>
        public const string FaqConfiguring = "https://www.agenda-vendor.example/support/faq/configuring_";

        #endregion XCalendarApp FAQ urls
    }
}
