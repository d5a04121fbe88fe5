/*
 * mailbox.org CalDAV account over the Basic connection. It uses fixed CalDAV and CardDAV addresses
 * instead of a user-entered server. It shares one static options object with auto-detected server
 * URLs and no time zone writing. The constructor also turns on birthdays taken from contacts.
 */
using BraneLin.Apps.Common.Mediator;
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Settings;
using System.Linq;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;
using XCalendarApp.CalDavBaseProvider;
using XCalendarApp.ProviderBase;

namespace XCalendarApp.CalDavProvider.MailboxOrg;

public class MailboxOrgAccount : CalDavBasicConnectionBaseAccount<CachedCalDavBaseCalendar>
{
    /// <summary>
    /// Static and shared by every instance; the AccountOptions setter discards assignments, so
    /// these values never change.
    /// </summary>
    private static CaldavAccountOptions _default = new CaldavAccountOptions
    {
        ServerUrlType = ServerUrlType.AutoDetect,
        WriteTimeZones = false
    };

    public MailboxOrgAccount(System.IServiceProvider serviceProvider, IStorageManager<CachedCalDavBaseCalendar, Dav.Client.CalDav.CalendarProperties, CachedCalDavBaseAppointment, global::CalDav.iCalendar.Event, CachedCalDavBaseContact, CardDav.vCard.VCard> storageManager, XCalendarApp.Model.ExpandedData.IExpandedDataManager expandedDataManager, IMediator mediator, IXTimeZoneHelper xTimeZoneHelper, XCalendarApp.Model.Settings.Categories categories, ApplicationSettings applicationSettings) : base(serviceProvider, storageManager, expandedDataManager, mediator, xTimeZoneHelper, categories, applicationSettings)
    {
        // Enables birthdays from contacts, which relies on the CardDAV address this account
        // supplies.
        this.mSupportedFeatures.BirthdaysFromContacts = true;
    }

    public override CaldavAccountOptions AccountOptions { get => _default; set { } }

    public override AccountType AccountType => AccountType.MailboxOrg;

    protected override string GetCalDavServerUrl(AccountSecurityInfo accountSecurityInfo)
    {
        // Fixed host; the account's ServerUrl is not consulted.
        return $"https://dav.mailbox.org";
    }

    protected override string GetCardDavServerUrl(AccountSecurityInfo accountSecurityInfo)
    {
        // Unlike the other accounts in this document, a CardDAV address is returned, so contacts
        // are available.
        return $"https://dav.mailbox.org/carddav";
    }

    private string? GetTopLevelDomain(AccountSecurityInfo accountSecurityInfo)
    {
        string? userName = accountSecurityInfo.UserName;
        if (userName == null)
        {
            return null;
        }
        return userName.Split('.').LastOrDefault();
    }
}
