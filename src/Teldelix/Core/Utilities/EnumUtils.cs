/*
 * Generic wrappers over Enum.GetValues and Enum.TryParse that hand back typed results.
 */
using System;


namespace Teldelix.Core.Utilities
{
	public static class EnumUtils
	{
		public static T[] GetValues<T>()
		{
			return (T[])Enum.GetValues(typeof(T));
		}

		public static bool TryParse<T>(string value, bool ignoreCase, out T result) where T : struct
		{
			return Enum.TryParse<T>(value, ignoreCase, out result);
		}
	}
}
