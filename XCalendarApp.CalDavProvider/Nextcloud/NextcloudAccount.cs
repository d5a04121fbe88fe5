/*
 * Nextcloud CalDAV account over the Basic connection. The CalDAV address comes from the server URL
 * the user entered, and no CardDAV address is given. Calendars use the no-invitees cached type.
 * The shared options auto-detect server URLs, skip writing time zones, and ignore 507 limit
 * checks.
 */
using BraneLin.Apps.Common.Mediator;
using Dav.Client.CalDav;
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Settings;
using System;
using XCalendarApp.CalDavBaseProvider;
using XCalendarApp.ProviderBase;

namespace XCalendarApp.CalDavProvider.Nextcloud;

public class NextcloudAccount : CalDavBasicConnectionBaseAccount<CachedCalDavBaseCalendarNoInvitees>
{
    /// <summary>
    /// Among the accounts shown, only this option set turns on Ignore507LimitsCheck.
    /// </summary>
    private static CaldavAccountOptions _default = new CaldavAccountOptions
    {
        ServerUrlType = ServerUrlType.AutoDetect,
        WriteTimeZones = false,
        Ignore507LimitsCheck = true          // Nextcloud
    };

    public NextcloudAccount(IServiceProvider serviceProvider, IStorageManager<CachedCalDavBaseCalendarNoInvitees, CalendarProperties, CachedCalDavBaseAppointment, global::CalDav.iCalendar.Event, CachedCalDavBaseContact, CardDav.vCard.VCard> storageManager, XCalendarApp.Model.ExpandedData.IExpandedDataManager expandedDataManager, IMediator mediator, XCalendarApp.Common.Timezones.IXTimeZoneHelper xTimeZoneHelper, XCalendarApp.Model.Settings.Categories categories, XCalendarApp.Common.Settings.ApplicationSettings applicationSettings) : base(serviceProvider, storageManager, expandedDataManager, mediator, xTimeZoneHelper, categories, applicationSettings)
    {
    }

    public override CaldavAccountOptions AccountOptions { get => _default; set { } }

    public override AccountType AccountType => AccountType.Nextcloud;

    protected override string GetCalDavServerUrl(AccountSecurityInfo accountSecurityInfo)
    {
        // The entered URL is passed on unchanged.
        return accountSecurityInfo.ServerUrl;
    }

    protected override string? GetCardDavServerUrl(AccountSecurityInfo accountSecurityInfo)
    {
        // Null means the account has no CardDAV endpoint.
        return null;
    }
}
