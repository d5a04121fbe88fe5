/*
 * Provides the Event-typed appointment store with a fixed XML root element name for XML
 * serialization.
 */
using System.Xml.Serialization;
using XCalendarApp.ProviderBase;
using XCalendarApp.MicrosoftProvider.ProviderTypes;

namespace XCalendarApp.MicrosoftProvider
{
    [XmlRoot(ElementName = "AppoinmentDbDataOfcachedMicrosoftCalendarCalendarCachedMicrosoftAppointmentEventCachedMicrosoftContactsCachedMicrosoftContactContact")]
    public class MicrosoftAppointmentDbData : AppointmentDbData<Event>
    {
    }
}
