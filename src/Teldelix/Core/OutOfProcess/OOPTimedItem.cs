/*
 * Item that completes after a set duration, counted in seconds through Time.deltaTime or, when
 * useTicks is set, in manager updates.
 */
using UnityEngine;

namespace Teldelix.Core.OutOfProcess
{
    public class OOPTimedItem : OOPItem
    {
        private bool _useTicks;
        private float _currentCount;
        private float _duration;

        public OOPTimedItem(float duration, bool useTicks)
        {
            _currentCount = 0;
            _duration = duration;
            _useTicks = useTicks;
        }

        protected override bool OnUpdate()
        {
            _currentCount += _useTicks ? 1 : Time.deltaTime;

            // With ticks, a duration of 3 completes on the third update; a duration of 0 or less
            // completes on the first.
            if (_currentCount >= _duration)
            {
                TriggerComplete();
                return true;
            }
            return false;
        }
    }
}
