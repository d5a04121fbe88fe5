/*
 * Message with a severity, a new flag, subject, text, and an action label whose command runs
 * asynchronously.
 */
using System.Threading.Tasks;

namespace XCalendarApp.Common.Messages
{
  public enum ApplicationMessageType
  {
    Error,
    Warning,
    Information
  }

  public interface IApplicationMessage
  {
    ApplicationMessageType MessageType { get; }
    bool IsNew { get; }
    string Subject { get; }
    string Message { get; }
    string ActionText { get; }
    Task OnActionCommand();
  }
}
