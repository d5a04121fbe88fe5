using BraneLin.Apps.Common.Mediator;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace XCalendarApp.Tests;

public class MediatorTests
{
    public class CountWordsRequest : IRequest<int>
    {
        public string Text { get; set; }
    }

    public class CountWordsHandler : IRequestHandler<CountWordsRequest, int>
    {
        public int Handle(CountWordsRequest request) => request.Text.Split(' ', StringSplitOptions.RemoveEmptyEntries).Length;
    }

    public class UnhandledRequest : IRequest<int>
    {
    }

    private static IMediator BuildMediator()
    {
        var services = TestPlatform.CommonServices();
        services.AddRequestHandler<CountWordsRequest, int, CountWordsHandler>();
        return TestPlatform.Start(services).GetRequiredService<IMediator>();
    }

    [Fact]
    public void Send_DispatchesTheRequestToItsRegisteredHandler()
    {
        var mediator = BuildMediator();

        var count = mediator.Send<CountWordsRequest, int>(new CountWordsRequest { Text = "one two  three" });

        Assert.Equal(3, count);
    }

    [Fact]
    public void Send_WithoutARegisteredHandler_Throws()
    {
        var mediator = BuildMediator();

        var ex = Assert.Throws<Exception>(() => mediator.Send<UnhandledRequest, int>(new UnhandledRequest()));
        Assert.Contains(nameof(UnhandledRequest), ex.Message);
    }
}
