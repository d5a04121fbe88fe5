/*
 * Describes the device payload sent to the push server: a device GUID, the channel URI to push to,
 * and a byte telling which notification service delivers to it.
 */
using System;

namespace XCalendarApp.Common.CalendarPushNotifications.Dto
{
    public class RegisterDeviceData
    {
        public const byte WNS = 0;
        public const byte FCM = 1;
        public const byte APNS_IOS_SANDBOX = 2;
        public const byte APNS_MAC_SANDBOX = 3;
        public const byte APNS_IOS_PRODUCTION = 4;
        public const byte APNS_MAC_PRODUCTION = 5;

        public Guid DeviceID;
        public string ChannelUri;
        /// <summary>
        /// Holds one of the byte constants declared above, as returned by the platform's
        /// IXPushNotifications.
        /// </summary>
        public byte NotificationServicesType;
    }
}
