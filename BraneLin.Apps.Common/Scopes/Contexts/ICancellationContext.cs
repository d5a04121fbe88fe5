/*
 * Exposes a cancellation token as part of a context.
 */
#nullable enable
using System.Threading;

namespace BraneLin.Apps.Common.Scopes.Contexts;

public interface ICancellationContext
{
	CancellationToken CancellationToken { get; }
}
