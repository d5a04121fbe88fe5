/*
 * Device platforms reported when registering an installation; ChromeOS devices register as
 * Android.
 */
namespace PrideTia.Licenses.Types;

public enum DeviceType
{
    Windows = 1,

    Android = 2,

    iOS = 3,

    macOS = 4
}
