/*
 * Declares a named source that returns a list of application messages asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BraneLin.Apps.Common.Messages;

public interface IApplicationMessageChecker
{
	string ApplicationMessageCheckerType { get; }
	Task<List<IApplicationMessage>> GetMessages();
}
