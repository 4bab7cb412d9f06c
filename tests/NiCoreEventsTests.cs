/*
 * Shows that ComponentBase delivers an event through the synchronization context that was current
 * when the handler was added while SynchronizeCallbacks is true, and calls the handler directly
 * once it is false.
 */
using System;
using System.Threading;
using NationalInstruments;
using Xunit;

public class NiCoreEventsTests
{
    sealed class CountingContext : SynchronizationContext
    {
        public int Sends;
        /// <summary>
        /// Counts each Send and runs the callback inline, so the count shows how a raise was
        /// delivered.
        /// </summary>
        public override void Send(SendOrPostCallback d, object state) { Sends++; d(state); }
    }

    sealed class Meter : ComponentBase
    {
        static readonly object ReadingKey = new object();
        public event EventHandler Reading { add => AddEventHandler(ReadingKey, value); remove => RemoveEventHandler(ReadingKey, value); }
        public void Measure() => RaiseEvent(ReadingKey, EventArgs.Empty);
    }

    [Fact]
    public void RaisesOnTheSubscribersContextOnlyWhenSynchronized()
    {
        var context = new CountingContext();
        var meter = new Meter();
        object sender = null;
        var previous = SynchronizationContext.Current;
        SynchronizationContext.SetSynchronizationContext(context);
        // The context is current only while subscribing and is restored at once, so later Sends
        // can only come from the context captured then.
        try { meter.Reading += (s, e) => sender = s; }
        finally { SynchronizationContext.SetSynchronizationContext(previous); }

        Assert.True(meter.SynchronizeCallbacks);
        meter.Measure();
        Assert.Same(meter, sender);
        // One Send proves the raise went through the captured context.
        Assert.Equal(1, context.Sends);

        sender = null;
        meter.SynchronizeCallbacks = false;
        meter.Measure();
        Assert.Same(meter, sender);
        // The count stays at 1: with synchronization off, the handler runs without the context.
        Assert.Equal(1, context.Sends);

        meter.Dispose();
        Assert.Throws<ObjectDisposedException>(() => meter.SynchronizeCallbacks = true);
    }
}
