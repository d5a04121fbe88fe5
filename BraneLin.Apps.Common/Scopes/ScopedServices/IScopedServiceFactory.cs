#nullable enable

using System;

namespace BraneLin.Apps.Common.Scopes.ScopedServices;

/// <summary>
///		Provides for retrieving services in their own scope
/// </summary>
public interface IScopedServiceFactory
{
	/// <summary>
	///		Create a scoped service
	/// </summary>
	/// <typeparam name="T">	The type of the service to create	</typeparam>
	/// <param name="contextAction">	An optional action where the service provider can be initialized with a context	</param>
	IScopedService<T> Create<T>(Action<IServiceProvider>? contextAction = null) where T : class;
}
