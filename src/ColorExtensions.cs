using UnityEngine;

public static class ColorExtensions
{
	/// <summary>
	/// Checks to see if two colors are approximately equal to one another; a fast bit-based
	/// function designed to speed up Color32 checks.
	/// </summary>
	/// <returns><c>true</c>, if rGB was approximatelyed, <c>false</c> otherwise.</returns>
	/// <param name="color">Color.</param>
	/// <param name="other">Other.</param>
	/// <param name="epsilon">Epsilon.</param>
	public static bool ApproximatelyRGB (this Color32 color, Color32 other, int epsilon) {
		int rDiff = Mathf.Abs (color.r - other.r);
		int gDiff = Mathf.Abs (color.g - other.g);
		int bDiff = Mathf.Abs (color.b - other.b);

		// Negative epsilon is clamped to 0, which then requires exact channel equality; alpha is
		// never compared.
		epsilon = Mathf.Max (0, epsilon);

		return rDiff <= epsilon && gDiff <= epsilon && bDiff <= epsilon;
	}

	/// <summary>
	/// Converts a Color32 object to its Hex string representation.
	/// </summary>
	/// <returns>The hex.</returns>
	/// <param name="color">Color.</param>
	public static string ToHex (this Color32 color) {
		// Alpha is dropped; the result is six uppercase hex digits, e.g. (255,128,0) gives
		// "FF8000".
		return color.r.ToString ("X2") + color.g.ToString ("X2") + color.b.ToString ("X2");
	}
	
	/// <summary>
	/// Converts a Color object to its Hex string representation.
	/// </summary>
	/// <returns>The hex.</returns>
	/// <param name="color">Color.</param>
	public static string ToHex (this Color color) {
		// The Color32 conversion clamps each channel to 0..1 and scales it to 0..255 before
		// formatting.
		Color32 c32 = (Color32)color;
		return c32.r.ToString ("X2") + c32.g.ToString ("X2") + c32.b.ToString ("X2");
	}

	/// <summary>
	/// Builds a readable string from a Color object.
	/// </summary>
	/// <returns>The string.</returns>
	/// <param name="color">Color.</param>
	public static string ToString (this Color color) {
		// Called as an extension this is shadowed by the type's own ToString, so it runs only when
		// invoked as ColorExtensions.ToString(color).
		return string.Format ("R: {0}, G: {1}, B: {2}, A: {3}", color.r.ToString(), color.g.ToString(), color.b.ToString(), color.a.ToString ());
	}
	
	/// <summary>
	/// Builds a readable string from a Color32 object.
	/// </summary>
	/// <returns>The string.</returns>
	/// <param name="color">Color.</param>
	public static string ToString (this Color32 color) {
		return string.Format ("R: {0}, G: {1}, B: {2}, A: {3}", color.r.ToString(), color.g.ToString(), color.b.ToString(), color.a.ToString ());
	}

	/// <summary>
	/// Gets the average color value of a Color array.
	/// </summary>
	/// <returns>The average color.</returns>
	/// <param name="colors">Colors.</param>
	public static Color GetAverageColor (this Color[] colors) {
		return colors.GetAverageColor (1);
	}

	/// <summary>
	/// Gets the average color value of a Color array.
	/// </summary>
	/// <remarks>
	/// The quality parameter is for speed-optimizations.
	/// </remarks>
	/// <returns>The average color.</returns>
	/// <param name="colors">Colors.</param>
	/// <param name="quality">Quality - multiplier to the iteration counter.</param>
	public static Color GetAverageColor (this Color[] colors, int quality) {
		// Each visited colour adds one to total; an empty array, or quality of 0 or less (which
		// never advances the index), fails to give a valid average.
		int total = 0;
		int iterator = 0;
		
		float r = 0;
		float g = 0;
		float b = 0;
		
		// Samples every quality-th element: 10 colours with quality 3 averages indices 0, 3, 6 and
		// 9.
		for ( iterator = 0; iterator < colors.Length; iterator += quality ) {
			if ( iterator >= colors.Length ) {
				break;
			}
			r += colors[iterator].r;
			g += colors[iterator].g;
			b += colors[iterator].b;
			total++;
		}
		
		r /= total;
		g /= total;
		b /= total;
		
		// Alpha is not averaged; the result always has alpha 1.
		return new Color(r, g, b);
	}
}
