/*
 * Registers the webcal provider: SQLite-backed storage for its calendar, appointment and contact
 * types, a new account object per request, a context accessor, and one WebCalApi per scope, built
 * from that scope's context.
 */
using CalDav.iCalendar;
using BraneLin.Apps.Common.Scopes.ContextAccessor;
using Microsoft.Extensions.DependencyInjection;
using XCalendarApp.SQLite;

namespace XCalendarApp.WebCalProvider
{
    public static class Ext
    {
        public static IServiceCollection AddWebCalProvider(this IServiceCollection services)
        {
            services.AddSqlStorageManager<CachedWebCalCalendar, Calendar, CachedWebCalAppointment, Event, CachedWebCalContacts, CachedWebCalContact, string, WebCalAppointmentDbData>();

            services.AddTransient<WebCalAccount>();
            services.AddContextAccessor<WebCalApiContext>();
            services.AddScoped<WebCalApi>();

            return services;
        }
    }
}
