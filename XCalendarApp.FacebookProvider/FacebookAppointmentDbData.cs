/*
 * Marks Facebook events as the appointment type to store; the XmlRoot attribute fixes the root
 * element name used for XML serialization.
 */
using System.Xml.Serialization;
using XCalendarApp.ProviderBase;
using XCalendarApp.FacebookProvider.ProviderTypes;

namespace XCalendarApp.FacebookProvider
{
	[XmlRoot(ElementName = "AppoinmentDbDataOfCachedFacebookCalendarStringCachedFacebookAppointmentEventCachedFacebookContactsCachedFacebookContactFriend")]
	public class FacebookAppointmentDbData : AppointmentDbData<Event>
	{
	}
}
