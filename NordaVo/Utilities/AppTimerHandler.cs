using System.Runtime.CompilerServices;
using System.Timers;
using Timer = System.Timers.Timer;

namespace NordaVo.Utilities
{
    /// <summary>
    /// Starts the app's repeating timers.
    /// </summary>
    public interface IAppTimerHandler
    {
        void StartTimer(Timer timer, int interval, ElapsedEventHandler handler);
    }

    /// <summary>
    /// Starts the app's repeating timers.
    /// </summary>
    public class AppTimerHandler : IAppTimerHandler
    {
        #region fieldvariables

        /// <summary>
        /// The handler each timer was started with, whoever started it: a timer outlives the app's starts.
        /// </summary>
        private static readonly ConditionalWeakTable<Timer, ElapsedEventHandler> startedHandlers = new();

        #endregion

        /// <summary>
        /// Runs the handler every interval milliseconds; a timer started again keeps one handler.
        /// </summary>
        public void StartTimer(Timer timer, int interval, ElapsedEventHandler handler)
        {
            timer.Stop();
            if (startedHandlers.TryGetValue(timer, out ElapsedEventHandler started))
            {
                timer.Elapsed -= started;
            }

            startedHandlers.AddOrUpdate(timer, handler);
            timer.Elapsed += handler;
            timer.Interval = interval;
            timer.AutoReset = true;
            timer.Start();
        }
    }
}
