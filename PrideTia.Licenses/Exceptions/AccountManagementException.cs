/*
 * Carries the server's error code alongside its message for rejected account requests.
 */
namespace PrideTia.Licenses.Exceptions;

public class AccountManagementException : Exception
{
    public string Code { get; private set; }

    public AccountManagementException(string code, string message):base(message)
    {
        Code = code;
    }
}
