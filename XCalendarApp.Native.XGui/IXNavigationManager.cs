/*
 * Contract for showing view models, awaiting a dialog until done, and closing dialogs.
 */
using System.Threading.Tasks;

namespace XCalendarApp.Native.XGui
{
    public interface IXNavigationManager
    {
        void Show(IVM vm);
        Task ShowAndWait(IDialogVM vm);
        void CloseDialog();
        void CloseAllDialogs();
    }
}
