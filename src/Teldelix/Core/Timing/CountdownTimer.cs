/*
 * Tracks elapsed time for a timer that TimerManager creates and lists; TimerManager.Update
 * advances every listed timer by the frame delta. Update does nothing unless the timer is started
 * and not paused. It clamps CurrentTime to Duration, fires the interval callbacks whose multiple
 * was crossed, and on reaching Duration stops and raises Completed. Dispose takes the timer off
 * the manager's list.
 */
using System;
using System.Collections.Generic;

namespace Teldelix.Core.Timing
{
    /// <summary>
    /// Counts up to its duration while running, then stops and raises Completed. Interval callbacks
    /// run each time the running time passes a multiple of their interval in seconds.
    /// </summary>
    public sealed class CountdownTimer : ICountdownTimer
    {
        /// <summary>
        /// Callbacks grouped by interval in seconds; registering the same callback twice makes it
        /// fire twice per crossing.
        /// </summary>
        private readonly Dictionary<int, List<TimerCallback>> _callbacks = new Dictionary<int, List<TimerCallback>>();

        public CountdownTimer(double duration)
        {
            Duration = duration;
        }

        public event Action<ITimer> Completed;

        public double Duration { get; private set; }
        public double CurrentTime { get; private set; }
        public bool IsRunning { get; private set; }
        public bool IsPaused { get; private set; }

        public void RegisterTimerCallback(int timeInterval, TimerCallback callback)
        {
            List<TimerCallback> list;
            if (!_callbacks.TryGetValue(timeInterval, out list))
            {
                _callbacks[timeInterval] = list = new List<TimerCallback>();
            }
            list.Add(callback);
        }

        public bool UnregisterTimerCallback(int timeInterval, TimerCallback callback)
        {
            List<TimerCallback> list;
            return _callbacks.TryGetValue(timeInterval, out list) && list.Remove(callback);
        }

        public void Pause() { IsPaused = true; }
        public void Resume() { IsPaused = false; }
        public void Start() { IsRunning = true; IsPaused = false; }
        public void Stop() { IsRunning = false; }

        public void Reset()
        {
            CurrentTime = 0d;
            IsRunning = false;
            IsPaused = false;
        }

        public void Update(ref double deltaTime)
        {
            if (!IsRunning || IsPaused)
            {
                return;
            }

            double previous = CurrentTime;
            // Clamping keeps CurrentTime from exceeding Duration, so the end check below is met on
            // the frame that reaches it.
            CurrentTime = System.Math.Min(CurrentTime + deltaTime, Duration);
            // Copies of the dictionary and of each list let a callback register or unregister
            // callbacks during the loop.
            foreach (KeyValuePair<int, List<TimerCallback>> pair in new List<KeyValuePair<int, List<TimerCallback>>>(_callbacks))
            {
                // Example with interval 2: previous 1.5 and now 2.1 give quotients 0 and 1, so the
                // callbacks fire; a jump from 1 to 5 fires them once, not twice. Intervals of zero
                // or less never fire.
                if (pair.Key > 0 && (int)(CurrentTime / pair.Key) > (int)(previous / pair.Key))
                {
                    foreach (TimerCallback callback in pair.Value.ToArray())
                    {
                        callback(this);
                    }
                }
            }

            if (CurrentTime >= Duration)
            {
                IsRunning = false;
                if (Completed != null)
                {
                    Completed(this);
                }
            }
        }

        public void Dispose()
        {
            TimerManager.RemoveTimer(this);
        }
    }
}
