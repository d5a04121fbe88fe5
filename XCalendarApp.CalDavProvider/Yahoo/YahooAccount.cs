/*
 * Yahoo CalDAV account over the Basic connection. It uses a fixed CalDAV address, no CardDAV, and
 * the YahooCalendar type. That calendar type drops pin support. The shared options auto-detect
 * server URLs and do not write time zones.
 */
using BraneLin.Apps.Common.Mediator;
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Settings;
using System;
using XCalendarApp.CalDavBaseProvider;
using XCalendarApp.CalDavProvider.CalDav;
using XCalendarApp.ProviderBase;

namespace XCalendarApp.CalDavProvider.Yahoo;

public class YahooAccount : CalDavBasicConnectionBaseAccount<YahooCalendar>
{
    /// <summary>
    /// Shared by every instance; the AccountOptions setter ignores assignments.
    /// </summary>
    private static CaldavAccountOptions _default = new CaldavAccountOptions
    {
        ServerUrlType = ServerUrlType.AutoDetect,
        WriteTimeZones = false
    };

    public YahooAccount(IServiceProvider serviceProvider, IStorageManager<YahooCalendar, Dav.Client.CalDav.CalendarProperties, CachedCalDavBaseAppointment, global::CalDav.iCalendar.Event, CachedCalDavBaseContact, CardDav.vCard.VCard> storageManager, XCalendarApp.Model.ExpandedData.IExpandedDataManager expandedDataManager, IMediator mediator, XCalendarApp.Common.Timezones.IXTimeZoneHelper xTimeZoneHelper, XCalendarApp.Model.Settings.Categories categories, XCalendarApp.Common.Settings.ApplicationSettings applicationSettings) : base(serviceProvider, storageManager, expandedDataManager, mediator, xTimeZoneHelper, categories, applicationSettings)
    {
    }

    public override CaldavAccountOptions AccountOptions { get => _default; set { } }
    public override AccountType AccountType => AccountType.Yahoo;
    protected override string GetCalDavServerUrl(AccountSecurityInfo accountSecurityInfo)
    {
        // Fixed host; any entered ServerUrl is ignored.
        return $"https://caldav.calendar.yahoo.com/dav/";
    }

    protected override string? GetCardDavServerUrl(AccountSecurityInfo accountSecurityInfo)
    {
        // Null means no CardDAV endpoint for this account.
        return null;
    }
}
