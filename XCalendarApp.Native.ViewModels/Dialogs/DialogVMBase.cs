/*
 * Base class for dialog view models. It holds a title that subclasses set and a busy flag that
 * raises change notification through SetProperty. Back handling closes the dialog through
 * Navigator unless a subclass overrides OnBackCommand.
 */
using XCalendarApp.Native.XGui;

namespace XCalendarApp.Native.ViewModels.Dialogs
{
    public class DialogVMBase : VMBase, IDialogVM
    {
        public string Title { get; protected set; }

        private bool isBusy;
        public bool IsBusy
        {
            get
            {
                return isBusy;
            }
            protected set
            {
                SetProperty(ref isBusy, value);
            }
        }

        public virtual void OnBackCommand()
        {
            CloseDialog();
        }

        protected void CloseDialog()
        {
            Navigator.CloseDialog();
        }

        protected void CloseAllDialogs()
        {
            Navigator.CloseAllDialogs();
        }

        public DialogVMBase() : base()
        {
        }
    }
}
