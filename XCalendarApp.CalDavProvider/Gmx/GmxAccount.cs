using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Settings;
using System;
using System.Linq;
using XCalendarApp.CalDavBaseProvider;
using BraneLin.Apps.Common.Mediator;
using XCalendarApp.ProviderBase;
using XCalendarApp.CalDavProvider.CalDav;
using Dav.Client.CalDav;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.ExpandedData;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Model.Settings;
using XCalendarApp.Common.Settings;
using CalDav.iCalendar;
using CardDav.vCard;

namespace XCalendarApp.CalDavProvider.Gmx;

/// <summary>
/// GMX account whose CalDAV host depends on the domain of the user's e-mail address.
/// </summary>
public class GmxAccount : CalDavBasicConnectionBaseAccount<CachedCalDavBaseCalendar>
{
    /// <summary>
    /// Gmx specific settings.
    /// </summary>
    private static readonly CaldavAccountOptions _default = new CaldavAccountOptions
    {
        ServerUrlType = ServerUrlType.AutoDetect,
        WriteTimeZones = false
    };

    /// <summary>
    /// Initializes a new instance of the <see cref="GmxAccount"/> class.
    /// </summary>
    /// <param name="serviceProvider">Account specific dependency injection service provider.</param>
    /// <param name="storageManager">Storage manager for accessing data in the database.</param>
    /// <param name="expandedDataManager">Service for accessing expanded appointment data.</param>
    /// <param name="mediator">Mediator for the communication between the app parts.</param>
    /// <param name="xTimeZoneHelper">Timezone conversion functionality.</param>
    /// <param name="categories">Functionality for the user-defined categories.</param>
    /// <param name="applicationSettings">Functionality for the general applcation settings.</param>
    public GmxAccount(IServiceProvider serviceProvider, IStorageManager<CachedCalDavBaseCalendar, CalendarProperties, CachedCalDavBaseAppointment, Event, CachedCalDavBaseContact, VCard> storageManager,
        IExpandedDataManager expandedDataManager, IMediator mediator, IXTimeZoneHelper xTimeZoneHelper, Categories categories, ApplicationSettings applicationSettings)
        : base(serviceProvider, storageManager, expandedDataManager, mediator, xTimeZoneHelper, categories, applicationSettings)
    {
    }

    /// <summary>
    /// Gets or sets the Gmx specific account options.
    /// </summary>
    public override CaldavAccountOptions AccountOptions
    {
        // Options are fixed; the setter ignores assigned values.
        get => _default;
        set
        {
        }
    }

    /// <summary>
    /// Gets the account type of the Gmx cloud provider.
    /// </summary>
    public override AccountType AccountType => AccountType.GMX;

    /// <summary>
    /// Gets the server url for caldav access.
    /// </summary>
    /// <param name="accountSecurityInfo">Security information of the account containing the url.</param>
    /// <returns>The server url for caldav access.</returns>
    protected override string GetCalDavServerUrl(AccountSecurityInfo accountSecurityInfo)
    {
        return "https://caldav.gmx." + GetTopLevelDomain(accountSecurityInfo) + "/" + accountSecurityInfo.UserName;
    }

    /// <summary>
    /// Gets the server url for carddav access.
    /// </summary>
    /// <param name="accountSecurityInfo">Security information of the account containing the url.</param>
    /// <returns>The server url for carddav access (null).</returns>
    protected override string? GetCardDavServerUrl(AccountSecurityInfo accountSecurityInfo)
    {
        // Contacts are not synced for GMX.
        return null;
    }

    /// <summary>
    /// Gets the top level domain for the server depending on the user email.
    /// De -> net
    /// Com -> com
    /// </summary>
    /// <param name="accountSecurityInfo">Security information of the account.</param>
    /// <returns>The top level domain for the user emails.</returns>
    private string? GetTopLevelDomain(AccountSecurityInfo accountSecurityInfo)
    {
        var topLevelDomain = accountSecurityInfo.UserName?.Split('.').LastOrDefault();

        // A null user name makes topLevelDomain null, and this call then throws.
        if (topLevelDomain.Equals("de", StringComparison.OrdinalIgnoreCase))
            return "net";

        return topLevelDomain;
    }
}
