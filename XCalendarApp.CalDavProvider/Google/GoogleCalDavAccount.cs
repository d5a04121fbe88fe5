/*
 * Google account on the shared CalDAV base, using fixed options and fixed Google endpoints for
 * calendars and contacts. OAuth is set up per scope. Sync scopes get a token context tied to this
 * account, which hands refreshed tokens to OnTokenRefresh. Security scopes get a context fixed to
 * the given security info. DAV requests go through a DavGoogleConnection resolved from the scope
 * instead of the base's connection.
 */
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Settings;
using System;
using System.Threading.Tasks;
using XCalendarApp.Model.Data;
using BraneLin.Apps.Common.Scopes;
using Dav.Client.Common;
using BraneLin.Apps.Common.Net.Exceptions;
using BraneLin.Apps.Common.OAuth;
using BraneLin.Apps.Common.Mediator;
using XCalendarApp.CalDavBaseProvider;
using XCalendarApp.ProviderBase.OAuth2;
using XCalendarApp.ProviderBase;
using XCalendarApp.CalDavProvider.CalDav;
using CalDav.iCalendar;
using CardDav.vCard;
using Dav.Client.CalDav;
using XCalendarApp.Model.ExpandedData;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Model.Settings;
using XCalendarApp.Common.Settings;
using BraneLin.Apps.Common.Scopes.ContextAccessor;
using Microsoft.Extensions.DependencyInjection;

namespace XCalendarApp.CalDavProvider.Google;

public class GoogleCalDavAccount : CalDavBaseAccount<CachedCalDavBaseCalendar>
{
    private static readonly CaldavAccountOptions _default = new CaldavAccountOptions
    {
        ServerUrlType = ServerUrlType.AutoDetect,
        WriteTimeZones = false
    };

    public GoogleCalDavAccount(IServiceProvider serviceProvider, IStorageManager<CachedCalDavBaseCalendar, CalendarProperties, CachedCalDavBaseAppointment, Event, CachedCalDavBaseContact, VCard> storageManager, IExpandedDataManager expandedDataManager,
        IMediator mediator, IXTimeZoneHelper xTimeZoneHelper, Categories categories, ApplicationSettings applicationSettings)
        : base(serviceProvider, storageManager, expandedDataManager, mediator, xTimeZoneHelper, categories, applicationSettings)
    {
        // Turns on birthdays derived from contacts, which fits the CardDAV endpoint returned
        // below.
        mSupportedFeatures.BirthdaysFromContacts = true;
    }

    /// <summary>
    /// The options are fixed: the getter always returns the shared default and the setter discards
    /// any value assigned.
    /// </summary>
    public override CaldavAccountOptions AccountOptions
    {
        get => _default;
        set
        {
        }
    }

    public override AccountType AccountType => AccountType.Google;

	protected override async Task CreateSyncScope(IServiceProvider scope)
    {
        // The base sync setup runs first; only after it finishes is the Google token context set
        // on the scope.
        await base.CreateSyncScope(scope);

		// Provide a token context that suits Google's needs
		scope.SetContext<IOAuthTokenStorage>(new OAuthAccountTokenContext(this, t =>
        {
            // Each refreshed token is passed synchronously to OnTokenRefresh, and an already
            // completed task is returned.
            OnTokenRefresh(t);
            return Task.CompletedTask;
        }));
	}

    protected override async Task CreateSecurityScope(IServiceProvider scope, AccountSecurityInfo accountSecurityInfo)
    {
        // The base security setup runs first; afterwards the token context comes from the supplied
        // security info, not from the stored account.
        await base.CreateSecurityScope(scope, accountSecurityInfo);

        // Provide a token context that suits Google's needs
        scope.SetContext<IOAuthTokenStorage>(new OAuthFixedTokenContext(accountSecurityInfo));
    }

    /// <summary>
    /// The connection is resolved from the given scope, so its cancellation context and token
    /// service are those of that scope.
    /// </summary>
    protected override IConnection GetDavConnection(IServiceProvider scope)
    {
        // Provide a custom connection that handles the OAuth2 token
        return scope.GetService<DavGoogleConnection>()!;
    }

    protected override string GetCalDavServerUrl(AccountSecurityInfo accountSecurityInfo)
    {
        // This is a fixed address; the security info is not used.
        return "https://apidata.googleusercontent.com/caldav/v2/";
    }

    protected override string GetCardDavServerUrl(AccountSecurityInfo accountSecurityInfo)
    {
        // Also fixed and independent of the security info; it is the contacts counterpart to the
        // calendar address above.
        return "https://www.googleapis.com/.well-known/carddav";
    }
}
