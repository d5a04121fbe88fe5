/*
 * Abstract event-argument base carrying one typed Value, set at construction and writable
 * afterwards only by subclasses.
 */
using System;

namespace XCalendarApp.Common.Events
{
    public abstract class EventArgs<T> : EventArgs
    {
        public T Value { get; protected set; }

        public EventArgs(T initVal)
        {
            this.Value = initVal;
        }
    }
}
