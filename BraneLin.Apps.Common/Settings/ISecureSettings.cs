/*
 * Stores, reads and removes string values by key, all asynchronously.
 */
#nullable disable
using System.Threading.Tasks;


namespace BraneLin.Apps.Common.Settings;

public interface ISecureSettings
{
	Task Set(string key, string value);
	Task<string> Get(string key);
	Task Remove(string key);
}
