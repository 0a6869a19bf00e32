/*
 * A flow step that finishes after a fixed time. Execute starts a countdown through TimerManager
 * and marks the step running; when the timer completes, the step removes it and marks itself
 * completed. The data arguments to Execute are not used.
 */
using Teldelix.Core.Flow;
using Teldelix.Core.Timing;

namespace Teldelix.Jalvavia.Flow
{
    sealed class TimedFlowStep : FlowStep
    {
        private float _duration;

        public TimedFlowStep(float duration)
        {
            _duration = duration;
        }

        public override void Execute(params object[] data)
        {            
            var timer = TimerManager.CreateCountdownTimer(_duration, true);
            timer.Completed += HandleCompleted;
            IsRunning = true;
        }

        private void HandleCompleted(ITimer timer)
        {
            TimerManager.RemoveTimer(timer);
            MarkAsCompleted();
        }
    }
}
