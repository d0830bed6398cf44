// Stand-in for Android's UI thread (its Looper and Handler): one thread running posted work in order, with a
// SynchronizationContext so that `await` in page code resumes on it.
using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace AndroidStandIn
{
    internal sealed class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<(Action work, bool counts)> queue = new BlockingCollection<(Action, bool)>();
        readonly Thread thread;

        // How many pieces of app work have run; the screen is checked again when this moves.
        public long Ticks;
        public Action Idle;

        public MainLoop()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        public void Enqueue(Action work, bool counts = true)
        {
            try { queue.Add((work, counts)); }
            catch (InvalidOperationException) { }   // the loop has stopped
        }

        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

        public override SynchronizationContext CreateCopy() => this;

        // Runs the work on the loop and waits for it.
        public void Invoke(Action work)
        {
            if (IsCurrent) { work(); return; }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Enqueue(() => { try { work(); } catch (Exception e) { error = e; } finally { done.Set(); } });
                done.Wait();
            }
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        public void Stop() => queue.CompleteAdding();

        // Starts a one-shot timer whose callback runs on the loop.
        public void After(TimeSpan delay, Action work, bool counts = true)
        {
            Timer timer = null;
            timer = new Timer(_ => { lock (timers) timers.Remove(timer); timer.Dispose(); Enqueue(work, counts); });
            lock (timers) timers.Add(timer);   // kept alive until it fires
            timer.Change(delay, Timeout.InfiniteTimeSpan);
        }

        static readonly System.Collections.Generic.HashSet<Timer> timers = new System.Collections.Generic.HashSet<Timer>();

        void Run()
        {
            SetSynchronizationContext(this);
            foreach (var (work, counts) in queue.GetConsumingEnumerable())
            {
                if (counts) Ticks++;
                Guard(work);
                if (queue.Count == 0 && Idle != null) Guard(Idle);
            }
        }

        static void Guard(Action work)
        {
            try { work(); }
            catch (Exception e) { Report(e); }
        }

        static readonly System.Collections.Generic.HashSet<string> reported = new System.Collections.Generic.HashSet<string>();

        // An exception the app did not handle (a phone would show the crash): told once on stderr.
        public static void Report(Exception e)
        {
            lock (reported)
                if (reported.Add(e.GetType() + e.Message + e.StackTrace?.Split('\n')[0])) Console.Error.WriteLine("Unhandled exception on the main loop: " + e);
        }
    }
}
