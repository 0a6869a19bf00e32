/*
 * Static pass-through that forwards Flurry session start and event logging to the FlurryAndroid
 * plugin, with no checks or state of its own.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Teldelix.Jalvavia.Managers
{
	public static class FlurryAnalyticsManager
	{
		#region Public Methods

		public static void StartSession(string apiKey)
		{
			FlurryAndroid.onStartSession(apiKey, false, false);
		}

		public static void LogEvent(string eventKey, bool isTimed = false)
		{
			FlurryAndroid.logEvent(eventKey, isTimed);
		}

		public static void LogEvent(string eventKey, Dictionary<string, string> parameters, bool isTimed = false)
		{
			FlurryAndroid.logEvent(eventKey, parameters, isTimed);
		}

		/// <summary>
		/// Closes an event that was logged with isTimed true under the same key.
		/// </summary>
		public static void EndTimedEvent(string eventKey)
		{
			FlurryAndroid.endTimedEvent(eventKey);
		}

		public static void EndTimedEvent(string eventKey, Dictionary<string, string> parameters)
		{
			FlurryAndroid.endTimedEvent(eventKey, parameters);
		}

		#endregion
	}
}
