/*
 * Action kinds: none, starting, ended, view and event.
 */
namespace XCalendarApp.Common.ExceptionHandling
{
  public enum IntelliAction
  {
    None,
    Starting,
    Ended,
    View,
    Event
  }
}
