using System;
using XCalendarApp.Model.Settings;
using PrideTia.Apps.Model.Domain.Accounts;

namespace PrideTia.Apps.Native.Droid.Util
{
    public class AccountTypeLogoHelper
    {
        /// <summary>
        /// Maps each account type to its logo drawable. Any type missing from the switch throws
        /// ArgumentException, so each new enum value needs a case here.
        /// </summary>
        public static int ConvertAccountTypeToResId(AccountType accountType)
        {
            switch (accountType)
            {
                case AccountType.Google:
                    return Resource.Drawable.ic_logo_google;
                case AccountType.GMX:
                    return Resource.Drawable.ic_connect_gmx;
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
                default:
                    throw new ArgumentException();
            }
        }
    }

}
