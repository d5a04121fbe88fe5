/*
 * Gathers messages from the checkers resolved at construction into one cached list, exposed
 * through bindable Messages and MessagesCount on a single shared instance. GetMessages holds an
 * async lock for the whole gather, so a concurrent caller waits and then gets the finished list.
 * Passing refresh rebuilds the list by awaiting each checker in turn.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Locking;
using BraneLin.Apps.Common.Messages;
using PrideTia.Apps.ViewModels.Common;

namespace PrideTia.Apps.ViewModels.AppMessages;

public class ApplicationMessages : BindableBase
{
    public static ApplicationMessages Instance { get; } = new ApplicationMessages();
    
    private AsyncLock _lock = new AsyncLock();

    private List<IApplicationMessage> messages;

    public List<IApplicationMessage> Messages
    {
        get => messages;
        set => SetProperty(ref messages, value);
    }

    private int messagesCount;

    public int MessagesCount
    {
        get => messagesCount;
        set => SetProperty(ref messagesCount, value);
    }
        
    private readonly IEnumerable<IApplicationMessageChecker> _applicationMessageCheckers;

    private ApplicationMessages()
    {
        _applicationMessageCheckers = XDependencyService.Get<IEnumerable<IApplicationMessageChecker>>();
    }

    public async Task<List<IApplicationMessage>> GetMessages(bool refresh = false)
    {
        using (await _lock.LockAsync())
        {
            // Returns the cached list unless a refresh is asked for or nothing has been gathered
            // yet; a cached empty list still counts as gathered.
            if ((refresh == false) && (messages != null))
            {
                return messages;
            }
                
            var newMessages = new List<IApplicationMessage>();

            foreach (var applicationMessageChecker in _applicationMessageCheckers)
            {
                var appMessages = await applicationMessageChecker.GetMessages();
                newMessages.AddRange(appMessages);
            }

            Messages = newMessages;
                
            // Reads the field just assigned through Messages, so the count matches the new list.
            MessagesCount = messages.Count;

            return messages;
        }
    }
}
