using Microsoft.Extensions.DependencyInjection;

namespace BraneLin.Apps.Common.Scopes.ContextAccessor;

public static class ContextExtensions
{
    /// <summary>
    /// Registers a scoped IContextAccessor&lt;T&gt;, so every scope carries its own context of
    /// type T.
    /// </summary>
    public static IServiceCollection AddContextAccessor<T>(this IServiceCollection services) where T : class
    {
        services.AddScoped<IContextAccessor<T>, ContextAccessor<T>>();
        return services;
    }

    /// <summary>
    /// Sets the context of type T in the scope of this provider. Services resolved from the scope
    /// afterwards see it. Returns the provider, so calls can be chained.
    /// </summary>
    public static IServiceProvider SetContext<T>(this IServiceProvider serviceProvider, T context) where T : class
    {
        serviceProvider.GetRequiredService<IContextAccessor<T>>().Initialize(context);
        return serviceProvider;
    }
}
