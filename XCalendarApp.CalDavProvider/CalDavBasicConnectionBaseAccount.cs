/*
 * Base class for CalDAV accounts that authenticate with a user name and password. GetDavConnection
 * resolves the DavBasicConnection from the scope it is given. Before a sync or security scope is
 * handed on to the base class, the account puts an IAccountSecurityInfoContext into that scope.
 * That connection reads the context when it is constructed, so the context must be set before base
 * code resolves the connection.
 */
using System;
using System.Threading.Tasks;
using BraneLin.Apps.Common.Mediator;
using BraneLin.Apps.Common.Scopes.ContextAccessor;
using Dav.Client.CalDav;
using Microsoft.Extensions.DependencyInjection;
using PrideTia.Apps.Model.Settings;
using XCalendarApp.CalDavBaseProvider;
using XCalendarApp.ProviderBase;
using XCalendarApp.ProviderBase.Context;
using XCalendarApp.Model.ExpandedData;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;
using Dav.Client.Common;
using vCard = CardDav.vCard.VCard;
using Event = CalDav.iCalendar.Event;

namespace XCalendarApp.CalDavProvider;

/// <summary>
/// The new() constraint lets the base class create calendar instances of the concrete cached
/// calendar type.
/// </summary>
public abstract class CalDavBasicConnectionBaseAccount<TCachedCalDavBaseCalendar> : CalDavBaseAccount<TCachedCalDavBaseCalendar>
    where TCachedCalDavBaseCalendar : CachedCalDavBaseCalendar, new()
{
    public CalDavBasicConnectionBaseAccount(IServiceProvider serviceProvider, IStorageManager<TCachedCalDavBaseCalendar, CalendarProperties, CachedCalDavBaseAppointment, Event, CachedCalDavBaseContact, vCard> storageManager, IExpandedDataManager expandedDataManager, IMediator mediator, IXTimeZoneHelper xTimeZoneHelper, XCalendarApp.Model.Settings.Categories categories, ApplicationSettings applicationSettings)
        : base(serviceProvider, storageManager, expandedDataManager, mediator, xTimeZoneHelper, categories, applicationSettings)
    {
    }

    /// <summary>
    /// The connection comes from the given scope rather than the root provider, so it sees that
    /// scope's cancellation and security contexts.
    /// </summary>
    protected override IConnection GetDavConnection(IServiceProvider scope)
    {
        return scope.GetRequiredService<DavBasicConnection>();
    }

    protected override async Task CreateSyncScope(IServiceProvider scope)
    {
        // A sync scope uses the credentials already held by the account.
        scope.SetContext<IAccountSecurityInfoContext>(new AccountSecurityInfoContext(this.AccountSecurityInfo));

        await base.CreateSyncScope(scope);
    }

    protected override async Task CreateSecurityScope(IServiceProvider scope, AccountSecurityInfo accountSecurityInfo)
    {
        // A security scope uses the credentials passed in, not the account's stored ones, so
        // requests in this scope authenticate with those.
        scope.SetContext<IAccountSecurityInfoContext>(new AccountSecurityInfoContext(accountSecurityInfo));

        await base.CreateSecurityScope(scope, accountSecurityInfo);
    }
}
