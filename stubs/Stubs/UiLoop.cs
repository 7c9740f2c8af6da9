// Stand-in for the phone's UI thread: a queue of work, timers and a SynchronizationContext,
// run by whoever drives the phone (the host or a test) for as long as it lets time pass.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace Stubs
{
    public static class UiLoop
    {
        class Timer
        {
            public double Due;
            public Action Action;
            public bool Settle;
        }

        static readonly object gate = new object();
        static readonly Queue<Action> queue = new Queue<Action>();
        static readonly List<Timer> timers = new List<Timer>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static readonly AutoResetEvent wake = new AutoResetEvent(false);

        static double Now => clock.Elapsed.TotalSeconds;

        class Context : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => UiLoop.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => d(state);
        }

        /// <summary>Makes the calling thread the UI thread and forgets all pending work.</summary>
        public static void Reset()
        {
            lock (gate) { queue.Clear(); timers.Clear(); }
            SynchronizationContext.SetSynchronizationContext(new Context());
        }

        public static void Post(Action action)
        {
            lock (gate) queue.Enqueue(action);
            wake.Set();
        }

        /// <summary>Runs the action once after the delay; a settling timer is one the phone waits for after a command.</summary>
        public static void After(double seconds, Action action, bool settle = false) => At(Now + seconds, action, settle);

        static void At(double due, Action action, bool settle = false)
        {
            lock (gate) timers.Add(new Timer { Due = due, Action = action, Settle = settle });
        }

        /// <summary>Runs the callback every interval, counted from when it was started, while it returns true.</summary>
        public static void StartTimer(double seconds, Func<bool> callback)
        {
            var due = Now + seconds;
            void Tick()
            {
                due += seconds;
                if (callback()) At(due, Tick);
            }
            At(due, Tick);
        }

        /// <summary>Runs what is due, one piece at a time; returns false when nothing was.</summary>
        static bool RunOne()
        {
            Action next = null;
            lock (gate)
            {
                if (queue.Count > 0) next = queue.Dequeue();
                else
                {
                    var timer = timers.Where(t => t.Due <= Now).OrderBy(t => t.Due).FirstOrDefault();
                    if (timer != null) { timers.Remove(timer); next = timer.Action; }
                }
            }
            next?.Invoke();
            return next != null;
        }

        static void Sleep(double until)
        {
            double next;
            lock (gate) next = timers.Count > 0 ? timers.Min(t => t.Due) : double.MaxValue;
            var ms = (int)Math.Ceiling((Math.Min(next, until) - Now) * 1000);
            if (ms > 0) wake.WaitOne(ms);
        }

        /// <summary>Lets that much time pass on the UI thread.</summary>
        public static void RunFor(double seconds)
        {
            var until = Now + seconds;
            do
            {
                while (RunOne()) { }
                Sleep(until);
            } while (Now < until);
            while (RunOne()) { }
        }

        /// <summary>Runs due work until no animation or other settling timer is left (at most the given time).</summary>
        public static void Settle(double atMost = 5)
        {
            var until = Now + atMost;
            while (true)
            {
                while (RunOne()) { }
                bool pending;
                lock (gate) pending = timers.Any(t => t.Settle);
                if (!pending || Now >= until) return;
                Sleep(until);
            }
        }
    }
}
