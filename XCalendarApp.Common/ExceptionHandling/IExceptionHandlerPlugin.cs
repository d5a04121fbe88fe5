/*
 * Pluggable receiver handed information about an exception to process.
 */
namespace XCalendarApp.Common.ExceptionHandling
{
  public interface IExceptionHandlerPlugin
  {
    void Handle(ExceptionInfo exceptionInfo);
  }
}
