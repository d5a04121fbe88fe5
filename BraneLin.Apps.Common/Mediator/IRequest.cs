namespace BraneLin.Apps.Common.Mediator;

/// <summary>
/// Marks a request that returns nothing; its handler is an IRequestHandler&lt;TRequest&gt;.
/// </summary>
public interface IRequest
{
}

/// <summary>
/// Marks a request whose handler returns TResponse (a Task for the async handlers).
/// </summary>
public interface IRequest<TResponse>
{
}
