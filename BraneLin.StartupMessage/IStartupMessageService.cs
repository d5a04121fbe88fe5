/*
 * Declares one asynchronous operation whose implementations decide whether to show a startup
 * message.
 */
using System.Threading.Tasks;

namespace BraneLin.StartupMessage
{
    public interface IStartupMessageService
    {
        Task ShowIfNecessary();
    }
}
