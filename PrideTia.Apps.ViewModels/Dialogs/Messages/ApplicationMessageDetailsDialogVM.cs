/*
 * Wraps one application message for a details dialog. It exposes the message's type, subject, text
 * and action label as read-only properties and passes the action command on to the message itself.
 */
using BraneLin.Apps.Common.Messages;
using PrideTia.Apps.ViewModels.Interfaces;

namespace PrideTia.Apps.ViewModels.Dialogs.Messages;

public class ApplicationMessageDetailsDialogVM : DialogVMBase
{
    private IApplicationMessage _applicationMessage;
    public ApplicationMessageType MessageType => _applicationMessage.MessageType;
    public string MessageSubject => _applicationMessage.Subject;

    public string MessageText => _applicationMessage.Message;

    public string ActionText => _applicationMessage.ActionText;

    public ApplicationMessageDetailsDialogVM(IApplicationMessage applicationMessage)
    {
        _applicationMessage = applicationMessage;
        Title = Localizer.GetString("ApplicationMessageDetailTitle");        
    }

    public Task OnActionCommand()
    {
        return _applicationMessage.OnActionCommand();
    }
}
