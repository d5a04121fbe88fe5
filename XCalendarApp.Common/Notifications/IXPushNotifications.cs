/*
 * Platform push details: a services-type byte and the device's notification URI.
 */
namespace XCalendarApp.Common.Notifications
{
  public interface IXPushNotifications
  {    
    byte GetNotificationServicesType();
    string GetDeviceNotificationUri();
  }
}
