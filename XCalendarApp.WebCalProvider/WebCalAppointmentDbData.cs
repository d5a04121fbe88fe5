/*
 * Storage record for appointments backed by feed events; the XmlRoot attribute fixes the root
 * element name used for XML serialization.
 */
using CalDav.iCalendar;
using System.Xml.Serialization;
using System.Text.Json.Serialization;
using XCalendarApp.ProviderBase;

namespace XCalendarApp.WebCalProvider
{
    [XmlRoot("AppoinmentDbDataOfCachedWebCalCalendarStringCachedWebCalAppointmentEventCachedWebCalContactsCachedWebCalContactFriend")]
    public class WebCalAppointmentDbData : AppointmentDbData<Event>
    {
    }
}
