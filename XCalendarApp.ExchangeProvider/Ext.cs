/*
 * Registers the Exchange provider's services on an IServiceCollection: SQL storage for cached
 * calendars, appointments and contacts, then the account, a security-info context accessor and the
 * two clients.
 */
using BraneLin.Apps.Common.Scopes.ContextAccessor;
using Microsoft.Extensions.DependencyInjection;
using XCalendarApp.ExchangeProvider.EWS;
using XCalendarApp.SQLite;

namespace XCalendarApp.ExchangeProvider
{
    public static class Ext
    {
        public static IServiceCollection AddExchangeProvider(this IServiceCollection services)
        {
            // storage
            services.AddSqlStorageManager<CachedExchangeCalendar, string, CachedExchangeAppointment, CalendarItemType, CachedExchangeContacts, CachedExchangeContact, ContactItemType, ExchangeAppointmentDbData>();
            // ExchangeAccount is transient, so each resolution builds a new one, while EwsClient
            // and ExchangeClient are scoped, with one of each per DI scope.
            services.AddTransient<ExchangeAccount>();
            services.AddContextAccessor<EwsClientSecurityInfoContext>();
            services.AddScoped<EwsClient>();
            services.AddScoped<ExchangeClient>();
            return services;
        }
    }
}
