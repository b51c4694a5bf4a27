// Stands in for the phone's main (UI) thread: the MAUI dispatcher and the SynchronizationContext, one queue pumped by the host's thread.
using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace XOHost;

class UiQueue : SynchronizationContext, IDispatcher, IDispatcherProvider
{
    readonly BlockingCollection<Action> queue = new();
    public readonly int ThreadId = Environment.CurrentManagedThreadId;

    public bool IsDispatchRequired => Environment.CurrentManagedThreadId != ThreadId;
    public bool Dispatch(Action action) { queue.Add(action); return true; }
    public bool DispatchDelayed(TimeSpan delay, Action action) { Task.Delay(delay).ContinueWith(_ => Dispatch(action)); return true; }
    public IDispatcherTimer CreateTimer() => new UiTimer(this);
    public IDispatcher GetForCurrentThread() => this;

    public override void Post(SendOrPostCallback d, object state) => Dispatch(() => d(state));
    public override void Send(SendOrPostCallback d, object state)
    {
        if (!IsDispatchRequired) { d(state); return; }
        var done = new ManualResetEventSlim();
        Dispatch(() => { try { d(state); } finally { done.Set(); } });
        done.Wait();
    }
    public override SynchronizationContext CreateCopy() => this;

    // Runs one queued item, waiting up to timeoutMs for one; an exception the app leaves unhandled is printed, as a crash log would show it.
    public bool RunOne(int timeoutMs)
    {
        if (!queue.TryTake(out var action, timeoutMs)) return false;
        try { action(); }
        catch (Exception e) { Console.WriteLine($"[error] {e.GetType().Name}: {e.Message}"); }
        return true;
    }

    // Runs queued work until none has come for quietMs, or until maxMs have passed.
    public void Pump(int quietMs, int maxMs)
    {
        var end = Environment.TickCount64 + maxMs;
        var last = Environment.TickCount64;
        while (Environment.TickCount64 < end)
        {
            if (RunOne(20)) last = Environment.TickCount64;
            else if (Environment.TickCount64 - last >= quietMs) break;
        }
    }
}

class UiTimer(UiQueue queue) : IDispatcherTimer
{
    Timer timer;
    public TimeSpan Interval { get; set; }
    public bool IsRepeating { get; set; } = true;
    public bool IsRunning => timer != null;
    public event EventHandler Tick;

    public void Start()
    {
        Stop();
        timer = new Timer(_ => queue.Dispatch(() =>
        {
            if (timer == null) return;
            if (!IsRepeating) Stop();
            Tick?.Invoke(this, EventArgs.Empty);
        }), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
    }

    public void Stop() { timer?.Dispose(); timer = null; }
}
