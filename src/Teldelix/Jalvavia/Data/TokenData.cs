/*
 * Keeps a token count per activity, stored by Json.NET under the key "t" as a dictionary keyed by
 * the activity's enum name. The dictionary is created on the first set, so before that every count
 * reads as 0.
 */
using Teldelix.Jalvavia.Defines;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;
namespace Teldelix.Jalvavia.Data
{
    public class TokenData
    {
        public const string TOKENS_KEY = "t";

        [JsonProperty(PropertyName = TOKENS_KEY)]
        private Dictionary<string, int> _tokensAvailable;

        public TokenData() { }

        public void SetTokenCountForActivity(ActivityType activity, int count)
        {
            if(_tokensAvailable == null)
            {
                _tokensAvailable = new Dictionary<string, int>();
            }

            // A negative count is stored as 0, e.g. -3 becomes 0.
            count = Mathf.Max(0, count);

            // Keys are enum member names, so renaming a member leaves its saved count unreachable.
            string activityString = activity.ToString();
            if (!_tokensAvailable.ContainsKey(activityString))
            {
                _tokensAvailable.Add(activityString, count);
            }
            else
            {
                _tokensAvailable[activityString] = count;
            }
        }

        public int GetTokenCountForActivity(ActivityType activity)
        {
            if(_tokensAvailable == null)
            {
                return 0;
            }

            int count = 0;

            string activityString = activity.ToString();
            _tokensAvailable.TryGetValue(activityString, out count);

            return count;
        }
    }
}
