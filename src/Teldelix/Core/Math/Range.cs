namespace Teldelix.Core.Math
{
    /// <summary>
    /// A closed range of floats; the bounds may be given in either order.
    /// </summary>
    public struct Range
    {
        private readonly float _min;
        private readonly float _max;

        public Range(float min, float max)
        {
            _min = System.Math.Min(min, max);
            _max = System.Math.Max(min, max);
        }

        public float Clamp(float value)
        {
            return value < _min ? _min : (value > _max ? _max : value);
        }
    }
}
