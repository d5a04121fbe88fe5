/*
 * Gives the Graph provider a closed appointment data type with a fixed XML root name, and
 * registers the provider's storage, account, sign-in and API services for dependency injection.
 */
using Microsoft.Extensions.DependencyInjection;
using XCalendarApp.Common;
using XCalendarApp.ProviderBase;
using XCalendarApp.SQLite;
using ProviderTypes = XCalendarApp.MicrosoftProvider.ProviderTypes;

namespace XCalendarApp.MicrosoftGraphProvider;

/// <summary>
/// Written and read XML uses exactly this root name, so changing it changes the serialized form.
/// </summary>
[System.Xml.Serialization.XmlRootAttribute(ElementName = "AppoinmentDbDataOf" + "cachedMicrosoftCalendarCalendarCachedMicrosoftAppointmentEventCachedMicrosoftContactsCachedMicrosoftContactContact")]
public class MicrosoftAppointmentDbData : AppointmentDbData<ProviderTypes.Event>
{
}

public static class Ext
{
  public static IServiceCollection AddMicrosoftGraphProvider(this IServiceCollection services)
  {
    // Binds the SQL storage manager to the cached calendar, appointment and contact types and
    // their Graph counterparts.
    services.AddSqlStorageManager<CachedMicrosoftCalendar, ProviderTypes.Calendar, CachedMicrosoftAppointment, ProviderTypes.Event, CachedMicrosoftContacts, CachedMicrosoftContact, ProviderTypes.Contact, MicrosoftAppointmentDbData>();

    services.AddTransient<MicrosoftGraphAccount>();
    // The OAuth settings are one shared instance; the account and the sign-in are created anew on
    // each resolution.
    services.AddSingleton<OAuth2MicrosoftSettings>();
    services.AddTransient<OAuth2MicrosoftSignin>();
    // One API instance per scope.
    services.AddScoped<MicrosoftGraphApi>();

    return services;
  }
}
