// Stand-in for the Unity engine's UnityEngine.Assertions namespace (imported by the project; a failed check throws AssertionException).
using System;

namespace UnityEngine.Assertions
{
	public class AssertionException : Exception
	{
		public AssertionException(string message) : base(message) { }
	}

	public static class Assert
	{
		public static void IsTrue(bool condition, string message = null) { if (!condition) throw new AssertionException(message ?? "Value was False"); }
	}
}
