#nullable enable

using Microsoft.Extensions.DependencyInjection;

namespace BraneLin.Apps.Common.Scopes.ScopedServices;

/// <summary>
/// Creates a new DI scope per service; contextAction runs on the scope before the service is
/// resolved, so the service sees the contexts it sets.
/// </summary>
public class ScopedServiceFactory(IServiceProvider serviceProvider) : IScopedServiceFactory
{
    public IScopedService<T> Create<T>(Action<IServiceProvider>? contextAction = null) where T : class
    {
        var scope = serviceProvider.CreateScope();
        try
        {
            contextAction?.Invoke(scope.ServiceProvider);
            return new ScopedService<T>(scope, scope.ServiceProvider.GetRequiredService<T>());
        }
        catch
        {
            scope.Dispose();
            throw;
        }
    }

    /// <summary>
    /// Disposing it disposes the scope and with it the service and its scoped dependencies.
    /// </summary>
    private sealed class ScopedService<T>(IServiceScope scope, T service) : IScopedService<T> where T : class
    {
        public T Service { get; } = service;

        public void Dispose()
        {
            scope.Dispose();
        }
    }
}
