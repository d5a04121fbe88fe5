/*
 * Reports device and runtime details: form factor, operating system, versions, default browser,
 * device name and time zone.
 */
#nullable disable
namespace BraneLin.Apps.Common.Platform;

public enum FormFactorType
{
	Large,
	Small
}

public interface IDeviceInfo
{
	FormFactorType FormFactor { get; }

	OSType GetOSType();
	string GetOsVersion();
	string GetApplicationVersion();
	string GetDefaultBrowser();
	string GetDotNetVersion();
	string GetDeviceName();
	string GetDeviceDescription();
	string GetTimeZoneId();
}
