// Stand-in for the analytics plug-in's Android interface: prints each session start, logged event
// (with its parameters, and whether it is timed) and timed-event end to the console.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class FlurryAndroid
{
	public static void onStartSession(string apiKey, bool enableTestAds, bool enableCrashReporting)
	{
		Debug.Log(string.Format("[Analytics] session started (key {0})", apiKey));
	}

	public static void logEvent(string eventName, bool isTimed)
	{
		logEvent(eventName, null, isTimed);
	}

	public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
	{
		Debug.Log(string.Format("[Analytics] event {0}{1}{2}", eventName, isTimed ? " (timed)" : "", Format(parameters)));
	}

	public static void endTimedEvent(string eventName)
	{
		endTimedEvent(eventName, null);
	}

	public static void endTimedEvent(string eventName, Dictionary<string, string> parameters)
	{
		Debug.Log(string.Format("[Analytics] timed event ended {0}{1}", eventName, Format(parameters)));
	}

	private static string Format(Dictionary<string, string> parameters)
	{
		if (parameters == null || parameters.Count == 0) return "";
		return " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}";
	}
}
