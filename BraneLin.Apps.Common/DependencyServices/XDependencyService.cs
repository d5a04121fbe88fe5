/*
 * Holds one process-wide service provider: Build turns a service collection into it, and Get and
 * GetOptional resolve from it, so Build must run before either.
 */
using Microsoft.Extensions.DependencyInjection;

namespace BraneLin.Apps.Common.DependencyServices;

public class XDependencyService
{
    internal static IServiceProvider _serviceProvider { get; private set; } = default!;

    public static bool IsInitialized
    {
        get { return _serviceProvider != null; }
    }

    public static T Get<T>() where T : class
    {
        return _serviceProvider.GetRequiredService<T>();
    }

    public static T? GetOptional<T>() where T : class
    {
        // Returns null when the type is not registered, where Get throws instead.
        return _serviceProvider.GetService<T>();
    }

    public static void Build(IServiceCollection serviceCollection)
    {
        _serviceProvider = serviceCollection.BuildServiceProvider();
    }
}
