/*
 * Wraps a subscription failure, putting a fixed prefix before the inner exception's message and
 * keeping the original as InnerException.
 */
using System;

namespace XCalendarApp.Common.CalendarPushNotifications
{
    public class SubscribeException : Exception
    {
        public SubscribeException(Exception innerException) : base(GetMessage(innerException), innerException)
        { }

        /// <summary>
        /// Runs before the base constructor; a null innerException throws NullReferenceException
        /// here.
        /// </summary>
        private static string GetMessage(Exception innerException)
        {
            return "Fout bij Subscribing: " + innerException.Message;
        }
    }
}
