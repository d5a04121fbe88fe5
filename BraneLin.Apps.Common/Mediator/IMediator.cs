/*
 * Declares a mediator that hands a request object to its handler, synchronously or as a task, with
 * or without a result.
 */
#nullable disable
using System.Threading;
using System.Threading.Tasks;

namespace BraneLin.Apps.Common.Mediator;
public interface IMediator
{
	TResponse Send<TRequest, TResponse>(TRequest request) where TRequest : IRequest<TResponse>;
	void Send<TRequest>(TRequest request) where TRequest : IRequest;
	/// <summary>
	/// Requests here declare a task as their response type.
	/// </summary>
	Task<TResponse> SendAsync<TRequest, TResponse>(TRequest request, CancellationToken cancellationToken = default)
		where TRequest : IRequest<Task<TResponse>>;
	Task SendAsync<TRequest>(TRequest request, CancellationToken cancellationToken = default)
		where TRequest : IRequest<Task>;
}
