using UnityEngine;

public static class StringExtensions {
	/// <summary>
	/// Converts the first character of a string to uppercase, returning the original string.
	/// </summary>
	/// <returns>The source string.</returns>
	/// <param name="source">Source.</param>
	public static string UppercaseFirst (this string source) {
		if ( string.IsNullOrEmpty( source ) ) {
			// Null input returns an empty string, not null.
			return string.Empty;
		}

		// ToUpper uses the current culture.
		char[] a = source.ToCharArray ();
		a[0] = char.ToUpper( a[0] );
			
		return new string( a );
	}

	/// <summary>
	/// Parses the source string into a Unity3D Color object (8bit red, 8bit green, 8bit blue, 100% alpha).
	/// The string should be in hex format as RRGGBB.
	/// </summary>
	/// <returns>The rgb color object.</returns>
	/// <param name="source">The source; should be a hex string like RRGGBB (where RR, GG & BB are [00-FF)</param>
	public static Color ToColorRGB (this string source) {
		if ( string.IsNullOrEmpty( source ) ) {
			// Null or empty gives white; any other string must have at least six hex characters or
			// Substring/Parse throws.
			return Color.white;
		}

		// Only the first six characters are read; a leading '#' makes the first pair fail to
		// parse.
		byte r = byte.Parse (source.Substring (0, 2), System.Globalization.NumberStyles.HexNumber);
		byte g = byte.Parse (source.Substring (2, 2), System.Globalization.NumberStyles.HexNumber);
		byte b = byte.Parse (source.Substring (4, 2), System.Globalization.NumberStyles.HexNumber);
		
		return new Color32 (r, g, b, 255);
	}
}
