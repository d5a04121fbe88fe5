/*
 * Holds a user name, password and domain. ToString joins them with hyphens, and the client factory
 * uses that text in its cache key.
 */
namespace BraneLin.Apps.Common.Net.Types;

public class HttpCredential(string userName, string password, string domain)
{
    public string UserName { get; set; } = userName;
    public string Password { get; set; } = password;
    public string Domain { get; set; } = domain;

    public override string ToString()
    {
        return $"{Domain}-{UserName}-{Password}";
    }
}
