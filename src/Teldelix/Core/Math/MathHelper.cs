using UnityEngine;

namespace Teldelix.Core.Math
{
    public static class MathHelper
    {
        /// <summary>
        /// Interpolates angles in degrees by fraction value, taking the shorter arc when the gap
        /// exceeds 180. Results are not normalized: from 350 to 10 at 0.5 gives 360, and at 1.0
        /// gives 370.
        /// </summary>
        public static float EulerWrap(float from, float to, float value)
        {
            float delta;
            float a = Mathf.Abs(180.0f);   // checking if we are wrapping around 180 deg
            float c = 0.0f;
            float result = 0.0f;

            if ((to - from) < -a)	// if shortest way is wrapping around 180 at the bottom
            {
                delta = (360.0f - from + to) * value;
                c = from + delta;
                result = c;
            }
            else if ((to - from) > a)	// if the shortest way is wrapping around 180 at the top
            {
                delta = -(360.0f - to + from) * value;
                c = from + delta;
                result = c;
            }
            else // all other cases are regular and can be treated with Lerp
                result = from + (to - from) * value;

            return result;
        }
    }
}
