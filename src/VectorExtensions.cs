using UnityEngine;

public static class VectorExtensions  {
	#region Vector2
	/// <summary>
	/// Converts a Vector3 to a Vector2 (removes the z component).
	/// </summary>
	/// <param name="vector">Vector.</param>
	public static Vector2 ToVector2 (this Vector3 vector) {
		return new Vector2(vector.x, vector.y);
	}

	///<summary>
	/// Randomizes the X & Y components of a Vector2 - WARNING: this operation will alter
	/// the vector's magnitude. Call Normalize or use the ConvertToRandomPlaneUnitVector & Normalize
	/// to normalize the random vector.
	/// </summary>
	/// <param name="vector">Vector.</param>
	public static void Randomize (this ref Vector2 vector) {
		// Vector2 is a struct, so it is taken by reference for these assignments to reach the
		// caller's vector.
		vector.x = Random.value * 2f - 1f;
		vector.y = Random.value * 2f - 1f;
	}

	/// <summary>
	/// Randomizes the X & Y components of a Vector2.
	/// </summary>
	/// <param name="vector">Vector.</param>
	public static void Randomize (this ref Vector2 vector, bool normalize) {
		vector.x = Random.value * 2f - 1f;
		vector.y = Random.value * 2f - 1f;
		if ( normalize ) {
			vector.Normalize();
		}
	}
	#endregion // Vector2

	#region Vector3
	/// <summary>
	/// Converts a Vector2 to a Vector3, setting the z component to 0.
	/// </summary>
	/// <param name="vector">Vector.</param>
	public static Vector3 ToVector3 (this Vector2 vector) {
		// The two-argument Vector3 constructor sets z to 0.
		return new Vector3(vector.x, vector.y);
	}

	/// <summary>
	/// Randomizes all components of a vector.
	/// </summary>
	/// <param name="vector">Vector.</param>
	public static void Randomize (this ref Vector3 vector) {
		// As with Vector2, the receiver is taken by reference so the caller's vector changes.
		vector.x = Random.value * 2f - 1f;
		vector.y = Random.value * 2f - 1f;
		vector.z = Random.value * 2f - 1f;
	}

	/// <summary>
	/// Randomizes all components of a vector.
	/// </summary>
	/// <param name="vector">Vector.</param>
	/// <param name="normalize">If set to <c>true</c>, call Normalize.</param>
	public static void Randomize (this ref Vector3 vector, bool normalize) {
		vector.x = Random.value * 2f - 1f;
		vector.y = Random.value * 2f - 1f;
		vector.z = Random.value * 2f - 1f;
		if ( normalize ) {
			vector.Normalize();
		}
	}


	/// <summary>
	/// Converts a random vector to a given plane (X = 0, Y = 1, Z = 2) & normalizes it.
	/// </summary>
	/// <param name="vector">Vector.</param>
	/// <param name="normalIndex">Normal index.</param>
	public static void ConvertToRandomPlaneUnitVector (this ref Vector3 vector, int normalIndex) {
		vector.x = Random.value * 2f - 1f;
		vector.y = Random.value * 2f - 1f;
		vector.z = Random.value * 2f - 1f;
		
		// Index must be 0, 1 or 2; Vector3's indexer throws otherwise.
		vector[normalIndex] = 0f;
		vector.Normalize();
	}
	#endregion // Vector3

	#region Vector Arrays
	/// <summary>
	/// Converts an array of Vector3's to an array of Vector2's; removes the third component from the vector.
	/// </summary>
	/// <returns>The vector2 array.</returns>
	/// <param name="vectors">Vectors.</param>
	public static Vector2[] ToVector2Array (this Vector3[] vectors) {
		Vector2[] result = new Vector2[vectors.Length];
		
		for ( int i = 0; i < vectors.Length; i++ ) {
			// Elements start at default values, so only x and y need assigning.
			result[i].x = vectors[i].x;
			result[i].y = vectors[i].y;
		}
		
		return result;
	}

	/// <summary>
	/// Converts a Vector2 array to a Vector3 array, setting the z parameter to 0.
	/// </summary>
	/// <returns>The vector3 array.</returns>
	/// <param name="vectors">Vectors.</param>
	public static Vector3[] ToVector3Array (this Vector2[] vectors) {
		Vector3[] result = new Vector3[vectors.Length];
		
		for ( int i = 0; i < vectors.Length; i++ ) {
			result[i].x = vectors[i].x;
			result[i].y = vectors[i].y;
			result[i].z = 0.0f;
		}
		
		return result;
	}
	#endregion // Vector Arrays
}
