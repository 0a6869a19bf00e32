using UnityEngine;

public static class TransformExtensions {
	/// <summary>
	/// Resets the transform to a "natural" position, rotation & scale (0, 0, 0; 0, 0, 0; 1, 1, 1).
	/// </summary>
	/// <param name="transform">Transform - required.</param>
	public static void ResetTransforms (this Transform transform) {
		// Sets world values; with a scaled parent the local scale of one does not make world scale
		// one.
		transform.position = Vector3.zero;
		transform.eulerAngles = Vector3.zero;
		transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Resets the transform to a "natural" local position, rotation & scale (0, 0, 0; 0, 0, 0; 1, 1, 1).
	/// </summary>
	/// <param name="transform">Transform - required.</param>
	public static void ResetLocalTransforms (this Transform transform) {
		transform.localPosition = Vector3.zero;
		transform.localEulerAngles = Vector3.zero;
		transform.localScale = Vector3.one;
	}
}
