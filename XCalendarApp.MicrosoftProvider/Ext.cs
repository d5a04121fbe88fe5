/*
 * Registers the Microsoft provider's services in the dependency container. It connects the
 * provider's calendar, event and contact types to the shared SQLite storage manager.
 */
using Microsoft.Extensions.DependencyInjection;
using XCalendarApp.SQLite;
using XCalendarApp.MicrosoftProvider.ProviderTypes;

namespace XCalendarApp.MicrosoftProvider
{
    public static class Ext
    {
        public static IServiceCollection AddMicrosoftProvider(this IServiceCollection services)
        {
            // The generic arguments tie each cached wrapper to its provider type and to
            // MicrosoftAppointmentDbData for storage.
            services.AddSqlStorageManager<
                CachedMicrosoftCalendar, Calendar,
                CachedMicrosoftAppointment, Event,
                CachedMicrosoftContacts, CachedMicrosoftContact, Contact,
                MicrosoftAppointmentDbData>();

            // The account and sign-in are new for each request, the OAuth settings are shared by
            // all, and the API is shared within one scope.
            services.AddTransient<MicrosoftAccount>();

            services.AddSingleton<OAuth2MicrosoftSettings>();
            services.AddTransient<OAuth2MicrosoftSignin>();
            services.AddScoped<MicrosoftApi>();

            return services;
        }
    }
}
