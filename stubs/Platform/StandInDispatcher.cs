// Stand-in for the phone platform: its dispatcher. This host has no UI thread, so each call runs on the
// thread that makes it, and timers tick on the thread pool.
using Microsoft.Maui.Dispatching;

namespace NordaVo.Platform
{
    /// <summary>
    /// The dispatcher of every thread.
    /// </summary>
    public class StandInDispatcherProvider : IDispatcherProvider
    {
        private static readonly StandInDispatcher dispatcher = new();

        public IDispatcher GetForCurrentThread() => dispatcher;
    }

    /// <summary>
    /// Runs each call at once on the calling thread.
    /// </summary>
    public class StandInDispatcher : IDispatcher
    {
        public bool IsDispatchRequired => false;

        public bool Dispatch(Action action)
        {
            action();
            return true;
        }

        public bool DispatchDelayed(TimeSpan delay, Action action)
        {
            Task.Delay(delay).ContinueWith(_ => action());
            return true;
        }

        public IDispatcherTimer CreateTimer() => new StandInDispatcherTimer();
    }

    /// <summary>
    /// A timer that ticks on the thread pool.
    /// </summary>
    public class StandInDispatcherTimer : IDispatcherTimer
    {
        private Timer timer;

        public TimeSpan Interval { get; set; }

        public bool IsRepeating { get; set; } = true;

        public bool IsRunning => timer != null;

        public event EventHandler Tick;

        public void Start()
        {
            Stop();
            timer = new Timer(_ =>
            {
                if (!IsRepeating)
                {
                    Stop();
                }

                Tick?.Invoke(this, EventArgs.Empty);
            }, null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            timer?.Dispose();
            timer = null;
        }
    }
}
