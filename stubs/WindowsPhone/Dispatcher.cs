// Stand-in for System.Windows.Threading: the phone's one UI thread, its dispatcher and its timer.
using System.Collections.Concurrent;
using System.Threading;

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        /// <summary>The phone's one UI thread; every element's Dispatcher is this one.</summary>
        public static readonly Dispatcher UI = new Dispatcher();

        private readonly BlockingCollection<Action> m_Queue = new BlockingCollection<Action>();
        private readonly Thread m_Thread;
        private int m_Pending;

        private Dispatcher()
        {
            m_Thread = new Thread(Loop) { Name = "UI", IsBackground = true };
            m_Thread.Start();
        }

        /// <summary>Whether the calling thread is the UI thread.</summary>
        public bool CheckAccess() => Thread.CurrentThread == m_Thread;

        public void BeginInvoke(Action a)
        {
            Interlocked.Increment(ref m_Pending);
            m_Queue.Add(a);
        }

        /// <summary>Runs the action on the UI thread and waits for it (the phone host's use).</summary>
        public void Invoke(Action a)
        {
            var done = new ManualResetEventSlim();
            BeginInvoke(() => { try { a(); } finally { done.Set(); } });
            done.Wait();
        }

        /// <summary>Waits until the UI thread has run what is queued, and what that queued in turn (the phone host's use).</summary>
        public void Settle()
        {
            while (Volatile.Read(ref m_Pending) > 0)
                Thread.Sleep(1);
        }

        private void Loop()
        {
            foreach (Action a in m_Queue.GetConsumingEnumerable())
            {
                try
                {
                    a();
                    Interlocked.Decrement(ref m_Pending);
                }
                catch (Exception e)
                {
                    Console.WriteLine("phone: unhandled exception: " + e);
                    Environment.Exit(1);
                }
            }
        }
    }

    public class DispatcherTimer
    {
        private Timer m_Timer;

        public TimeSpan Interval { get; set; }

        public event EventHandler Tick;

        public void Start()
        {
            Stop();
            Timer timer = null;
            timer = new Timer(_ => Dispatcher.UI.BeginInvoke(() =>
            {
                if (m_Timer == timer)
                    Tick?.Invoke(this, EventArgs.Empty);
            }));
            m_Timer = timer;
            timer.Change(Interval, Interval);
        }

        public void Stop()
        {
            m_Timer?.Dispose();
            m_Timer = null;
        }
    }
}

namespace System.Windows.Media
{
    using System.Windows.Threading;

    /// <summary>Raised on the UI thread once a frame, about every 16 ms.</summary>
    public static class CompositionTarget
    {
        private static EventHandler s_Rendering;
        private static Timer s_Frames;

        public static event EventHandler Rendering
        {
            add
            {
                s_Rendering += value;
                s_Frames ??= new Timer(_ => Dispatcher.UI.BeginInvoke(() => s_Rendering?.Invoke(null, EventArgs.Empty)), null, 16, 16);
            }
            remove { s_Rendering -= value; }
        }
    }
}
