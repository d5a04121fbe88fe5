/*
 * Checks that sending a request through the container's mediator, with no handler registered for
 * the request type, throws an exception whose message names that request type.
 */
using BraneLin.Apps.Common.Mediator;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace XCalendarApp.Tests;

public class MediatorTests
{
    public class UnhandledRequest : IRequest<int>
    {
    }

    private static IMediator BuildMediator()
    {
        return TestPlatform.Start(TestPlatform.CommonServices()).GetRequiredService<IMediator>();
    }

    [Fact]
    public void Send_WithoutARegisteredHandler_Throws()
    {
        var mediator = BuildMediator();

        var ex = Assert.Throws<Exception>(() => mediator.Send<UnhandledRequest, int>(new UnhandledRequest()));
        Assert.Contains(nameof(UnhandledRequest), ex.Message);
    }
}
