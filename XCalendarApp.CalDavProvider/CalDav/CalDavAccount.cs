/*
 * Represents a general CalDAV account whose calendar server address is whatever the user entered,
 * with storage and sync handled by the basic-connection base class. Options fall back to a shared
 * default (auto-detected server URL type, no time zones written) until the base holds its own
 * value. No CardDAV address is returned, so this account offers no contacts endpoint.
 */
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Settings;
using System;
using XCalendarApp.CalDavBaseProvider;
using BraneLin.Apps.Common.Mediator;
using XCalendarApp.ProviderBase;
using Dav.Client.CalDav;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.ExpandedData;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Model.Settings;
using XCalendarApp.Common.Settings;
using CalDav.iCalendar;
using CardDav.vCard;

namespace XCalendarApp.CalDavProvider.CalDav;

public class CalDavAccount : CalDavBasicConnectionBaseAccount<CachedCalDavBaseCalendar>
{
    public CalDavAccount(IServiceProvider serviceProvider, IStorageManager<CachedCalDavBaseCalendar, CalendarProperties, CachedCalDavBaseAppointment, Event, CachedCalDavBaseContact, VCard> storageManager,
        IExpandedDataManager expandedDataManager, IMediator mediator, IXTimeZoneHelper xTimeZoneHelper, Categories categories, ApplicationSettings applicationSettings)
        : base(serviceProvider, storageManager, expandedDataManager, mediator, xTimeZoneHelper, categories, applicationSettings)
    {
    }

    public override CaldavAccountOptions AccountOptions
    {
        // A null from the base yields the shared default, so this getter never returns null; once
        // a value has been set, that value is returned instead.
        get => base.AccountOptions ?? _default;
        set => base.AccountOptions = value;
    }

    /// <summary>
    /// This is one static instance shared by every account that has no options of its own, so
    /// changing its properties would change them for all of those accounts.
    /// </summary>
    private static readonly CaldavAccountOptions _default = new CaldavAccountOptions
    {
        ServerUrlType = ServerUrlType.AutoDetect,
        WriteTimeZones = false
    };

    public override AccountType AccountType => AccountType.CalDAV;

    protected override string GetCalDavServerUrl(AccountSecurityInfo accountSecurityInfo)
    {
        // The address is taken unchanged from the user-entered security info; the null-forgiving
        // operator means no null check is done here.
        return accountSecurityInfo.ServerUrl!;
    }

    /// <summary>
    /// Returns null for every account, so no contacts server address is supplied.
    /// </summary>
    protected override string? GetCardDavServerUrl(AccountSecurityInfo accountSecurityInfo)
    {
        //nop not supported ATM
        return null;
    }
}
