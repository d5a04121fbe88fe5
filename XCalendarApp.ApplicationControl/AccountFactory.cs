/*
 * Maps an AccountType to a provider-specific IAccountFactory and forwards account operations to it
 * through one shared, lazily created instance. Each public method first resolves a new provider
 * factory via GetProviderFactory, which builds it inside
 * ApplicationResponsiveness.RunInBackground. It then makes a single call on that factory: loading
 * a stored account by ID, reading its authorization mode or OAuth2 sign-in, running single
 * sign-on, or creating an account from security info. No state is kept between calls apart from
 * the singleton itself, so the public methods do not depend on each other's call order.
 */
using System;
using System.Threading.Tasks;
using XCalendarApp.Common;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.OAuth2;
using XCalendarApp.Model.Settings;
using XCalendarApp.Common.Responsiveness;
using XCalendarApp.ExchangeProvider;
using XCalendarApp.GoogleProvider;
using XCalendarApp.FacebookProvider;
using XCalendarApp.MicrosoftProvider;
using XCalendarApp.WebCalProvider;
using XCalendarApp.CalDavProvider.ICloud;
using XCalendarApp.CalDavProvider.CalDav;
using XCalendarApp.CalDavProvider.Synology;
using XCalendarApp.CalDavProvider.Nextcloud;
using XCalendarApp.CalDavProvider.OwnCloud;
using XCalendarApp.CalDavProvider.Yahoo;
using XCalendarApp.CalDavProvider.Gmx;
using XCalendarApp.CalDavProvider.MailboxOrg;
using XCalendarApp.Common.Platform;
using XCalendarApp.Common.ExceptionHandling;

namespace XCalendarApp.ApplicationControl
{
    public class AccountFactory
    {
        /// <summary>
        /// Backing field for Instance; it stays null until Instance is first read.
        /// </summary>
        static AccountFactory mInstance;

        public static AccountFactory Instance
        {
            get
            {
                // Created on the first access, and the same object is returned on every later
                // access.
                if (mInstance == null)
                {
                    mInstance = new AccountFactory();
                }

                return mInstance;
            }
        }

        /// <summary>
        /// Builds a new factory on every call; nothing is cached, so two calls for the same type
        /// return two separate objects. The local is assigned inside the delegate passed to
        /// RunInBackground and is read only after that call has been awaited.
        /// </summary>
        private async Task<IAccountFactory> GetProviderFactory(AccountType accountType)
        {
            // Stays null until the delegate assigns it, and is returned as is after the await.
            IAccountFactory providerAccountFactory = null;

            await ApplicationResponsiveness.RunInBackground(delegate
            {
                switch(accountType)
                {
                    case AccountType.Exchange:
                        {
                            providerAccountFactory = new ExchangeAccountFactory();
                            break;
                        }
                    case AccountType.Google:
                        {
                            providerAccountFactory = new GoogleAccountFactory();
                            break;
                        }
                    case AccountType.Facebook:
                        {
                            providerAccountFactory = new FacebookAccountFactory();
                            break;
                        }
                    case AccountType.Microsoft:
                        {
                            providerAccountFactory = new MicrosoftAccountFactory();
                            break;
                        }
                    case AccountType.WebCal:
                        {
                            providerAccountFactory = new WebCalAccountFactory();
                            break;
                        }
                    case AccountType.ICloud:
                        {
                            providerAccountFactory = new ICloudAccountFactory();
                            break;
                        }
                    case AccountType.CalDav:
                        {
                            providerAccountFactory = new CalDavAccountFactory();
                            break;
                        }
                    // Device calendars come from a platform assembly that is loaded by name
                    // instead of by a direct type reference; each string is an assembly-qualified
                    // name, with the type before the comma and the assembly after it.
                    case AccountType.DeviceCalendar:
                        {
                            string typeString = null;
                            // Only iOS and Mac set typeString; on any other OS it stays null, and
                            // Type.GetType then throws an ArgumentNullException.
                            switch(DeviceInfo.GetOSType())
                            {
                                case OSType.iOS:
                                    {
                                        typeString = "XCalendarApp.EventKitProvider.EventKitAccountFactory,XCalendarApp.EventKitProvider.iOS";
                                        break;
                                    }
                                case OSType.Mac:
                                    {
                                        typeString = "XCalendarApp.EventKitProvider.EventKitAccountFactory,XCalendarApp.EventKitProvider.Mac";
                                        break;
                                    }
                            }

                            // Type.GetType returns null when the named type or assembly cannot be
                            // found, and Activator.CreateInstance then throws; the cast expects
                            // the loaded type to implement IAccountFactory.
                            var type = System.Type.GetType(typeString);
                            providerAccountFactory = (IAccountFactory)Activator.CreateInstance(type);
                            break;
                        }
                    case AccountType.Yahoo:
                        {
                            providerAccountFactory = new YahooAccountFactory();
                            break;
                        }
                    case AccountType.Synology:
                        {
                            providerAccountFactory = new SynologyAccountFactory();
                            break;
                        }
                    case AccountType.Nextcloud:
                        {
                            providerAccountFactory = new NextcloudAccountFactory();
                            break;
                        }
                    case AccountType.OwnCloud:
                        {
                            providerAccountFactory = new OwnCloudAccountFactory();
                            break;
                        } 
                    case AccountType.GMX:
                        {
                            providerAccountFactory = new GmxAccountFactory();
                            break;
                        }
                    case AccountType.MailboxOrg:
                        {
                            providerAccountFactory = new MailboxOrgAccountFactory();
                            break;
                        }
                    // Any AccountType not listed above raises a not-implemented exception inside
                    // the background delegate.
                    default:
                        {
                            throw ExceptionCreator.CreateNotImplementedException("GetProviderFactory");
                        }
                }                
            }, "GetProviderFactory");

            return providerAccountFactory;
        }

        /// <summary>
        /// Asks the provider factory to load the stored account with this ID; the result of Load is
        /// cast, so a non-null value that is not an ICalendarAccount throws InvalidCastException.
        /// </summary>
        public async Task<ICalendarAccount> GetAccount(AccountType accountType, Guid accountID)
        {
            var factory = await GetProviderFactory(accountType);
            return (ICalendarAccount)factory.Load(accountID);
        }

        public async Task<AccountAuthorizationMode> GetAuthorizationMode(AccountType accountType)
        {
            var factory = await GetProviderFactory(accountType);
            return factory.AuthorizationMode;
        }

        public async Task<IOAuth2Signin> GetOAuth2Signin(AccountType accountType)
        {
            var factory = await GetProviderFactory(accountType);
            return factory.OAuth2Signin;
        }

        /// <summary>
        /// Lets the provider run its own single sign-on and passes back the AccountSecurityInfo it
        /// yields, the same type CreateAccount accepts.
        /// </summary>
        public async Task<AccountSecurityInfo> SingleSignOn(AccountType accountType)
        {
            var factory = await GetProviderFactory(accountType);
            var accountInfo = await factory.SingleSignOn();

            return accountInfo;
        }

        /// <summary>
        /// Hands the security info to the provider's Create and returns the awaited account without
        /// further checks.
        /// </summary>
        public async Task<ICalendarAccount> CreateAccount(AccountType accountType, AccountSecurityInfo accountSecurityInfo)
        {
            var factory = await GetProviderFactory(accountType);
            var account = await factory.Create(accountSecurityInfo);

            return account;
        }
    }
}
