/*
 * An immutable application message with a type, a subject, text, a new flag and an optional
 * action. OnActionCommand runs the action and completes immediately when none was given. Any
 * exception the action throws is passed to the exception handler instead of reaching the caller.
 */
using System;
using System.Threading.Tasks;
using BraneLin.Apps.Common.Analytics;
using BraneLin.Apps.Common.ExceptionHandling;

namespace BraneLin.Apps.Common.Messages;

public class ApplicationMessage(
    IExceptionHandler exceptionHandler,
    IAppAnalytics appAnalytics,
    ApplicationMessageType messageType,
    string subject,
    string message,
    bool isNew,
    string analyticsEventCheckerType,
    string actionText = null,
    Func<Task> solverCommand = null) : IApplicationMessage
{
    public ApplicationMessageType MessageType { get; } = messageType;
    public string Subject { get; } = subject;
    public string Message { get; } = message;
    public bool IsNew { get; } = isNew;
    public string AnalyticsEventCheckerType { get; } = analyticsEventCheckerType;
    public string ActionText { get; } = actionText;
    private Func<Task> ActionCommand { get; } = solverCommand;

    public async Task OnActionCommand()
    {
        try
        {
            // A null command falls back to Task.CompletedTask, so calling this without an action
            // is a no-op.
            await (ActionCommand?.Invoke() ?? Task.CompletedTask);
        }
        catch (Exception ex)
        {
            // The exception is reported and swallowed, so the caller sees a completed task.
            exceptionHandler.HandleUnexpectedError(ex);
        }
    }
}
