/*
 * iCloud account on the basic-connection CalDAV base, with fixed endpoints for calendars and
 * contacts. Its options are fixed and cannot be changed by assignment. Birthdays from contacts are
 * enabled. The background sync interval comes from the application settings instead of the base
 * default.
 */
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Settings;
using System;
using XCalendarApp.CalDavBaseProvider;
using BraneLin.Apps.Common.Mediator;
using XCalendarApp.ProviderBase;
using XCalendarApp.CalDavProvider.CalDav;
using XCalendarApp.CalDavProvider.Google;
using Dav.Client.CalDav;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.ExpandedData;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Model.Settings;
using XCalendarApp.Common.Settings;
using CalDav.iCalendar;
using CardDav.vCard;

namespace XCalendarApp.CalDavProvider.ICloud;

public class ICloudAccount : CalDavBasicConnectionBaseAccount<CachedCalDavBaseCalendar>
{
    /// <summary>
    /// Shared fixed options: calendars discovered from the server address, and no time zone definitions
    /// written into events.
    /// </summary>
    private static readonly CaldavAccountOptions _default = new CaldavAccountOptions
    {
        ServerUrlType = ServerUrlType.AutoDetect,
        WriteTimeZones = false
    };

    public ICloudAccount(IServiceProvider serviceProvider, IStorageManager<CachedCalDavBaseCalendar, CalendarProperties, CachedCalDavBaseAppointment, Event, CachedCalDavBaseContact, VCard> storageManager,
        IExpandedDataManager expandedDataManager, IMediator mediator, IXTimeZoneHelper xTimeZoneHelper, Categories categories, ApplicationSettings applicationSettings)
        : base(serviceProvider, storageManager, expandedDataManager, mediator, xTimeZoneHelper, categories, applicationSettings)
    {
        // Enables birthdays derived from contacts, which fits the contacts endpoint returned
        // below.
        mSupportedFeatures.BirthdaysFromContacts = true;
    }

    public override CaldavAccountOptions AccountOptions
    {
        // The getter always returns the shared default, and the setter below discards any assigned
        // value.
        get => _default;
        set
        {
        }
    }

    public override AccountType AccountType => AccountType.iCloud;

    /// <summary>
    /// This is read from the application settings on each access; the type allows null.
    /// </summary>
    protected override int? BackgroundSyncIntervalInMinutes => _applicationSettings.ICloudBackgroundSyncIntervalInMinutes;

    protected override string GetCalDavServerUrl(AccountSecurityInfo accountSecurityInfo)
    {
        // This is a fixed address; the user's security info is not used.
        return "https://caldav.icloud.com/";
    }

    protected override string GetCardDavServerUrl(AccountSecurityInfo accountSecurityInfo)
    {
        // This is fixed too, and the security info is ignored here as well.
        return "https://contacts.icloud.com/";
    }
}
