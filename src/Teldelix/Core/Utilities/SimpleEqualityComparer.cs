using System;
using System.Collections.Generic;


namespace Teldelix.Core.Utilities
{
	/// <summary>
	/// Compares keys through IEquatable, without boxing them.
	/// </summary>
	public sealed class SimpleEqualityComparer<T> : IEqualityComparer<T> where T : IEquatable<T>
	{
		public bool Equals(T x, T y)
		{
			return x.Equals(y);
		}

		public int GetHashCode(T obj)
		{
			return obj.GetHashCode();
		}
	}
}
