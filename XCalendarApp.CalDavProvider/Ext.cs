/*
 * Registers the CalDAV providers with the dependency injection container. It adds SQL storage
 * managers for three calendar types, each provider account class as transient, Google OAuth
 * settings as a singleton with a transient sign-in, and the Google and Basic DAV connections as
 * scoped. Scoped connections give one instance per scope, which matches connections that capture
 * scope contexts in their constructors.
 */
using PrideTia.Apps.Model.Domain.Accounts;

namespace XCalendarApp.CalDavProvider;

using Microsoft.Extensions.DependencyInjection;
using XCalendarApp.CalDavBaseProvider;
using XCalendarApp.CalDavProvider.CalDav;
using XCalendarApp.CalDavProvider.Gmx;
using XCalendarApp.CalDavProvider.Google;
using XCalendarApp.CalDavProvider.ICloud;
using XCalendarApp.CalDavProvider.MailboxOrg;
using XCalendarApp.CalDavProvider.Nextcloud;
using XCalendarApp.CalDavProvider.OwnCloud;
using XCalendarApp.CalDavProvider.Synology;
using XCalendarApp.CalDavProvider.Yahoo;
using XCalendarApp.ProviderBase;
using XCalendarApp.SQLite;

public static class Ext
{
    public static IServiceCollection AddCalDavProviders(this IServiceCollection services)
    {
        // Sql backends
        services.AddSqlStorageManager<CachedCalDavBaseCalendar, Dav.Client.CalDav.CalendarProperties, CachedCalDavBaseAppointment, global::CalDav.iCalendar.Event, CachedCalDavBaseContacts, CachedCalDavBaseContact, CardDav.vCard.VCard, CalDavBaseAppointmentDbData>();
        services.AddSqlStorageManager<CachedCalDavBaseCalendarNoInvitees, Dav.Client.CalDav.CalendarProperties, CachedCalDavBaseAppointment, global::CalDav.iCalendar.Event, CachedCalDavBaseContacts, CachedCalDavBaseContact, CardDav.vCard.VCard, CalDavBaseAppointmentDbData>();
        services.AddSqlStorageManager<YahooCalendar, Dav.Client.CalDav.CalendarProperties, CachedCalDavBaseAppointment, global::CalDav.iCalendar.Event, CachedCalDavBaseContacts, CachedCalDavBaseContact, CardDav.vCard.VCard, CalDavBaseAppointmentDbData>();
        // Transient, so each resolve gives a new account object.
        services.AddTransient<CalDavAccount>();
        services.AddTransient<GmxAccount>();
        services.AddTransient<GoogleCalDavAccount>();
        services.AddTransient<ICloudAccount>();
        services.AddTransient<MailboxOrgAccount>();
        services.AddTransient<NextcloudAccount>();
        services.AddTransient<OwnCloudAccount>();
        services.AddTransient<SynologyAccount>();
        services.AddTransient<YahooAccount>();
        services.AddSingleton<OAuth2GoogleSettings>();
        services.AddTransient<OAuth2GoogleSignin>();
        services.AddScoped<DavGoogleConnection>();
        // Scoped, so every resolve within one sync or security scope shares one connection and its
        // captured contexts.
        services.AddScoped<DavBasicConnection>();
        return services;
    }
}
