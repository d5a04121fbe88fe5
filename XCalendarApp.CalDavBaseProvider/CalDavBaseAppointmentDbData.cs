/*
 * Concrete, member-less AppointmentDbData over CalDAV events, pinning a fixed XML root element
 * name for serialization.
 */
using System.Xml.Serialization;
using CalDav.iCalendar;
using XCalendarApp.ProviderBase;

namespace XCalendarApp.CalDavBaseProvider
{

    [XmlRoot("AppoinmentDbDataOfCachedCalDavBaseCalendarStringCachedCalDavBaseAppointmentCalendarItemTypeCachedCalDavBaseContactsCachedCalDavBaseContactContactItemType")]
    public class CalDavBaseAppointmentDbData : AppointmentDbData<Event>
    {
    }
}
