/*
 * Extension methods that register a request handler in the DI container under the handler
 * interface Mediator later resolves. They cover sync and async handlers, with and without a
 * response. Each kind has a singleton and a scoped variant. The type arguments must match those
 * later passed to Mediator.Send or SendAsync, or the lookup finds nothing and Mediator throws. If
 * the same interface is registered twice, GetService returns the last registration.
 */
using Microsoft.Extensions.DependencyInjection;

namespace BraneLin.Apps.Common.Mediator;

public static class Ext
{
    /// <summary>
    /// A singleton handler is built once and shared by every call, even though Mediator resolves it
    /// from a new scope each time. It therefore must not depend on scoped services.
    /// </summary>
    public static IServiceCollection AddRequestHandler<TRequest, 
        TResponse, THandler>(this IServiceCollection services) 
        where TRequest : IRequest<TResponse>
        where THandler : class, IRequestHandler<TRequest, TResponse> =>
        services.AddSingleton<IRequestHandler<TRequest, TResponse>, THandler>();

    /// <summary>
    /// This overload is for requests that return nothing. It registers under
    /// IRequestHandler&lt;TRequest&gt; without a response type.
    /// </summary>
    public static IServiceCollection AddRequestHandler<TRequest, 
        THandler>(this IServiceCollection services) 
        where TRequest : IRequest
        where THandler : class, IRequestHandler<TRequest> =>
        services.AddSingleton<IRequestHandler<TRequest>, THandler>();


    /// <summary>
    /// The request declares IRequest&lt;Task&lt;TResponse&gt;&gt;, but the handler is registered
    /// with the unwrapped TResponse. This is the pair that Mediator.SendAsync&lt;TRequest,
    /// TResponse&gt; looks up.
    /// </summary>
    public static IServiceCollection AddRequestHandlerAsync<TRequest,
            TResponse, THandler>(this IServiceCollection services)
        where TRequest : IRequest<Task<TResponse>>
        where THandler : class, IRequestHandlerAsync<TRequest, TResponse> =>
            services.AddSingleton<IRequestHandlerAsync<TRequest, TResponse>, THandler>();

    public static IServiceCollection AddRequestHandlerAsync<TRequest,
            THandler>(this IServiceCollection services)
        where TRequest : IRequest<Task>
        where THandler : class, IRequestHandlerAsync<TRequest> =>
        services.AddSingleton<IRequestHandlerAsync<TRequest>, THandler>();


    /// <summary>
    /// A scoped handler is built anew for each Mediator call, because Mediator opens a fresh scope
    /// per send. It is disposed along with that scope.
    /// </summary>
    public static IServiceCollection AddScopedRequestHandler<TRequest,
            TResponse, THandler>(this IServiceCollection services)
        where TRequest : IRequest<TResponse>
        where THandler : class, IRequestHandler<TRequest, TResponse> =>
            services.AddScoped<IRequestHandler<TRequest, TResponse>, THandler>();

    public static IServiceCollection AddScopedRequestHandler<TRequest,
            THandler>(this IServiceCollection services)
        where TRequest : IRequest
        where THandler : class, IRequestHandler<TRequest> =>
            services.AddScoped<IRequestHandler<TRequest>, THandler>();


    /// <summary>
    /// These are the scoped forms of the async registrations, resolved by SendAsync within its
    /// per-call scope.
    /// </summary>
    public static IServiceCollection AddScopedRequestHandlerAsync<TRequest,
            TResponse, THandler>(this IServiceCollection services)
        where TRequest : IRequest<Task<TResponse>>
        where THandler : class, IRequestHandlerAsync<TRequest, TResponse> =>
            services.AddScoped<IRequestHandlerAsync<TRequest, TResponse>, THandler>();

    public static IServiceCollection AddScopedRequestHandlerAsync<TRequest,
            THandler>(this IServiceCollection services)
        where TRequest : IRequest<Task>
        where THandler : class, IRequestHandlerAsync<TRequest> =>
            services.AddScoped<IRequestHandlerAsync<TRequest>, THandler>();
}
