/*
 * Static access point for the registered device-info service: the service is resolved from the
 * dependency service on first use, then reused for both queries.
 */
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Platform;
using System;

namespace XCalendarApp.Common
{
    public class DeviceInfo
    {
        private static Lazy<IDeviceInfo> _instance = new Lazy<IDeviceInfo>(() => XDependencyService.Get<IDeviceInfo>());

        public static FormFactorType FormFactor => _instance.Value.FormFactor;

        public static OSType GetOSType() => _instance.Value.GetOSType();
    }
}
