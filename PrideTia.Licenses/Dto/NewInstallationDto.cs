/*
 * Request body registering one device installation of a suite application on the account.
 */
using PrideTia.Licenses.Types;

namespace PrideTia.Licenses.Dto;

public class NewInstallationDto
{
    public SuiteApplicationType ApplicationType { get; set; }

    public string InstallationId { get; set; }

    public string DeviceName { get; set; }

    public DeviceType DeviceType { get; set; }
}
