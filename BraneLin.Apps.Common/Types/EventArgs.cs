/*
 * Event argument base carrying one value that derived types may reassign.
 */
namespace BraneLin.Apps.Common.Types;

public abstract class EventArgs<T> : System.EventArgs
{
    public EventArgs(T initVal)
    {
        Value = initVal;
    }

    public T Value { get; protected set; }
}
