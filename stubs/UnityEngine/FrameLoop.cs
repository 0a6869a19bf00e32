// Stand-in for the Unity engine's player loop and Time: FrameLoop (not engine API) runs one frame for the host and the tests.
using System;

namespace UnityEngine
{
	public static class Time
	{
		internal static float _time, _deltaTime;
		internal static int _frameCount;
		public static float time { get { return _time; } }
		public static float deltaTime { get { return _deltaTime; } }
		public static int frameCount { get { return _frameCount; } }

		internal static void Reset()
		{
			_time = _deltaTime = 0;
			_frameCount = 0;
		}
	}

	/// <summary>Not engine API: the host's and the tests' handle on the player loop.</summary>
	public static class FrameLoop
	{
		/// <summary>
		/// Runs one frame: advances Time, runs Start as due, Update, coroutines, LateUpdate, end-of-frame coroutines,
		/// pending destroys and pending level loads, in that order.
		/// </summary>
		public static void RunFrame(float deltaTime)
		{
			Time._frameCount++;
			Time._deltaTime = deltaTime;
			Time._time += Time._deltaTime;
			AudioSettings.Advance(deltaTime);
			Engine.AdvanceComponents(Time._deltaTime);
			Engine.RunStarts();
			Engine.RunUpdate("Update");
			Coroutines.Run(false);
			Engine.RunUpdate("LateUpdate");
			Coroutines.Run(true);
			Engine.RunPendingDestroys();
			Application.RunPendingLoads();
			Input.EndFrame();
		}

		/// <summary>Destroys every object without messages and clears the engine's static state (PlayerPrefs cache, Time, input, loads).</summary>
		public static void Reset()
		{
			Engine.Clear();
			Coroutines.Clear();
			Time.Reset();
			Input.Reset();
			PlayerPrefs.Reset();
			Application.Reset();
			Resources.Reset();
			AudioSettings.Reset();
			TouchScreenKeyboard.Reset();
		}
	}
}
