#nullable enable

using System;

namespace BraneLin.Apps.Common.Scopes.ScopedServices;

/// <summary>
///		Represents an instance of a service that will be disposed of when finished 
/// </summary>
public interface IScopedService<T> : IDisposable where T : class
{
	/// <summary>
	/// The service instance is only meant to be used until this scope is disposed.
	/// </summary>
	T Service { get; }
}
