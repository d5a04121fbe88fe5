/*
 * Pairs an account and an optional calendar with the device data, making the subscription payload
 * posted to the push server.
 */
namespace XCalendarApp.Common.CalendarPushNotifications.Dto
{
    public class RegisterSubscriptionData
    {
        public byte AccountType;
        public string AccountID;
        public string CalendarID;

        public RegisterDeviceData Device;
    }
}
