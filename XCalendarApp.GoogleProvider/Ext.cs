/*
 * Registers the Google provider's services.
 */
using Microsoft.Extensions.DependencyInjection;
using XCalendarApp.GoogleProvider.ProviderTypes;
using XCalendarApp.SQLite;

namespace XCalendarApp.GoogleProvider;

public static class Ext
{
    public static IServiceCollection AddGoogleProvider(this IServiceCollection services)
    {
        // Backs the Google calendar, event and contact types with the SQLite storage manager.
        services.AddSqlStorageManager<CachedGoogleCalendar, Calendar, CachedGoogleAppointment, Event, CachedGoogleContacts, CachedGoogleContact, Person, GoogleAppointmentDbData>();

        // OAuth settings are shared as one instance, the API client is one per scope, and account
        // and sign-in objects are created new on each resolve.
        services.AddTransient<GoogleAccount>();
        services.AddSingleton<OAuth2GoogleSettings>();
        services.AddTransient<OAuth2GoogleSignin>();
        services.AddScoped<GoogleApi>();

        return services;
    }
}
