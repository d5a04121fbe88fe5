/*
 * Shows a startup message only when the implementation finds it necessary.
 */
using System.Threading.Tasks;

namespace PrideTia.Apps.ViewModels.Dialogs.Startup;

public interface IStartupMessageService
{
    Task ShowIfNecessary();
}
