/*
 * Contract for reading config of type T and refreshing it asynchronously.
 */
using System.Threading.Tasks;

namespace BraneLin.RemoteConfig
{
    public interface IRemoteConfig<T> where T : class
    {
        T GetCurrentConfig();

        Task CheckConfig();
    }
}
