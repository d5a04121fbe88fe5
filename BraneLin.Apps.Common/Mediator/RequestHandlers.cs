/*
 * Declares one handler interface for each request shape, each matching a Send or SendAsync
 * overload by its request constraint.
 */
#nullable enable

using System.Threading;
using System.Threading.Tasks;

namespace BraneLin.Apps.Common.Mediator;

/// <summary>
/// Async handlers receive the caller's cancellation token.
/// </summary>
public interface IRequestHandlerAsync<in TRequest> where TRequest : IRequest<Task>
{
	Task Handle(TRequest request, CancellationToken cancellationToken);
}

public interface IRequestHandlerAsync<in TRequest, TResponse> where TRequest : IRequest<Task<TResponse>>
{
	Task<TResponse> Handle(TRequest request, CancellationToken cancellationToken);
}

public interface IRequestHandler<in TRequest> where TRequest : IRequest
{
	void Handle(TRequest request);
}

public interface IRequestHandler<in TRequest, TResponse> where TRequest : IRequest<TResponse>
{
	TResponse Handle(TRequest request);
}
