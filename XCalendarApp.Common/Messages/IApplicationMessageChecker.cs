/*
 * Source of application messages, identified by a type name and fetched asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace XCalendarApp.Common.Messages
{
  public interface IApplicationMessageChecker
  {
    string ApplicationMessageCheckerType { get; }

    Task<List<IApplicationMessage>> GetMessages();
  }
}
