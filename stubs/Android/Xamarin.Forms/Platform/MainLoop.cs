// Stand-in for Android's main (UI) thread looper behind Xamarin.Forms.Platform.Android: one queue of main-thread work, timers on a clock the loop advances.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// The phone's main thread. Work posted with Device.BeginInvokeOnMainThread, awaits resumed on the main thread
    /// and timers started with Device.StartTimer wait here until the thread bound to the loop pumps it with
    /// <see cref="RunPending"/>, <see cref="Run"/> or <see cref="RunUntilIdle"/>. The clock (<see cref="Now"/>)
    /// only moves in <see cref="Run"/>, in ticks of <see cref="TickLength"/>, each tick lasting as long in real
    /// time so that work finishing on the thread pool (Task.Delay, I/O) can post back meanwhile.
    /// </summary>
    public static class MainLoop
    {
        sealed class LoopTimer
        {
            public TimeSpan Due;
            public TimeSpan Interval;
            public Func<bool> Callback;
        }

        static readonly object s_lock = new object();
        static readonly Queue<Action> s_queue = new Queue<Action>();
        static readonly List<LoopTimer> s_timers = new List<LoopTimer>();
        static readonly List<Exception> s_errors = new List<Exception>();
        static readonly AutoResetEvent s_posted = new AutoResetEvent(false);
        static Thread s_thread;
        static MainLoopSynchronizationContext s_context;
        static int s_operations;
        static TimeSpan s_now;
        static HeadlessTicker s_ticker;

        /// <summary>Length of one step of the clock in <see cref="Run"/> (and of one animation frame).</summary>
        public static TimeSpan TickLength { get; set; } = TimeSpan.FromMilliseconds(10);

        /// <summary>The thread bound by <see cref="Attach"/>: the app's main thread.</summary>
        public static Thread Thread => s_thread;

        public static bool IsMainThread => s_thread != null && System.Threading.Thread.CurrentThread == s_thread;

        /// <summary>The loop's clock: time advanced by <see cref="Run"/> since the last <see cref="Reset"/>.</summary>
        public static TimeSpan Now
        {
            get { lock (s_lock) return s_now; }
        }

        /// <summary>The context installed on the main thread: posts go to this loop.</summary>
        public static SynchronizationContext SynchronizationContext => s_context;

        /// <summary>Work items waiting in the queue.</summary>
        public static int QueuedCount
        {
            get { lock (s_lock) return s_queue.Count; }
        }

        /// <summary>async void methods started on the main thread that have not finished yet.</summary>
        public static int PendingOperations => Volatile.Read(ref s_operations);

        /// <summary>True while an animation is running (the ticker wants frames).</summary>
        public static bool IsAnimating => s_ticker != null && s_ticker.IsRunning;

        /// <summary>Nothing queued, no async void method of the main thread unfinished, no animation running (timers may remain).</summary>
        public static bool IsIdle => QueuedCount == 0 && PendingOperations == 0 && !IsAnimating;

        /// <summary>Binds the loop to the calling thread and installs the main-loop SynchronizationContext on it.</summary>
        public static void Attach()
        {
            lock (s_lock)
            {
                s_thread = System.Threading.Thread.CurrentThread;
                if (s_context == null)
                {
                    s_context = new MainLoopSynchronizationContext();
                }
            }

            SynchronizationContext.SetSynchronizationContext(s_context);
        }

        /// <summary>Forgets all queued work, timers and errors, and sets the clock back to zero (for a fresh start of the app).</summary>
        public static void Reset()
        {
            lock (s_lock)
            {
                s_queue.Clear();
                s_timers.Clear();
                s_errors.Clear();
                s_now = TimeSpan.Zero;
            }

            Interlocked.Exchange(ref s_operations, 0);
        }

        /// <summary>Queues work for the main thread (Device.BeginInvokeOnMainThread). Any thread may call it.</summary>
        public static void Post(Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            lock (s_lock)
            {
                s_queue.Enqueue(action);
            }

            s_posted.Set();
        }

        /// <summary>Registers a timer on the loop's clock (Device.StartTimer): the callback runs on the main thread every interval while it returns true.</summary>
        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            if (interval <= TimeSpan.Zero)
            {
                interval = TimeSpan.FromMilliseconds(1);
            }

            lock (s_lock)
            {
                s_timers.Add(new LoopTimer { Due = s_now + interval, Interval = interval, Callback = callback });
            }
        }

        /// <summary>Exceptions that escaped main-thread work since the last call; they are removed from the loop.</summary>
        public static IReadOnlyList<Exception> TakeErrors()
        {
            lock (s_lock)
            {
                var errors = s_errors.ToArray();
                s_errors.Clear();
                return errors;
            }
        }

        /// <summary>Runs the queued work, including work queued meanwhile, until the queue is empty. Returns how many items ran.</summary>
        public static int RunPending()
        {
            EnsureMainThread();
            int count = 0;
            while (count < 100000)
            {
                Action action;
                lock (s_lock)
                {
                    if (s_queue.Count == 0)
                    {
                        break;
                    }

                    action = s_queue.Dequeue();
                }

                Execute(action);
                count++;
            }

            return count;
        }

        /// <summary>
        /// Advances the clock by <paramref name="duration"/>, tick by tick: each tick fires the due timers, sends an
        /// animation frame, runs the queued work, then waits until the same time has passed in real time, running
        /// work posted meanwhile.
        /// </summary>
        public static void Run(TimeSpan duration)
        {
            EnsureMainThread();
            RunPending();
            var clock = Stopwatch.StartNew();
            var elapsed = TimeSpan.Zero;
            while (elapsed < duration)
            {
                var step = TickLength < duration - elapsed ? TickLength : duration - elapsed;
                elapsed += step;
                Step(step);
                WaitRealTime(clock, elapsed);
            }
        }

        /// <summary>
        /// Runs the loop (as <see cref="Run"/>) until it is idle (<see cref="IsIdle"/>) or <paramref name="limit"/> has
        /// passed, or <paramref name="stop"/> says so. Returns whether it ended idle.
        /// </summary>
        public static bool RunUntilIdle(TimeSpan limit, Func<bool> stop = null)
        {
            EnsureMainThread();
            RunPending();
            var elapsed = TimeSpan.Zero;
            while (!IsIdle && elapsed < limit && (stop == null || !stop()))
            {
                Run(TickLength);
                elapsed += TickLength;
            }

            return IsIdle;
        }

        internal static void OperationStarted() => Interlocked.Increment(ref s_operations);

        internal static void OperationCompleted()
        {
            if (Interlocked.Decrement(ref s_operations) < 0)
            {
                Interlocked.Exchange(ref s_operations, 0);
            }
        }

        internal static void SetTicker(HeadlessTicker ticker) => s_ticker = ticker;

        static void Step(TimeSpan step)
        {
            TimeSpan now;
            lock (s_lock)
            {
                s_now += step;
                now = s_now;
            }

            while (true)
            {
                LoopTimer due = null;
                lock (s_lock)
                {
                    foreach (var timer in s_timers)
                    {
                        if (timer.Due <= now && (due == null || timer.Due < due.Due))
                        {
                            due = timer;
                        }
                    }

                    if (due == null)
                    {
                        break;
                    }

                    s_timers.Remove(due);
                }

                bool again = false;
                Execute(() => again = due.Callback());
                if (again)
                {
                    lock (s_lock)
                    {
                        due.Due += due.Interval;
                        if (due.Due <= now)
                        {
                            due.Due = now + due.Interval;
                        }

                        s_timers.Add(due);
                    }
                }

                RunPending();
            }

            if (s_ticker != null && s_ticker.IsRunning)
            {
                Execute(() => s_ticker.Frame((long)step.TotalMilliseconds));
            }

            RunPending();
        }

        static void WaitRealTime(Stopwatch clock, TimeSpan until)
        {
            while (true)
            {
                var left = until - clock.Elapsed;
                if (left <= TimeSpan.Zero)
                {
                    break;
                }

                if (s_posted.WaitOne(left))
                {
                    RunPending();
                }
            }

            RunPending();
        }

        static void Execute(Action action)
        {
            if (SynchronizationContext.Current != s_context)
            {
                SynchronizationContext.SetSynchronizationContext(s_context);
            }

            try
            {
                action();
            }
            catch (Exception ex)
            {
                // On a phone this would be a crash; here it is kept for the device to report (TakeErrors).
                lock (s_lock)
                {
                    s_errors.Add(ex);
                }
            }
        }

        static void EnsureMainThread()
        {
            if (s_thread == null)
            {
                Attach();
            }
            else if (!IsMainThread)
            {
                throw new InvalidOperationException("The main loop can only be run on its own thread (the one that called MainLoop.Attach).");
            }
        }
    }
}
