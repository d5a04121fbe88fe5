/*
 * Registers the Facebook provider's services in a dependency-injection container and returns the
 * container for chaining. The storage manager is bound to the Facebook calendar, appointment,
 * event, contact and database types. The account and the sign-in are transient and the OAuth2
 * settings are a singleton. FacebookApi is scoped, so FacebookAccount gets one instance for each
 * scope it builds in CreateSyncScope or CreateSecurityScope.
 */
using Microsoft.Extensions.DependencyInjection;
using PrideTia.Apps.Model.Domain.Accounts;
using XCalendarApp.Model;
using XCalendarApp.Model.Settings;
using XCalendarApp.ProviderBase;
using XCalendarApp.FacebookProvider.ProviderTypes;
using PrideTia.Apps.Model.Settings;
using XCalendarApp.SQLite;
using PrideTia.Apps.Model.Exceptions;
using XCalendarApp.Model.ExpandedData;
using XCalendarApp.Common;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Model.Data.SyncResults;
using BraneLin.Apps.Common;
using System.Net.Http;
using XCalendarApp.Common.CalendarPushNotifications;
using BraneLin.Apps.Common.Mediator;
using XCalendarApp.Common.Settings;
using System.Linq.Expressions;
using XCalendarApp.Common.DependencyServices;
using BraneLin.Apps.Common.OAuth;
using BraneLin.Apps.Common.ExceptionHandling;
using PrideTia.Apps.Model.Domain;
using XCalendarApp.ProviderBase.OAuth2;

namespace XCalendarApp.FacebookProvider
{
    public static class Ext
    {
        public static IServiceCollection AddFacebookProvider(this IServiceCollection services)
        {
            services.AddSqlStorageManager<
                CachedFacebookCalendar,
                string,
                CachedFacebookAppointment,
                Event, 
                CachedFacebookContacts, 
                CachedFacebookContact, 
                Friend, 
                FacebookAppointmentDbData>();
            services.AddTransient<FacebookAccount>();

            services.AddSingleton<OAuth2FacebookSettings>();
            services.AddTransient<OAuth2FacebookSignin>();

            services.AddScoped<FacebookApi>();
            return services;
        }
    }
}
