// Stand-in for Silverlight 4's System.Windows.Threading: a UI dispatcher pumped by the host (headless).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace System.Windows.Threading
{
    public sealed class DispatcherOperation
    {
        internal DispatcherOperation() { }
    }

    public sealed class Dispatcher
    {
        private static Dispatcher ui = new Dispatcher();
        private readonly Queue<Action> queue = new Queue<Action>();
        private readonly List<DispatcherTimer> timers = new List<DispatcherTimer>();
        private readonly Stopwatch clock = Stopwatch.StartNew();

        internal static Dispatcher Ui { get { return ui; } }
        internal static void Reset() { ui = new Dispatcher(); }
        internal TimeSpan Now { get { return clock.Elapsed; } }

        /// <summary>
        /// Actions are only queued here and run when the host calls RunOnce. Silverlight's UI
        /// thread drains the queue on its own. Timers in this stub likewise tick only inside
        /// RunOnce.
        /// </summary>
        public DispatcherOperation BeginInvoke(Action a)
        {
            lock (queue) queue.Enqueue(a);
            return new DispatcherOperation();
        }

        internal void AddTimer(DispatcherTimer t) { lock (queue) if (!timers.Contains(t)) timers.Add(t); }
        internal void RemoveTimer(DispatcherTimer t) { lock (queue) timers.Remove(t); }

        internal bool RunOnce()
        {
            SynchronizationContext old = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(this));
            try
            {
                bool any = false;
                int n;
                lock (queue) n = queue.Count;
                for (int i = 0; i < n; i++)
                {
                    Action a;
                    lock (queue) a = queue.Dequeue();
                    Guard(a);
                    any = true;
                }
                List<DispatcherTimer> due;
                lock (queue) due = timers.FindAll(t => t.due <= Now);
                foreach (DispatcherTimer t in due)
                {
                    if (!t.IsEnabled) continue;
                    t.due = Now + (t.Interval > TimeSpan.Zero ? t.Interval : TimeSpan.FromMilliseconds(1));
                    Guard(t.RaiseTick);
                    any = true;
                }
                return any;
            }
            finally { SynchronizationContext.SetSynchronizationContext(old); }
        }

        internal static void Guard(Action a)
        {
            try { a(); }
            catch (Exception ex)
            {
                Exception inner = ex is System.Reflection.TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                if (Application.Current == null || !Application.Current.RaiseUnhandled(inner)) throw;
            }
        }
    }

    public sealed class DispatcherSynchronizationContext : SynchronizationContext
    {
        private readonly Dispatcher dispatcher;
        public DispatcherSynchronizationContext(Dispatcher dispatcher) { this.dispatcher = dispatcher; }
        public override void Post(SendOrPostCallback d, object state) { dispatcher.BeginInvoke(() => d(state)); }
        public override void Send(SendOrPostCallback d, object state) { d(state); }
        public override SynchronizationContext CreateCopy() { return new DispatcherSynchronizationContext(dispatcher); }
    }

    public class DispatcherTimer
    {
        internal TimeSpan due;
        private Dispatcher dispatcher;

        public TimeSpan Interval { get; set; }
        public bool IsEnabled { get; private set; }
        public event EventHandler Tick;

        public void Start()
        {
            dispatcher = Dispatcher.Ui;
            IsEnabled = true;
            due = dispatcher.Now + Interval;
            dispatcher.AddTimer(this);
        }

        public void Stop()
        {
            IsEnabled = false;
            if (dispatcher != null) dispatcher.RemoveTimer(this);
        }

        internal void RaiseTick() { if (Tick != null) Tick(this, EventArgs.Empty); }
    }
}
