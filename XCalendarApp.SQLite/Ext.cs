/*
 * Registers the SQLite storage services with the Microsoft dependency injection container.
 * AddSQLiteRepository resolves UnitOfWork fresh on each request. The expanded-data manager, the
 * CalendarDatabase and the calendar item repository are single shared instances, so they all see
 * one cached database path. AddSqlStorageManager binds the storage manager interface for one
 * provider's set of cached and provider types. The TCachedContacts and TAppointmentDbData
 * parameters appear only on the implementation, not on the interface.
 */
using Microsoft.Extensions.DependencyInjection;
using XCalendarApp.Model;
using XCalendarApp.Model.ExpandedData;
using XCalendarApp.Model.Repositories;
using XCalendarApp.ProviderBase;
using XCalendarApp.SQLite.Repositories;

namespace XCalendarApp.SQLite
{
    public static class Ext
    {

        public static IServiceCollection AddSQLiteRepository(this IServiceCollection services)
        {
            services.AddTransient<IUnitOfWork, UnitOfWork>();
            services.AddSingleton<IExpandedDataManager, ExpandedDataManager>();

            // A singleton, so the path resolved by Database.Path is computed once for the process.
            services.AddSingleton<CalendarDatabase>();
            services.AddSingleton<ICalendarItemRepository, CalendarItemRepository>();

            return services;
        }

        public static IServiceCollection AddSqlStorageManager<TCachedCalendar, TProviderCalendarItem, TCachedAppointment, TProviderAppointmentItem, 
            TCachedContacts, TCachedContact, TProviderContactItem, TAppointmentDbData>(this IServiceCollection services)
            where TCachedCalendar : XCalendarApp.ProviderBase.CachedCalendar<TProviderCalendarItem, TCachedAppointment, TProviderAppointmentItem>, new()
            where TCachedAppointment : XCalendarApp.ProviderBase.CachedAppointment<TProviderAppointmentItem>, new()
            where TCachedContacts : XCalendarApp.ProviderBase.CachedContacts<TCachedContact, TProviderContactItem>, new()
            where TCachedContact : XCalendarApp.ProviderBase.CachedContact<TProviderContactItem>, new()
            where TAppointmentDbData : XCalendarApp.ProviderBase.AppointmentDbData<TProviderAppointmentItem>, new()
        {
            // Transient: each resolve builds a new StorageManager closed over the given type
            // arguments.
            services.AddTransient<IStorageManager<TCachedCalendar, TProviderCalendarItem, TCachedAppointment, TProviderAppointmentItem, TCachedContact, TProviderContactItem>,
                StorageManager<TCachedCalendar, TProviderCalendarItem, TCachedAppointment, TProviderAppointmentItem, TCachedContacts, TCachedContact, TProviderContactItem, TAppointmentDbData>>();

            return services;
        }


    }

}
