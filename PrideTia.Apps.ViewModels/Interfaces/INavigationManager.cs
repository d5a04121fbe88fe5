/*
 * Shows view models, with an awaitable variant for dialogs, and closes one or all dialogs.
 */
using System.Threading.Tasks;

namespace PrideTia.Apps.ViewModels.Interfaces
{
    public interface INavigationManager
    {
        void Show(IVM vm);
        Task ShowAndWait(IDialogVM vm);

        void CloseDialog();
        void CloseAllDialogs();
    }

}
