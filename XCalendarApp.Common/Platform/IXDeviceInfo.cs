/*
 * Reports the device's form factor and operating system type.
 */
namespace XCalendarApp.Common.Platform
{
  public interface IXDeviceInfo
  {
    FormFactorType FormFactor { get; }
    OSType GetOSType();
  }

}
