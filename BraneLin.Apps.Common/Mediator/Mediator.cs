/*
 * Dispatches a request to its registered handler. Each send opens a DI scope, resolves the handler
 * interface for the request type and throws when none is registered. It then runs the handler and
 * disposes the scope once the handler has finished. The four methods mirror the four registration
 * shapes in Ext, with the async ones awaiting the handler's task.
 */
using System;
using Microsoft.Extensions.DependencyInjection;

namespace BraneLin.Apps.Common.Mediator;

internal class Mediator(IServiceProvider serviceProvider) : IMediator
{
    public TResponse Send<TRequest,
        TResponse>(TRequest request)
        where TRequest : IRequest<TResponse>
    {
        // The scope lives until the method returns, so scoped handlers and their disposable
        // dependencies are released after each call. Anything the result references from those
        // services may already be disposed.
        using var scope = serviceProvider.CreateScope();

        var handler = scope.ServiceProvider
            .GetService<IRequestHandler<TRequest, TResponse>>();

        if (handler == null)
        {
            // A plain Exception naming the request type is thrown when no registration matches the
            // exact generic pair.
            throw new Exception($"No RequestHandler defined for: {typeof(TRequest)}");
        }

        return handler.Handle(request);
    }

    public void Send<TRequest>(TRequest request)
        where TRequest : IRequest
    {
        using var scope = serviceProvider.CreateScope();

        var handler = scope.ServiceProvider
            .GetService<IRequestHandler<TRequest>>();

        if (handler == null)
        {
            throw new Exception($"No RequestHandler defined for: {typeof(TRequest)}");
        }

        handler.Handle(request);
    }

    /// <summary>
    /// TRequest must be IRequest&lt;Task&lt;TResponse&gt;&gt;, matching AddRequestHandlerAsync with
    /// TResponse unwrapped.
    /// </summary>
    public async Task<TResponse> SendAsync<TRequest, TResponse>(TRequest request, 
        CancellationToken cancellationToken = default)
        where TRequest : IRequest<Task<TResponse>>
    {
        using var scope = serviceProvider.CreateScope();

        var handler = scope.ServiceProvider
            .GetService<IRequestHandlerAsync<TRequest, TResponse>>();
        
        if (handler == null)
        {
            throw new Exception($"No RequestHandler defined for: {typeof(TRequest)}");
        }

        // Awaiting here, rather than returning the task, keeps the using scope alive until the
        // handler completes. Otherwise its scoped services would be disposed mid-call.
        return await handler.Handle(request, cancellationToken);    
    }

    public async Task SendAsync<TRequest>(TRequest request, 
        CancellationToken cancellationToken = default)
        where TRequest : IRequest<Task>
    {
        using var scope = serviceProvider.CreateScope();

        var handler = scope.ServiceProvider
            .GetService<IRequestHandlerAsync<TRequest>>();

        if (handler == null)
        {
            throw new Exception($"No RequestHandler defined for: {typeof(TRequest)}");
        }

        await handler.Handle(request, cancellationToken);     
    }
}
