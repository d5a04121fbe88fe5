/*
 * Lets platform code supply the push channel URI and service-type byte.
 */
namespace XCalendarApp.Common.CalendarPushNotifications
{
    public interface IXPushNotifications
    {
        byte GetNotificationServicesType();
        string GetDeviceNotificationUri();
    }    
}
