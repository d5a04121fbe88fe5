/*
 * Immutable message shown to the user, with an optional action: OnActionCommand records the action
 * in analytics under the message's event type and then runs the supplied delegate.
 */
using System;
using System.Threading.Tasks;
using XCalendarApp.Common.Analytics;
using XCalendarApp.Common.ExceptionHandling;

namespace XCalendarApp.Common.Messages
{
    public class ApplicationMessage : IApplicationMessage
    {
        public ApplicationMessage(ApplicationMessageType messageType, string subject, string message, bool isNew, AnalyticsEventAction analyticsEventCheckerType, string actionText = null, Func<Task> solverCommand = null)
        {
            MessageType = messageType;
            Subject = subject;
            Message = message;
            IsNew = isNew;
            AnalyticsEventCheckerType = analyticsEventCheckerType;
            ActionText = actionText;
            // Stored in the private ActionCommand property, so only OnActionCommand can run it.
            ActionCommand = solverCommand;
        }

        public ApplicationMessageType MessageType { get; }
        public string Subject { get; }
        public string Message { get; }
        public bool IsNew { get; }
        public AnalyticsEventAction AnalyticsEventCheckerType { get; }
        public string ActionText { get; }

        private Func<Task> ActionCommand { get; }

        public async Task OnActionCommand()
        {
            // Analytics is recorded before the delegate runs, so it counts attempts; any exception
            // from either step goes to GlobalExceptionHandler, and the returned task still
            // completes normally.
            try
            {
                DallaLinAnalytics.TrackEvent(AnalyticsEventCategory.SystemMessageSolver, AnalyticsEventCheckerType);
                await ActionCommand?.Invoke();
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedError(ex);
            }
        }
    }
}
