/*
 * Server reply for one suite application: whether the account's license is valid, the install
 * limit, and the installations already registered.
 */
using PrideTia.Licenses.Types;

namespace PrideTia.Licenses.Dto;

public class SuiteApplicationInfoDto
{
    public bool HasValidLicense { get; set; }

    public int MaximumNumberOfInstalls { get; set; }

    public List<SuiteApplicationInstallationDto> Installations { get; set; }

    public class SuiteApplicationInstallationDto
    {
        public Guid InstallationId { get; set; }

        public string DeviceName { get; set; }

        public DeviceType DeviceType { get; set; }

        public DateTime DateAdded { get; set; }
    }
}
