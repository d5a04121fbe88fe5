/*
 * Lists capabilities an HTTP handler must support; the non-zero values are separate bits.
 */
namespace BraneLin.Apps.Common.Net.HttpClients;

public enum XHttpClientRequirements
{
	Default = 0x0000,
	HttpCustomMethods = 0x0001,
	ServerCredentialAndNtlm = 0x0002,
}
