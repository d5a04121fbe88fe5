using System;
using XCalendarApp.Model.Settings;
using PrideTia.Apps.Model.Domain.Accounts;

namespace XCalendarApp.Native.Droid.Util
{
    public class AccountTypeLogoHelper
    {
        /// <summary>
        /// Maps each account type to its logo drawable. DallaLin reuses the FastMail logo and
        /// None maps to an empty drawable. Any type missing from the switch throws
        /// ArgumentException, so each new enum value needs a case here.
        /// </summary>
        public static int ConvertAccountTypeToResId(AccountType accountType)
        {
            switch (accountType)
            {
                case AccountType.Google:
                    return Resource.Drawable.ic_logo_google;
                case AccountType.BingCalendar:
                    return Resource.Drawable.ic_connect_bing;
                case AccountType.FastMail:
                    return Resource.Drawable.ic_connect_fastmail;
                case AccountType.GMX:
                    return Resource.Drawable.ic_connect_gmx;
                case AccountType.MailRu:
                    return Resource.Drawable.ic_connect_mailru;
                case AccountType.Microsoft:
                    return Resource.Drawable.ic_connect_microsoft;
                case AccountType.Nextcloud:
                    return Resource.Drawable.ic_connect_nextcloud;
                case AccountType.None:
                    return Resource.Drawable.ic_empty;
                case AccountType.DallaLin:
                    return Resource.Drawable.ic_connect_fastmail;
                case AccountType.OX:
                    return Resource.Drawable.ic_connect_ox;
                case AccountType.Posteo:
                    return Resource.Drawable.ic_connect_posteo;
                case AccountType.Radicale:
                    return Resource.Drawable.ic_connect_radicale;
                case AccountType.SOGo:
                    return Resource.Drawable.ic_connect_sogo;
                case AccountType.WebDav:
                    return Resource.Drawable.ic_connect_webdav;
                case AccountType.YahooCalendar:
                    return Resource.Drawable.ic_connect_yahoo;
                default:
                    throw new ArgumentException();
            }
        }
    }

}
