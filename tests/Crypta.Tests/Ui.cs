using System.Collections.Concurrent;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Crypta.Tests;

/// <summary>
/// Runs an action as the UI thread would, then every continuation it posts, until the async void
/// methods that it started (commands, navigation) have ended. Their exceptions fail the test.
/// </summary>
sealed class Ui : SynchronizationContext
{
    readonly BlockingCollection<(SendOrPostCallback Callback, object State)> queue = new();
    int operations;

    public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));

    public override void OperationStarted() => Interlocked.Increment(ref operations);

    public override void OperationCompleted()
    {
        if (Interlocked.Decrement(ref operations) == 0)
            queue.Add((_ => { }, null));
    }

    public static void Run(Action action)
    {
        var previous = Current;
        var ui = new Ui();
        SetSynchronizationContext(ui);
        try
        {
            ui.OperationStarted();
            action();
            ui.OperationCompleted();
            while (Volatile.Read(ref ui.operations) > 0 || ui.queue.Count > 0)
            {
                if (!ui.queue.TryTake(out var item, TimeSpan.FromSeconds(30)))
                    throw new TimeoutException("The UI work did not end.");
                item.Callback(item.State);
            }
        }
        finally
        {
            SetSynchronizationContext(previous);
        }
    }
}
