/*
 * ownCloud CalDAV account over the Basic connection. The CalDAV address is the user-entered server
 * URL, and CardDAV is not provided. Calendars use the no-invitees cached type. The shared options
 * auto-detect server URLs and do not write time zones.
 */
using BraneLin.Apps.Common.Mediator;
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Settings;
using System;
using XCalendarApp.CalDavBaseProvider;
using XCalendarApp.ProviderBase;

namespace XCalendarApp.CalDavProvider.OwnCloud;

public class OwnCloudAccount : CalDavBasicConnectionBaseAccount<CachedCalDavBaseCalendarNoInvitees>
{
    /// <summary>
    /// Shared by every instance; the AccountOptions setter ignores assignments.
    /// </summary>
    private static CaldavAccountOptions _default = new CaldavAccountOptions
    {
        ServerUrlType = ServerUrlType.AutoDetect,
        WriteTimeZones = false
    };

    public OwnCloudAccount(IServiceProvider serviceProvider, IStorageManager<CachedCalDavBaseCalendarNoInvitees, Dav.Client.CalDav.CalendarProperties, CachedCalDavBaseAppointment, global::CalDav.iCalendar.Event, CachedCalDavBaseContact, CardDav.vCard.VCard> storageManager, XCalendarApp.Model.ExpandedData.IExpandedDataManager expandedDataManager, IMediator mediator, XCalendarApp.Common.Timezones.IXTimeZoneHelper xTimeZoneHelper, XCalendarApp.Model.Settings.Categories categories, XCalendarApp.Common.Settings.ApplicationSettings applicationSettings) : base(serviceProvider, storageManager, expandedDataManager, mediator, xTimeZoneHelper, categories, applicationSettings)
    {
    }

    public override CaldavAccountOptions AccountOptions { get => _default; set { } }

    public override AccountType AccountType => AccountType.OwnCloud;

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
