/*
 * Keeps how many unlocks remain for each activity, stored by Json.NET under the key "ulr" as a
 * dictionary keyed by the activity's enum name. The dictionary exists only after the first set;
 * before that every read returns 0.
 */
using Teldelix.Jalvavia.Defines;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Teldelix.Jalvavia.Data
{
    public class UnlocksRemainingData
    {
        public const string UNLOCKS_REMAINING_KEY = "ulr";

        [JsonProperty(PropertyName = UNLOCKS_REMAINING_KEY)]
        private Dictionary<string, int> _unlocksRemainingPerActivity;

        public UnlocksRemainingData()
        {
            // Empty
        }

        public void SetRemainingUnlocksForActivity(ActivityType activity, int count)
        {
            if (_unlocksRemainingPerActivity == null)
            {
                _unlocksRemainingPerActivity = new Dictionary<string, int>();
            }

            // A count set here is clamped to 0 from below, so -1 is saved as 0.
            count = Mathf.Max(0, count);

            string activityString = activity.ToString();
            // Either adds the key or overwrites its value, so each activity keeps exactly one
            // count.
            if (!_unlocksRemainingPerActivity.ContainsKey(activityString))
            {
                _unlocksRemainingPerActivity.Add(activityString, count);
            }
            else
            {
                _unlocksRemainingPerActivity[activityString] = count;
            }
        }

        public int GetRemainingUnlocksForActivity(ActivityType activity)
        {
            if (_unlocksRemainingPerActivity == null)
            {
                return 0;
            }

            int count = 0;

            string activityString = activity.ToString();
            // TryGetValue writes 0 to count when the key is missing, so an activity never set
            // reads as 0.
            _unlocksRemainingPerActivity.TryGetValue(activityString, out count);

            return count;
        }
    }
}
