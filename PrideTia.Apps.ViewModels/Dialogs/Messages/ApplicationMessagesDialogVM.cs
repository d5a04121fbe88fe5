/*
 * Shows application messages held by the shared ApplicationMessages singleton. Show fetches them
 * and opens either a details dialog for a lone message or a list dialog. The list dialog
 * subscribes to the singleton's change event, rebuilds its item wrappers whenever Messages
 * changes, and unsubscribes in Dispose. Each item opens its own details dialog and refreshes the
 * messages once it closes.
 */
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Messages;
using BraneLin.Apps.Common.DependencyServices;
using PrideTia.Apps.ViewModels.Interfaces;

namespace PrideTia.Apps.ViewModels.Dialogs.Messages
{
    public class ApplicationMessagesDialogVM : DialogVMBase
    {
        /// <summary>
        /// Assigning this field directly skips the notification SetProperty raises, so updates
        /// should go through ApplicationMessages.
        /// </summary>
        public List<ApplicationMessageVM> applicationMessages;

        public List<ApplicationMessageVM> ApplicationMessages
        {
            get => applicationMessages;
            set => SetProperty(ref applicationMessages, value);
        }
        
        public ApplicationMessagesDialogVM()
        {
            Title = Localizer.GetString("ApplicationMessagesTitle");
            
            // Dispose must undo this subscription, because the singleton's event otherwise keeps
            // this dialog referenced and rebuilding.
            AppMessages.ApplicationMessages.Instance.PropertyChanged += ApplicationMessages_PropertyChanged;
            SetApplicationMessages();
        }

        private void SetApplicationMessages()
        {
            ApplicationMessages = AppMessages.ApplicationMessages.Instance.Messages
                .Select(m => new ApplicationMessageVM(m)).ToList();
        }

        private void ApplicationMessages_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // nameof yields just "Messages", so only that property's notifications rebuild the
            // list and other singleton properties are ignored.
            if (e.PropertyName == nameof(AppMessages.ApplicationMessages.Instance.Messages))
                SetApplicationMessages();
        }

        protected override void Dispose(bool disposing)
        {
            AppMessages.ApplicationMessages.Instance.PropertyChanged -= ApplicationMessages_PropertyChanged;
            
            base.Dispose(disposing);
        }

        public class ApplicationMessageVM : DialogVMBase
        {
            private IApplicationMessage _applicationMessage;
            public ApplicationMessageType MessageType => _applicationMessage.MessageType;
            public string Subject => _applicationMessage.Subject;

            public ApplicationMessageVM(IApplicationMessage applicationMessage)
            {
                _applicationMessage = applicationMessage;
            }

            /// <summary>
            /// The method returns void, so errors cannot reach a caller, and any exception from the
            /// dialog or the refresh goes to the fatal handler.
            /// </summary>
            public async void OnSelectErrorCommand()
            {
                try
                {
                    var viewModel = new ApplicationMessageDetailsDialogVM(_applicationMessage);
                    await Navigator.ShowAndWait(viewModel);
                    await AppMessages.ApplicationMessages.Instance.GetMessages(true);
                }
                catch (Exception exc)
                {
                    GlobalExceptionHandler.HandleUnexpectedErrorFatal(exc);
                }
            }
        }        

        public static async Task Show(bool refreshMessages, bool onlyWhenNew)
        {
            var applicationMessages = await AppMessages.ApplicationMessages.Instance.GetMessages(refreshMessages);

            // With onlyWhenNew true and no message marked IsNew, nothing opens. With onlyWhenNew
            // false and zero messages, the list dialog opens empty.
            if (applicationMessages.Any(m => m.IsNew) || !onlyWhenNew)
            {
                var navigationManager = XDependencyService.Get<INavigationManager>();

                // A single message skips the list and opens its details directly, then refreshes
                // as a list item does.
                if (applicationMessages.Count == 1)
                {
                    var viewModel = new ApplicationMessageDetailsDialogVM(applicationMessages.Single());
                    await navigationManager.ShowAndWait(viewModel);
                    await AppMessages.ApplicationMessages.Instance.GetMessages(true);
                }
                else
                {                    
                    var viewModel = new ApplicationMessagesDialogVM();
                    await navigationManager.ShowAndWait(viewModel);
                }
            }            
        }        
    }
}
