using Microsoft.Extensions.DependencyInjection;
using PrideTia.Apps.EventStore.Reader;
using XCalendarApp.SQLite;
using XCalendarApp.TaskAppProvider.Dto;

namespace XCalendarApp.TaskAppProvider;

public static class Ext
{
    public static IServiceCollection AddTaskAppProvider(this IServiceCollection services)
    {
        // The type arguments must match the ones TaskAppAccount derives from, or the storage
        // manager it receives won't resolve.
        services.AddSqlStorageManager<CachedTaskAppCalendar, CalendarDto, 
                                      CachedTaskAppAppointment, EventDto, 
                                      CachedTaskAppContacts, CachedTaskAppContact, string,
                                      TaskAppAppointmentDbData>();
        services.AddTransient<TaskAppAccount>();
        // Reads the One Task app's event store; the platform registers the IEventStoreLocator
        // that gives the store's database file.
        services.AddSingleton<ITaskAppEventStoreReader, TaskAppEventStoreReader>();
        return services;
    }
}
