/*
 * Binds the generic appointment cache record to Google Event items and fixes the XML root element
 * name used when it is serialized.
 */
namespace XCalendarApp.GoogleProvider {
  using System.Xml.Serialization;

  using XCalendarApp.ProviderBase;
  using XCalendarApp.GoogleProvider.ProviderTypes;

  [XmlRootAttribute("AppoinmentDbDataOfCachedGoogleCalendarCalendarCachedGoogleAppointmentEventCachedGoogleContactsCachedGoogleContactContact")]
  public class GoogleAppointmentDbData : AppointmentDbData<Event> { }
}
