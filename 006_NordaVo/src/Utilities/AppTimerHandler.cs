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
        /// <summary>
        /// Runs the handler every interval milliseconds; a timer started again keeps one handler.
        /// </summary>
        public void StartTimer(Timer timer, int interval, ElapsedEventHandler handler)
        {
            timer.Stop();
            timer.Elapsed -= handler;
            timer.Elapsed += handler;
            timer.Interval = interval;
            timer.AutoReset = true;
            timer.Start();
        }
    }
}
