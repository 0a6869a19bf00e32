/*
 * Bundles a position and rotation so a pose can be serialized in the Unity inspector and blended
 * as one value.
 */
using UnityEngine;

namespace Teldelix.Core.Math
{
    [System.Serializable]
    public struct Orientation3D
    {
        public Vector3 position;
        public Quaternion rotation;

        public Orientation3D(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        /// <summary>
        /// Both parts blend by the same amount, which Unity's Lerp clamps to 0..1; e.g. 0.5 gives
        /// the midpoint position and a rotation halfway between.
        /// </summary>
        public static Orientation3D Lerp(Orientation3D from, Orientation3D to, float amount)
        {
            Orientation3D value = new Orientation3D();
            value.position = Vector3.Lerp(from.position, to.position, amount);
            value.rotation = Quaternion.Lerp(from.rotation, to.rotation, amount);
            return value;
        }

        /// <summary>
        /// Writes into an existing value instead of returning a new struct.
        /// </summary>
        public static void Lerp(Orientation3D from, Orientation3D to, float amount, ref Orientation3D value)
        {
            value.position = Vector3.Lerp(from.position, to.position, amount);
            value.rotation = Quaternion.Lerp(from.rotation, to.rotation, amount);
        }

        /// <summary>
        /// Captures the world-space position and rotation, not the local ones.
        /// </summary>
        public static Orientation3D FromTransform(Transform transform)
        {
            return new Orientation3D(transform.position, transform.rotation);
        }
    }
}
