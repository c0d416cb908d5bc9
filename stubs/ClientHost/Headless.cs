// Stands in for MAUI's platform (Android, iOS, Windows), which cannot run here: boots the app with
// no screen, runs its UI work on one pumped loop, answers its alerts, and drives and reads its pages.
using System.Collections;
using System.Collections.Concurrent;
using System.Text;
using Microsoft.Maui.Animations;
using Microsoft.Maui.Dispatching;

namespace ClientHost;

/// <summary>The UI thread: work posted by awaits and the dispatcher runs when Settle pumps it.</summary>
public sealed class UiLoop : SynchronizationContext
{
    readonly BlockingCollection<(SendOrPostCallback, object?)> _queue = new();
    int _ops;
    public readonly List<string> Errors = new();
    public static readonly UiLoop Instance = new();

    public override void Post(SendOrPostCallback d, object? state) => _queue.Add((d, state));
    public override void Send(SendOrPostCallback d, object? state) => d(state);
    public override void OperationStarted() => Interlocked.Increment(ref _ops);
    public override void OperationCompleted() => Interlocked.Decrement(ref _ops);
    public override SynchronizationContext CreateCopy() => this;

    /// <summary>Runs the action on the loop, then pumps until no async handler is left running but
    /// those waiting for an open popup (or nothing has happened for 5 s).</summary>
    public void Run(Action action, Func<int> waiting)
    {
        var old = Current;
        SetSynchronizationContext(this);
        try
        {
            Invoke(_ => action(), null);
            var quiet = DateTime.UtcNow;
            while (true)
            {
                if (_queue.TryTake(out var work, 10)) { Invoke(work.Item1, work.Item2); quiet = DateTime.UtcNow; continue; }
                var idle = DateTime.UtcNow - quiet;
                if (_ops <= waiting() && idle.TotalMilliseconds > 30 || idle.TotalSeconds > 5) break;
            }
        }
        finally { SetSynchronizationContext(old); }
    }

    void Invoke(SendOrPostCallback d, object? state)
    {
        try { d(state); }
        catch (Exception e) { Errors.Add(e.GetType().Name + ": " + e.Message); }
    }
}

sealed class LoopDispatcher : IDispatcher, IDispatcherProvider
{
    public bool IsDispatchRequired => false;
    public bool Dispatch(Action action) { UiLoop.Instance.Post(_ => action(), null); return true; }
    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Task.Delay(delay).ContinueWith(_ => Dispatch(action));
        return true;
    }
    public IDispatcherTimer CreateTimer() => throw new NotSupportedException();
    public IDispatcher GetForCurrentThread() => this;
}

/// <summary>Animations finish at once: the system ticker is off.</summary>
sealed class NoTicker : ITicker
{
    public bool IsRunning { get; private set; }
    public bool SystemEnabled => false;
    public int MaxFps { get; set; } = 60;
    public Action? Fire { get; set; }
    public void Start() => IsRunning = true;
    public void Stop() => IsRunning = false;
}

/// <summary>A platform view that draws nothing; it only gives the element the app's services.</summary>
sealed class NullHandler : IViewHandler
{
    IElement? _element;
    public NullHandler(IMauiContext context) => MauiContext = context;
    public IMauiContext? MauiContext { get; private set; }
    public object? PlatformView => null;
    public IView? VirtualView => _element as IView;
    IElement? IElementHandler.VirtualView => _element;
    public bool HasContainer { get; set; }
    public object? ContainerView => null;
    public void SetMauiContext(IMauiContext context) => MauiContext = context;
    public void SetVirtualView(IElement view) => _element = view;
    public void UpdateValue(string property) { }
    public void Invoke(string command, object? args) { }
    public void DisconnectHandler() => _element = null;
    public Size GetDesiredSize(double w, double h) => Size.Zero;
    public void PlatformArrange(Rect frame) { }
}
