// Stand-in for Android's UI thread (the main Looper): one dedicated thread with a work queue and its own
// SynchronizationContext, so Device.BeginInvokeOnMainThread, Device.StartTimer and async continuations all
// run on it. An exception thrown by a work item goes to TextScreen.OnCrash.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Xamarin.Forms.Platform.Android;

internal static class MainThread
{
    static readonly object Gate = new object();
    static readonly Queue<(Action Work, bool Quiet)> Queue = new Queue<(Action, bool)>();
    static readonly Stopwatch Clock = Stopwatch.StartNew();
    static Thread thread;
    static bool running;      // a work item is executing
    static long lastWorkMs;   // when (non-quiet) work was last queued or finished
    static long stamp;        // counts (non-quiet) work queued

    public static readonly SynchronizationContext Context = new MainSynchronizationContext();

    public static bool IsCurrent => Thread.CurrentThread == thread;

    public static void Start()
    {
        lock (Gate)
        {
            if (thread != null) return;
            thread = new Thread(Loop) { Name = "main", IsBackground = true };
            thread.Start();
        }
    }

    /// <summary>Queues work. Quiet work (the text screen's own checks) does not count as activity.</summary>
    public static void Post(Action action, bool quiet = false)
    {
        lock (Gate)
        {
            Queue.Enqueue((action, quiet));
            if (!quiet) { lastWorkMs = Clock.ElapsedMilliseconds; stamp++; }
            Monitor.PulseAll(Gate);
        }
    }

    /// <summary>Runs f on the main thread (inline when already there) and waits; rethrows its exception.</summary>
    public static T Invoke<T>(Func<T> f, bool quiet = false)
    {
        if (IsCurrent) return f();
        T result = default(T);
        ExceptionDispatchInfo error = null;
        using (var done = new ManualResetEventSlim())
        {
            Post(() =>
            {
                try { result = f(); }
                catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                finally { done.Set(); }
            }, quiet);
            done.Wait();
        }
        error?.Throw();
        return result;
    }

    /// <summary>True when nothing is queued or running; also the ms since the last work and the work stamp.</summary>
    public static bool IsIdle(out long quietMs, out long workStamp)
    {
        lock (Gate)
        {
            quietMs = Clock.ElapsedMilliseconds - lastWorkMs;
            workStamp = stamp;
            return Queue.Count == 0 && !running;
        }
    }

    static void Loop()
    {
        while (true)
        {
            (Action Work, bool Quiet) item;
            lock (Gate)
            {
                while (Queue.Count == 0) Monitor.Wait(Gate);
                item = Queue.Dequeue();
                running = true;
            }
            SynchronizationContext.SetSynchronizationContext(Context);
            try { item.Work(); }
            catch (Exception e)
            {
                try { TextScreen.OnCrash?.Invoke(e); }
                catch (Exception inner) { Console.Error.WriteLine("crash handler failed: " + inner); }
            }
            lock (Gate)
            {
                running = false;
                if (!item.Quiet) lastWorkMs = Clock.ElapsedMilliseconds;
            }
        }
    }

    /// <summary>Post queues on the main thread; Send runs inline there, or queues and waits.</summary>
    sealed class MainSynchronizationContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state) => MainThread.Post(() => d(state));
        public override void Send(SendOrPostCallback d, object state) => Invoke<object>(() => { d(state); return null; });
        public override SynchronizationContext CreateCopy() => this;
    }
}
