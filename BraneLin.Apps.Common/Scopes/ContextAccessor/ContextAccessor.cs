namespace BraneLin.Apps.Common.Scopes.ContextAccessor;

/// <summary>
/// Holds one context per service scope; registered scoped by AddContextAccessor.
/// </summary>
public class ContextAccessor<T> : IContextAccessor<T> where T : class
{
    /// <summary>
    /// Null until Initialize is called in this scope.
    /// </summary>
    public T Value { get; private set; }

    public void Initialize(T context)
    {
        Value = context;
    }
}
