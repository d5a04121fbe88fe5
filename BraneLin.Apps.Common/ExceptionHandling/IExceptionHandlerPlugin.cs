/*
 * Declares a plugin that receives ExceptionInfo, alongside the IntelliAction enumeration of action
 * kinds.
 */
namespace BraneLin.Apps.Common.ExceptionHandling;

public interface IExceptionHandlerPlugin
{
    public void Handle(ExceptionInfo exceptionInfo);
}

public enum IntelliAction
{
    None,
    Starting,
    Ended,
    View,
    Event,
}
