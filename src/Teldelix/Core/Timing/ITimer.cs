/*
 * Start, stop, pause, resume and reset controls for a timer. The timer reports CurrentTime and is
 * advanced by passing a frame delta to Update by reference.
 */
using System;

namespace Teldelix.Core.Timing
{
    public interface ITimer : IDisposable
    {
        double CurrentTime { get; }
        bool IsRunning { get; }
        bool IsPaused { get; }

        void Pause();
        void Resume();
        void Start();
        void Reset();
        void Stop();
        void Update(ref double deltaTime);
    }
}
