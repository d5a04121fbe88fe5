/*
 * Lists application messages from the shared ApplicationMessages singleton, with one item view
 * model per message. Each item opens a details dialog and, once that dialog closes, fetches the
 * messages again. The list dialog subscribes to the singleton's PropertyChanged in its constructor
 * and rebuilds its list whenever the Messages property is reported changed. Dispose removes that
 * subscription. The static Show decides whether any dialog appears at all, and whether that is the
 * details dialog for a single message or the full list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Messages;
using XCalendarApp.Native.ViewModels.AppMessages;
using XCalendarApp.Native.XGui;

namespace XCalendarApp.Native.ViewModels.Dialogs.Messages
{
    public class ApplicationMessagesDialogVM : DialogVMBase
    {
        public class ApplicationMessageVM : DialogVMBase
        {
            private IApplicationMessage _applicationMessage;

            public ApplicationMessageType MessageType
            {
                get
                {
                    return _applicationMessage.MessageType;
                }
            }

            public string Subject
            {
                get
                {
                    return _applicationMessage.Subject;
                }
            }

            public ApplicationMessageVM(IApplicationMessage applicationMessage)
            {
                this._applicationMessage = applicationMessage;
            }

            /// <summary>
            /// Because this is async void, an exception here could not be seen by any caller, so
            /// every failure is passed to the fatal handler instead. The refetch with true runs
            /// only after the details dialog has been closed.
            /// </summary>
            public async void OnSelectErrorCommand()
            {
                try
                {
                    var vm = new ApplicationMessageDetailsDialogVM(_applicationMessage);
                    await Navigator.ShowAndWait(vm);
                    await AppMessages.ApplicationMessages.Instance.GetMessages(true);
                }
                catch (Exception ex)
                {
                    GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
                }
            }
        }

        public List<ApplicationMessageVM> applicationMessages;
        public List<ApplicationMessageVM> ApplicationMessages
        {
            get { return applicationMessages; }
            set
            {
                SetProperty(ref applicationMessages, value);
            }
        }

        public ApplicationMessagesDialogVM()
        {
            this.Title = Localizer.GetString("ApplicationMessagesTitle");
            AppMessages.ApplicationMessages.Instance.PropertyChanged += ApplicationMessages_PropertyChanged;

            this.SetApplicationMessages();
        }

        private void SetApplicationMessages()
        {
            // The whole list is replaced rather than edited in place, so SetProperty raises one
            // change notification for the new list.
            ApplicationMessages = AppMessages.ApplicationMessages.Instance.Messages.Select(m =>
            {
                return new ApplicationMessagesDialogVM.ApplicationMessageVM(m);
            }).ToList();
        }

        private void ApplicationMessages_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(AppMessages.ApplicationMessages.Instance.Messages))
            {
                SetApplicationMessages();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The singleton outlives this dialog, so this handler must be removed here. If it
            // stayed, the singleton would keep the dialog alive and go on rebuilding its list.
            AppMessages.ApplicationMessages.Instance.PropertyChanged -= ApplicationMessages_PropertyChanged;
            base.Dispose(disposing);
        }

        public static async Task Show(bool refreshMessages, bool onlyWhenNew)
        {
            var messages = await AppMessages.ApplicationMessages.Instance.GetMessages(refreshMessages);

            // A dialog appears if any message is new, or always when onlyWhenNew is false. For
            // example, with three messages, one new, and onlyWhenNew true, the list dialog is
            // shown. With no messages and onlyWhenNew false, the empty list dialog is shown.
            if (messages.Any(m => m.IsNew) || !onlyWhenNew)
            {
                var navigator = XDependencyService.Get<IXNavigationManager>();
                // Exactly one message skips the list and opens its details directly, followed by
                // the same refetch the list items do.
                if (messages.Count == 1)
                {
                    var dialogVM = new ApplicationMessageDetailsDialogVM(messages.Single());
                    await navigator.ShowAndWait(dialogVM);
                    await AppMessages.ApplicationMessages.Instance.GetMessages(true);
                }
                else
                {
                    var dialogVM = new ApplicationMessagesDialogVM();
                    await navigator.ShowAndWait(dialogVM);
                }
            }
        }
    }
}
