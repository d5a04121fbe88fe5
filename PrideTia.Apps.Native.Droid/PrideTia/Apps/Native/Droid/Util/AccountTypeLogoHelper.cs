/*
 * Maps an account type to the drawable resource id of its logo, which view code such as
 * SetAccountInfo sets as an ImageView background.
 */
using System;
using XCalendarApp.Model.Settings;
using PrideTia.Apps.Model.Domain.Accounts;

namespace PrideTia.Apps.Native.Droid.Util
{
    /// <summary>
    /// Has only a static method and no state, so callers use it without creating an instance.
    /// </summary>
    public class AccountTypeLogoHelper
    {
        /// <summary>
        /// Maps each account type to its logo drawable. Any type missing from the switch throws
        /// ArgumentException, so each new enum value needs a case here.
        /// </summary>
        public static int ConvertAccountTypeToResId(AccountType accountType)
        {
            // Each case returns at once, so no case falls into the next except the grouped iCloud
            // labels.
            switch (accountType)
            {
                // Google and GoogleCalDav both return ic_logo_google, so the two share one logo.
                case AccountType.Google:
                    return Resource.Drawable.ic_logo_google;
                case AccountType.GMX:
                    return Resource.Drawable.ic_connect_gmx;
                // Microsoft and MicrosoftGraph likewise share ic_connect_microsoft.
                case AccountType.Microsoft:
                    return Resource.Drawable.ic_connect_microsoft;
                case AccountType.Nextcloud:
                    return Resource.Drawable.ic_connect_nextcloud;
                case AccountType.Synology:
                    return Resource.Drawable.ic_connect_radicale;
                case AccountType.CalDAV:
                    return Resource.Drawable.ic_connect_webdav;
                case AccountType.Yahoo:
                    return Resource.Drawable.ic_connect_yahoo;
                case AccountType.GoogleCalDav:
                    return Resource.Drawable.ic_logo_google;
                case AccountType.MicrosoftGraph:
                    return Resource.Drawable.ic_connect_microsoft;
                case AccountType.Exchange:
                    return Resource.Drawable.ic_connect_exchange;
                // iCloud has no body of its own and takes the iCloudDevice return, giving both
                // ic_connect_icloud.
                case AccountType.iCloud:
                case AccountType.iCloudDevice:
                    return Resource.Drawable.ic_connect_icloud;
                case AccountType.WebCal:
                    return Resource.Drawable.ic_connect_webcal;
                case AccountType.MailboxOrg:
                    return Resource.Drawable.ic_connect_mailboxorg;
                case AccountType.OwnCloud:
                    return Resource.Drawable.ic_connect_owncloud;
                case AccountType.Facebook:
                    return Resource.Drawable.ic_connect_facebook;
                case AccountType.TaskApp:
                    return Resource.Drawable.ic_connect_onetask;
                // Reached by any value without a case, including an integer cast to AccountType
                // outside the declared members.
                default:
                    throw new ArgumentException();
            }
        }
    }

}
