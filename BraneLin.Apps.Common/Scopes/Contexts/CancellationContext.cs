/*
 * Carries one cancellation token for everything in a service scope.
 */
namespace BraneLin.Apps.Common.Scopes.Contexts;

public class CancellationContext(CancellationToken cancellationToken) : ICancellationContext
{
    public CancellationToken CancellationToken { get; } = cancellationToken;
}
