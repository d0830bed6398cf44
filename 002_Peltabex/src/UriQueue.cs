/*
 * Holds incoming URIs until the launch phase that can handle them. Capture offers a URI to the
 * registered handlers in registration order, and the first handler whose test accepts it queues
 * it. ProcessPhase later runs, in arrival order, the queued URIs of every handler registered for
 * that phase, while Reset discards them all without running them.
 */
using Serilog;
using System;
using System.Collections.Generic;

namespace Peltabex
{
    public class UriQueue
    {
        /// <summary>
        /// Each handler owns its own queue, so a URI never moves between handlers.
        /// </summary>
        class UriHandler
        {
            private Queue<Uri> _queue = new Queue<Uri>();

            public LaunchActionPhase Phase { get; set; }
            public Func<Uri, bool> TestAction { get; set; }
            public Action<Uri> PerformAction { get; set; }

            public bool Capture(Uri uri)
            {
                if (TestAction(uri))
                {
                    _queue.Enqueue(uri);
                    return true;
                }

                return false;
            }

            public void ProcessQueue()
            {
                // The queue is emptied as it runs, so processing the same phase twice does not
                // repeat a URI.
                while (_queue.Count > 0)
                {
                    var uri = _queue.Dequeue();
                    Log.Information("Processing Uri {Uri}", uri);
                    PerformAction(uri);
                }
            }

            public void ClearQueue()
            {
                _queue.Clear();
            }
        }

        List<UriHandler> Handlers { get; } = new List<UriHandler>();

        public void RegisterHandler(LaunchActionPhase phase, Func<Uri, bool> testAction, Action<Uri> performAction)
        {
            Handlers.Add(new UriHandler()
            {
                Phase = phase,
                TestAction = testAction,
                PerformAction = performAction
            });
        }

        public void Reset()
        {
            foreach (var handler in Handlers)
            {
                handler.ClearQueue();
            }
        }

        public void ProcessPhase(LaunchActionPhase phase)
        {
            Log.Information("Process uri queue for phase {Phase}", phase);
            foreach (var handler in Handlers)
            {
                if (handler.Phase == phase)
                {
                    Log.Information("Process uri queue for {Handler}", handler);
                    handler.ProcessQueue();
                }
            }
        }

        /// <summary>
        /// Returns false when no handler accepts the URI, in which case nothing is queued.
        /// </summary>
        public bool Capture(Uri uri)
        {
            foreach (var handler in Handlers)
            {
                if (handler.Capture(uri))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
