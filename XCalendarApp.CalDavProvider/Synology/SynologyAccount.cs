/*
 * Synology CalDAV account over the Basic connection. The CalDAV address is the user-entered server
 * URL, and CardDAV is not provided. It uses the no-invitees cached calendar type. Unlike the other
 * accounts shown, its options write time zones.
 */
using BraneLin.Apps.Common.Mediator;
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Settings;
using System;
using XCalendarApp.CalDavBaseProvider;
using XCalendarApp.ProviderBase;

namespace XCalendarApp.CalDavProvider.Synology;

public class SynologyAccount : CalDavBasicConnectionBaseAccount<CachedCalDavBaseCalendarNoInvitees>
{
    /// <summary>
    /// Shared by every instance; among the accounts in this document only this one sets
    /// WriteTimeZones to true.
    /// </summary>
    private static CaldavAccountOptions _default = new CaldavAccountOptions
    {
        ServerUrlType = ServerUrlType.AutoDetect,
        WriteTimeZones = true
    };

    public SynologyAccount(IServiceProvider serviceProvider, IStorageManager<CachedCalDavBaseCalendarNoInvitees, Dav.Client.CalDav.CalendarProperties, CachedCalDavBaseAppointment, global::CalDav.iCalendar.Event, CachedCalDavBaseContact, CardDav.vCard.VCard> storageManager, XCalendarApp.Model.ExpandedData.IExpandedDataManager expandedDataManager, IMediator mediator, XCalendarApp.Common.Timezones.IXTimeZoneHelper xTimeZoneHelper, XCalendarApp.Model.Settings.Categories categories, XCalendarApp.Common.Settings.ApplicationSettings applicationSettings) : base(serviceProvider, storageManager, expandedDataManager, mediator, xTimeZoneHelper, categories, applicationSettings)
    {
    }

    public override CaldavAccountOptions AccountOptions { get => _default; set { } }
    public override AccountType AccountType => AccountType.Synology;

    protected override string GetCalDavServerUrl(AccountSecurityInfo accountSecurityInfo)
    {
        // The entered URL is passed on unchanged.
        return accountSecurityInfo.ServerUrl;
    }

    protected override string? GetCardDavServerUrl(AccountSecurityInfo accountSecurityInfo)
    {
        // Null means no CardDAV endpoint for this account.
        return null;
    }
}
