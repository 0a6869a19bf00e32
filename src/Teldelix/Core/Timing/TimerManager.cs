using System.Collections.Generic;

namespace Teldelix.Core.Timing
{
    /// <summary>
    /// Holds the running timers; Update advances them all and is called once a frame.
    /// </summary>
    public static class TimerManager
    {
        private static readonly List<ITimer> _timers = new List<ITimer>();

        public static ICountdownTimer CreateCountdownTimer(double seconds, bool autoStart)
        {
            CountdownTimer timer = new CountdownTimer(seconds);
            _timers.Add(timer);
            if (autoStart)
            {
                timer.Start();
            }
            return timer;
        }

        public static void RemoveTimer(ITimer timer)
        {
            _timers.Remove(timer);
        }

        public static void Update(double deltaSeconds)
        {
            // A timer's Completed handler may add or remove timers, so a copy is walked.
            foreach (ITimer timer in _timers.ToArray())
            {
                double delta = deltaSeconds;
                timer.Update(ref delta);
            }
        }
    }
}
