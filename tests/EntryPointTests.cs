/*
 * Stands in for the till so the plugin can be started, driven and stopped in tests. The class
 * implements the till's log, operation and notification interfaces, and its constructor points
 * PluginContext at itself, so every line the plugin writes to the till's log lands in tillLog and
 * orders arrive through the Subject. Each test builds an EntryPoint, pushes orders or plants
 * failures, disposes it and then compares tillLog line by line. xunit makes a new instance for
 * each test, so tillLog, orders and hostTerminal start fresh every time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.InteropServices;
using Plugin;
using Plugin.Extensions;
using Resto.Front.Api;
using Serilog;
using Serilog.Events;
using Xunit;

/// <summary>
/// Fakes the till's side. PluginContext and Serilog's Log are static, so these tests stay in one
/// class, which xunit runs one at a time.
/// </summary>
public class EntryPointTests : ILog, IOperationService, INotificationService
{
    private readonly List<string> tillLog = new List<string>();
    private readonly Subject<Order> orders = new Subject<Order>();
    /// <summary>
    /// A field rather than a fixed method body, so a test can swap in a throwing delegate, as
    /// FailureAtStartIsLoggedAndNotThrown does, before EntryPoint asks for the terminal.
    /// </summary>
    private Func<Terminal> hostTerminal = () => new Terminal { Id = Guid.NewGuid(), Name = "Till 1" };

    public EntryPointTests()
    {
        PluginContext.Log = this;
        PluginContext.Operations = this;
        PluginContext.Notifications = this;
        // This is only the default feed, because OrderChanged has a setter. A test may replace it
        // before constructing EntryPoint so that the plugin subscribes to a different observable.
        OrderChanged = orders;
    }

    public IObservable<Order> OrderChanged { get; set; }

    public Terminal GetHostTerminal() => hostTerminal();

    public Restaurant GetHostRestaurant() => new Restaurant { Name = "Cafe", DepartmentCode = "D1" };

    void ILog.Error(string message) => tillLog.Add("Error: " + message);

    void ILog.Error(string message, Exception exception) => tillLog.Add($"Error: {message} ({exception.GetType().Name})");

    void ILog.Info(string message) => tillLog.Add("Info: " + message);

    void ILog.Warn(string message) => tillLog.Add("Warn: " + message);

    private static Order Closed(int number) => new Order { Number = number, ResultSum = 150, Status = OrderStatus.Closed };

    [Fact]
    public void StartsHandlesClosedOrdersAndStops()
    {
        var plugin = new EntryPoint();
        // Order 6 is not Closed, so the Where filter in Plugin.Run drops it, and the expected list
        // has no line for it. Order 8 comes after Dispose, and it is expected to leave no line
        // either.
        orders.OnNext(new Order { Number = 6, ResultSum = 90, Status = OrderStatus.New });
        orders.OnNext(Closed(7));
        plugin.Dispose();
        orders.OnNext(Closed(8));

        // The order of these lines is part of the check: the loyalty part's stop line must come
        // before the plugin's own "Plugin stopped." line.
        Assert.Equal(new[]
        {
            "Info: Loyalty part iiko-sailplay started: dev 1.6.20",
            "Info: Order 7 closed, sum 150",
            "Info: Loyalty part stopped",
            "Info: Plugin stopped."
        }, tillLog);
    }

    [Fact]
    public void OrderClosedAfterStopIsNotHandled()
    {
        using (new EntryPoint())
        {
            // Stop clears the running flag while the subscription is still live. Order 7 therefore
            // still reaches OnOrderClosed, but the handler returns before it logs anything.
            SailPlayPlugin.Plugin.Stop();
            orders.OnNext(Closed(7));
        }

        Assert.DoesNotContain(tillLog, line => line.Contains("Order 7"));
    }

    [Fact]
    public void FailureAtStartIsLoggedAndNotThrown()
    {
        // The test expects the exception to be logged as the first till line, with its message and
        // type name. It also expects disposal to finish with the stop line instead of throwing.
        hostTerminal = () => throw new InvalidOperationException("no terminal");

        new EntryPoint().Dispose();

        Assert.Equal("Error: no terminal (InvalidOperationException)", tillLog.First());
        Assert.Equal("Info: Plugin stopped.", tillLog.Last());
    }

    [Theory]
    [InlineData(typeof(InvalidOperationException), true)]
    [InlineData(typeof(InvalidComObjectException), false)]
    public void FailingReleaseIsLoggedUnlessAlreadyDisposed(Type failure, bool logged)
    {
        // The subscription works normally, but disposing it throws the given exception type with
        // the message "release failed", so the failure occurs during EntryPoint.Dispose. The
        // InvalidOperationException case expects an error line and the InvalidComObjectException
        // case expects none. Both cases expect "Plugin stopped." last.
        OrderChanged = Observable.Create<Order>(observer =>
            Disposable.Create(() => throw (Exception)Activator.CreateInstance(failure, "release failed")));

        new EntryPoint().Dispose();

        Assert.Equal(logged, tillLog.Contains($"Error: release failed ({failure.Name})"));
        Assert.Equal("Info: Plugin stopped.", tillLog.Last());
    }

    [Fact]
    public void IikoSinkMapsLevelsOntoTheTillLog()
    {
        // Verbose is the minimum level, so every level reaches IikoSink. The using block disposes
        // the logger before the assertion runs.
        using (var logger = new LoggerConfiguration().MinimumLevel.Verbose().WriteTo.IikoSink().CreateLogger())
        {
            foreach (LogEventLevel level in Enum.GetValues(typeof(LogEventLevel)))
            {
                logger.Write(level, new InvalidOperationException(), level.ToString());
            }

            logger.Error("no exception");
        }

        // Enum.GetValues yields the levels from Verbose to Fatal, so the lines follow that order.
        // Verbose and Debug map to Warn, Information maps to Info, and Error and Fatal map to
        // Error followed by the exception's type name. The last line shows that an error without
        // an exception gets no parenthesis.
        Assert.Equal(new[]
        {
            "Warn: Verbose", "Warn: Debug", "Info: Information", "Warn: Warning",
            "Error: Error (InvalidOperationException)", "Error: Fatal (InvalidOperationException)", "Error: no exception"
        }, tillLog);
    }
}
