// Stand-in for the phone platform: its main thread and dispatcher. As on a phone, the app's UI work runs on
// one UI thread: what is dispatched or posted to it, the ticks of its timers and the continuations of the
// app's UI code run there one at a time, in order, with its SynchronizationContext current.
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using Microsoft.Maui.Dispatching;

namespace NordaVo.Platform
{
    /// <summary>
    /// The phone's UI thread and its SynchronizationContext.
    /// </summary>
    public sealed class StandInUiThread : SynchronizationContext
    {
        private readonly BlockingCollection<(SendOrPostCallback Callback, object State)> queue = new();

        private readonly Thread thread;

        public StandInUiThread()
        {
            thread = new Thread(RunQueue) { IsBackground = true, Name = "UI thread" };
            thread.Start();
        }

        /// <summary>
        /// Gets whether the calling thread is the UI thread.
        /// </summary>
        public bool IsCurrent => Thread.CurrentThread == thread;

        public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));

        public override void Send(SendOrPostCallback d, object state) => Invoke(() =>
        {
            d(state);
            return true;
        });

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>
        /// Runs the work on the UI thread and waits for it.
        /// </summary>
        public T Invoke<T>(Func<T> work)
        {
            if (IsCurrent)
            {
                return work();
            }

            return Run(() => Task.FromResult(work())).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Starts the asynchronous work on the UI thread, where its continuations run too.
        /// </summary>
        public Task<T> Run<T>(Func<Task<T>> work)
        {
            var result = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(async _ =>
            {
                try
                {
                    result.SetResult(await work());
                }
                catch (Exception exception)
                {
                    result.SetException(exception);
                }
            }, null);
            return result.Task;
        }

        /// <summary>
        /// Runs what is posted, in order. What throws and is not caught ends the app, as on a phone.
        /// </summary>
        private void RunQueue()
        {
            SetSynchronizationContext(this);
            foreach ((SendOrPostCallback callback, object state) in queue.GetConsumingEnumerable())
            {
                try
                {
                    callback(state);
                }
                catch (Exception exception)
                {
                    Console.Error.WriteLine($"The app ended on an exception on its UI thread: {exception}");
                    ExceptionDispatchInfo.Throw(exception);
                }
            }
        }
    }

    /// <summary>
    /// The dispatcher of every thread: the UI thread's.
    /// </summary>
    public class StandInDispatcherProvider : IDispatcherProvider
    {
        private readonly StandInDispatcher dispatcher;

        public StandInDispatcherProvider(StandInUiThread uiThread) => dispatcher = new StandInDispatcher(uiThread);

        public IDispatcher GetForCurrentThread() => dispatcher;
    }

    /// <summary>
    /// Runs each call on the UI thread.
    /// </summary>
    public class StandInDispatcher : IDispatcher
    {
        private readonly StandInUiThread uiThread;

        public StandInDispatcher(StandInUiThread uiThread) => this.uiThread = uiThread;

        public bool IsDispatchRequired => !uiThread.IsCurrent;

        public bool Dispatch(Action action)
        {
            uiThread.Post(_ => action(), null);
            return true;
        }

        public bool DispatchDelayed(TimeSpan delay, Action action)
        {
            Task.Delay(delay).ContinueWith(_ => Dispatch(action));
            return true;
        }

        public IDispatcherTimer CreateTimer() => new StandInDispatcherTimer(this);
    }

    /// <summary>
    /// A timer that ticks on the UI thread.
    /// </summary>
    public class StandInDispatcherTimer : IDispatcherTimer
    {
        private readonly StandInDispatcher dispatcher;

        private Timer timer;

        public StandInDispatcherTimer(StandInDispatcher dispatcher) => this.dispatcher = dispatcher;

        public TimeSpan Interval { get; set; }

        public bool IsRepeating { get; set; } = true;

        public bool IsRunning => timer != null;

        public event EventHandler Tick;

        public void Start()
        {
            Stop();
            Timer started = null;
            started = timer = new Timer(_ => dispatcher.Dispatch(() =>
            {
                if (timer != started)
                {
                    return;
                }

                if (!IsRepeating)
                {
                    Stop();
                }

                Tick?.Invoke(this, EventArgs.Empty);
            }), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            timer?.Dispose();
            timer = null;
        }
    }
}
