/*
 * Lists the operating systems that device information can report.
 */
#nullable disable
namespace BraneLin.Apps.Common.Platform;

public enum OSType
{
	Windows,
	Android,
	iOS,
	MacOS,
	ChromeOS
}
