/*
 * Dialog view model that shows one application message. Its type, subject, text and action label
 * are read live from the wrapped message on each access, and the action command is passed straight
 * to the message's own OnActionCommand.
 */
using System.Text;
using System.Threading.Tasks;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Messages;
using XCalendarApp.Native.XGui;

namespace XCalendarApp.Native.ViewModels.Dialogs.Messages
{
    public class ApplicationMessageDetailsDialogVM : DialogVMBase
    {
        IApplicationMessage _applicationMessage;

        public ApplicationMessageType MessageType { get { return _applicationMessage.MessageType; } }

        public string MessageSubject { get { return _applicationMessage.Subject; } }
        public string MessageText { get { return _applicationMessage.Message; } }
        public string ActionText { get { return _applicationMessage.ActionText; } }

        public ApplicationMessageDetailsDialogVM(IApplicationMessage applicationMessage) : base()
        {
            _applicationMessage = applicationMessage;
            Title = Localizer.GetString("ApplicationMessageDetailTitle");
        }

        /// <summary>
        /// Returns the message's task without awaiting it, so the caller decides how to await it
        /// and handle failures.
        /// </summary>
        public Task OnActionCommand()
        {
            return _applicationMessage.OnActionCommand();
        }
    }
}
