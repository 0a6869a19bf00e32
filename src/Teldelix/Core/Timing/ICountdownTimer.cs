/*
 * A timer with a fixed Duration that raises Completed. Callbacks can be registered for a time
 * interval and later unregistered by the same interval and callback.
 */
using System;

namespace Teldelix.Core.Timing
{
    public delegate void TimerCallback(ICountdownTimer countdownTimer);

    public interface ICountdownTimer : IDisposable, ITimer
    {
        event Action<ITimer> Completed;

        double Duration { get; }

        void RegisterTimerCallback(int timeInterval, TimerCallback callback);
        bool UnregisterTimerCallback(int timeInterval, TimerCallback callback);
    }
}
