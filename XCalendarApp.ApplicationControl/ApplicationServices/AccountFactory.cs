/*
 * Maps each account type to the provider factory that handles it and reports which account types
 * the current device offers. GetAvailableAccountTypes builds a fresh list on every call from the
 * operating system the device info reports, then appends debug-only and task-app entries. Every
 * other public method first gets a newly built provider factory from GetProviderFactory and then
 * hands one step to it: loading an account, reading its authorization mode or OAuth2 sign-in,
 * single sign-on, or creating an account. No provider factory is kept between calls, so two calls
 * for the same type work on separate instances.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.OAuth;
using BraneLin.Apps.Common.Platform;
using BraneLin.Apps.Common.Threading;
using PrideTia.Apps.Common;
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Settings;
using XCalendarApp.CalDavProvider.CalDav;
using XCalendarApp.CalDavProvider.Gmx;
using XCalendarApp.CalDavProvider.ICloud;
using XCalendarApp.CalDavProvider.MailboxOrg;
using XCalendarApp.CalDavProvider.Nextcloud;
using XCalendarApp.CalDavProvider.OwnCloud;
using XCalendarApp.CalDavProvider.Synology;
using XCalendarApp.CalDavProvider.Yahoo;
using XCalendarApp.ExchangeProvider;
using XCalendarApp.FacebookProvider;
using XCalendarApp.GoogleProvider;
using XCalendarApp.Model.Data;
using XCalendarApp.MicrosoftGraphProvider;
using XCalendarApp.MicrosoftProvider;
using XCalendarApp.TaskAppProvider;
using XCalendarApp.WebCalProvider;

namespace XCalendarApp.ApplicationControl.ApplicationServices;

public class AccountFactory : IAccountFactory
{
    /// <summary>
    /// Used twice: to pick the per-system list of account types, and to pick which assembly
    /// supplies the iCloudDevice factory.
    /// </summary>
    private readonly IDeviceInfo _deviceInfo;
    private readonly DebugSettings _debugSettings;

    public AccountFactory(IDeviceInfo deviceInfo, DebugSettings debugSettings)
    {
        _deviceInfo = deviceInfo;
        _debugSettings = debugSettings;
    }

    /// <summary>
    /// A new list is built on every call, so the Add calls below never pile up entries across
    /// calls. Windows and Android hold the same twelve types, only in a different order.
    /// </summary>
    public async Task<List<AccountType>> GetAvailableAccountTypes()
    {
        List<AccountType> accountTypes;

        switch (_deviceInfo.GetOSType())
        {
            case OSType.Windows:
                accountTypes = new List<AccountType>()
                {
                    AccountType.MicrosoftGraph,
                    AccountType.Exchange,
                    AccountType.Google,
                    AccountType.iCloud,
                    AccountType.CalDAV,
                    AccountType.WebCal,
                    AccountType.Yahoo,
                    AccountType.GMX,
                    AccountType.MailboxOrg,
                    AccountType.Nextcloud,
                    AccountType.Synology,
                    AccountType.OwnCloud,
                };
                break;
            case OSType.Android:
                accountTypes = new List<AccountType>()
                {
                    AccountType.Google,
                    AccountType.MicrosoftGraph,
                    AccountType.iCloud,
                    AccountType.Exchange,
                    AccountType.CalDAV,
                    AccountType.WebCal,
                    AccountType.Yahoo,
                    AccountType.GMX,
                    AccountType.MailboxOrg,
                    AccountType.Nextcloud,
                    AccountType.Synology,
                    AccountType.OwnCloud,
                };
                break;
            // iOS and MacOS get identical thirteen-entry lists: the twelve shared types plus
            // iCloudDevice at the front, the only type offered on just these two systems.
            case OSType.iOS:
                accountTypes = new List<AccountType>()
                {
                    AccountType.iCloudDevice,
                    AccountType.iCloud,
                    AccountType.MicrosoftGraph,
                    AccountType.Google,
                    AccountType.Exchange,
                    AccountType.CalDAV,
                    AccountType.WebCal,
                    AccountType.Yahoo,
                    AccountType.GMX,
                    AccountType.MailboxOrg,
                    AccountType.Nextcloud,
                    AccountType.Synology,
                    AccountType.OwnCloud,
                };
                break;
            case OSType.MacOS:
                accountTypes = new List<AccountType>()
                {
                    AccountType.iCloudDevice,
                    AccountType.iCloud,
                    AccountType.MicrosoftGraph,
                    AccountType.Google,
                    AccountType.Exchange,
                    AccountType.CalDAV,
                    AccountType.WebCal,
                    AccountType.Yahoo,
                    AccountType.GMX,
                    AccountType.MailboxOrg,
                    AccountType.Nextcloud,
                    AccountType.Synology,
                    AccountType.OwnCloud,
                };
                break;
            // Any OS value other than the four above throws, so a new platform needs its own case
            // here before this method works on it.
            default:
                throw new ArgumentException("Unknown os type");
        }

        // Microsoft is offered only while debugging is on, although GetProviderFactory can build
        // its factory at any time.
        if (_debugSettings.DebugIsOn)
        {
            accountTypes.Add(AccountType.Microsoft);
        }

        // Example: on Windows with debugging on and the task app installed, the result has 14
        // entries, ending with Microsoft and then TaskApp.
        if (await Installations.IsOneTaskInstalled())
        {
            accountTypes.Add(AccountType.TaskApp);
        }

        return accountTypes;
    }

    /// <summary>
    /// Builds a new provider factory for the given type inside a delegate passed to
    /// ThreadHelper.RunInBackground. The variable the delegate captures is read only after that
    /// call has been awaited, so the switch must have finished by then.
    /// </summary>
    private async Task<IAccountProviderFactory> GetProviderFactory(AccountType accountType)
    {
        IAccountProviderFactory? providerAccountFactory = null;
        await ThreadHelper.RunInBackground(() =>
        {
            switch (accountType)
            {
                case AccountType.Exchange:
                    providerAccountFactory = new ExchangeAccountFactory();
                    break;
                case AccountType.Google:
                    providerAccountFactory = new GoogleAccountFactory();
                    break;
                // Facebook can be built here but is not in any list that GetAvailableAccountTypes
                // returns.
                case AccountType.Facebook:
                    providerAccountFactory = new FacebookAccountFactory();
                    break;
                case AccountType.Microsoft:
                    providerAccountFactory = new MicrosoftAccountFactory();
                    break;
                case AccountType.MicrosoftGraph:
                    providerAccountFactory = new MicrosoftGraphAccountFactory();
                    break;
                case AccountType.WebCal:
                    providerAccountFactory = new WebCalAccountFactory();
                    break;
                case AccountType.iCloud:
                    providerAccountFactory = new ICloudAccountFactory();
                    break;
                case AccountType.CalDAV:
                    providerAccountFactory = new CalDavAccountFactory();
                    break;
                // The EventKit factory is not referenced at compile time. It is found by
                // assembly-qualified name, and only the assembly part differs between iOS and
                // MacOS.
                case AccountType.iCloudDevice:
                {
                    string? className = null;
                    switch (_deviceInfo.GetOSType())
                    {
                        case OSType.iOS:
                            className = "XCalendarApp.EventKitProvider.EventKitAccountFactory,XCalendarApp.EventKitProvider.iOS";
                            break;
                        case OSType.MacOS:
                            className = "XCalendarApp.EventKitProvider.EventKitAccountFactory,XCalendarApp.EventKitProvider.Mac";
                            break;
                    }

                    // Type.GetType resolves the name only if that assembly can be loaded, and
                    // Activator.CreateInstance needs a public parameterless constructor on the
                    // type it finds.
                    var type = Type.GetType(className!);
                    providerAccountFactory = (IAccountProviderFactory)Activator.CreateInstance(type!)!;
                    break;
                }
                case AccountType.Yahoo:
                    providerAccountFactory = new YahooAccountFactory();
                    break;
                case AccountType.Synology:
                    providerAccountFactory = new SynologyAccountFactory();
                    break;
                case AccountType.Nextcloud:
                    providerAccountFactory = new NextcloudAccountFactory();
                    break;
                case AccountType.OwnCloud:
                    providerAccountFactory = new OwnCloudAccountFactory();
                    break;
                case AccountType.GMX:
                    providerAccountFactory = new GmxAccountFactory();
                    break;
                case AccountType.MailboxOrg:
                    providerAccountFactory = new MailboxOrgAccountFactory();
                    break;
                case AccountType.TaskApp:
                    providerAccountFactory = new TaskAppAccountFactory();
                    break;
                // Any account type without a case above ends in this exception and gets no
                // factory.
                default:
                    throw ExceptionCreator.CreateNotImplementedException(nameof(GetProviderFactory));
            }
        }, nameof(GetProviderFactory));

        return providerAccountFactory!;
    }

    /// <summary>
    /// Loads a stored account by ID through the matching provider factory. The result of Load is
    /// cast, so a provider that returns anything other than an ICalendarAccount causes an
    /// InvalidCastException.
    /// </summary>
    public async Task<ICalendarAccount> GetAccount(AccountType accountType, Guid accountID)
    {
        var providerAccountFactory = await GetProviderFactory(accountType);
        return (ICalendarAccount)providerAccountFactory.Load(accountID);
    }

    public async Task<AccountAuthorizationMode> GetAuthorizationMode(AccountType accountType)
    {
        var accountAuthorizer = await GetProviderFactory(accountType);
        return accountAuthorizer.AuthorizationMode;
    }

    /// <summary>
    /// The null-forgiving operator only silences the compiler; whatever OAuth2Signin holds, null
    /// included, is returned unchecked.
    /// </summary>
    public async Task<IOAuth2Signin> GetOAuth2Signin(AccountType accountType)
    {
        var accountAuthorizer = await GetProviderFactory(accountType);
        return accountAuthorizer.OAuth2Signin!;
    }

    /// <summary>
    /// Unlike the other delegating methods, this result is nullable and is passed on just as the
    /// provider factory returns it.
    /// </summary>
    public async Task<AccountSecurityInfo?> SingleSignOn(AccountType accountType)
    {
        var accountAuthorizer = await GetProviderFactory(accountType);
        return await accountAuthorizer.SingleSignOn();
    }

    /// <summary>
    /// Creation and the earlier authorization calls each use their own factory instance, so
    /// anything Create needs must arrive in accountSecurityInfo and accountOptions.
    /// </summary>
    public async Task<ICalendarAccount> CreateAccount(AccountType accountType, AccountSecurityInfo accountSecurityInfo, IAccountOptions accountOptions)
    {
        var accountAuthorizer = await GetProviderFactory(accountType);
        return await accountAuthorizer.Create(accountSecurityInfo, accountOptions);
    }
}
