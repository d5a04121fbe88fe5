/*
 * Collects messages from every registered checker and caches the merged list, exposing it and its
 * count as bindable properties on one shared instance. GetMessages runs under an async lock, so
 * only one gathering pass runs at a time. Without refresh, it returns the cached list once one
 * exists. The checker list has its own monitor lock, so AddChecker can run while a pass is in
 * progress.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using XCalendarApp.Common.Locking;
using XCalendarApp.Common.Messages;
using XCalendarApp.Native.ViewModels.Common;

namespace XCalendarApp.Native.ViewModels.AppMessages
{
    public class ApplicationMessages : BindableBase
    {
        public static ApplicationMessages Instance { get; } = new ApplicationMessages();

        List<IApplicationMessage> messages;

        public List<IApplicationMessage> Messages
        {
            get
            {
                return messages;
            }
            set
            {
                SetProperty(ref messages, value);
            }
        }

        int messagesCount;
        public int MessagesCount
        {
            get
            {
                return messagesCount;
            }
            set
            {
                SetProperty(ref messagesCount, value);
            }
        }

        /// <summary>
        /// Serializes GetMessages. A caller that arrives during a pass waits for it, then gets the
        /// fresh cache unless it asked for refresh.
        /// </summary>
        AsyncLock _lock = new AsyncLock();

        List<IApplicationMessageChecker> messageCheckers = new List<IApplicationMessageChecker>();

        private ApplicationMessages()
        {

        }

        /// <summary>
        /// Adds a message checker which will check the application for some kind of messages that need
        /// to be shown to the user.
        /// </summary>
        public void AddChecker(IApplicationMessageChecker messageChecker)
        {
            lock (messageCheckers)
            {
                messageCheckers.Add(messageChecker);
            }
        }

        public async Task<List<IApplicationMessage>> GetMessages(bool refresh = false)
        {
            using (await _lock.LockAsync())
            {
                if(!refresh && messages != null)
                {
                    return messages;
                }

                List<IApplicationMessage> newMessages = new List<IApplicationMessage>();

                IApplicationMessageChecker[] checkers;
                lock (messageCheckers)
                {
                    // The list is copied to an array because C# forbids await inside a lock
                    // statement, and the copy lets checkers be added mid-pass.
                    checkers = messageCheckers.ToArray();
                }
                foreach(IApplicationMessageChecker c in checkers)
                {
                    // Checkers are awaited one after another in registration order. If one throws,
                    // the exception leaves the method before Messages is reassigned, so the
                    // previous cache stays.
                    List<IApplicationMessage> incoming_messages = await c.GetMessages();
                    newMessages.AddRange(incoming_messages);
                }

                Messages = newMessages;
                // The count is read from the field just set. For example, checkers returning 2 and
                // 3 messages give a list of 5 and a count of 5.
                MessagesCount = messages.Count;
                return messages;
            }
        }
        


    }
}
