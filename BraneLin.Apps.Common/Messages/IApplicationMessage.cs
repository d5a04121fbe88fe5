/*
 * Describes a user message with a severity, a subject, a body and one asynchronous action.
 */
using System.Threading.Tasks;

namespace BraneLin.Apps.Common.Messages;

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

	/// <summary>
	/// Runs the action that ActionText labels.
	/// </summary>
	Task OnActionCommand();
}
