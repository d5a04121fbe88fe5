/*
 * Contract for keeping license names: add, revoke, and check by name.
 */
namespace BraneLin.Licenses
{
    public interface ILicenseStore
    {
        void AddLicense(string name);
        void RevokeLicense(string name);
        bool HasLicense(string name);
    }
}
