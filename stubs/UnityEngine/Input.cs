// Stand-in for the Unity engine's Input: touches, keys and typed text, set by the host through stand-in-only setters; Down/Up derived per frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static Touch[] _touches = new Touch[0];
		static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>(), _keysBefore = new HashSet<KeyCode>();

		public static bool multiTouchEnabled { get; set; } = true;

		/// <summary>
		/// Stand-in only: the touches seen from the next frame on. After each frame, Began and Moved touches become
		/// Stationary and Ended or Canceled ones are removed, as on a device.
		/// </summary>
		public static void SetTouches(params Touch[] touches) { _touches = touches ?? new Touch[0]; }
		public static Touch[] touches { get { return _touches.ToArray(); } }
		public static int touchCount { get { return _touches.Length; } }
		public static Touch GetTouch(int index) { return _touches[index]; }

		/// <summary>Stand-in only: holds (true) or releases (false) a key.</summary>
		public static void SetKey(KeyCode key, bool down) { if (down) _keys.Add(key); else _keys.Remove(key); }
		public static bool GetKeyDown(KeyCode key) { return _keys.Contains(key) && !_keysBefore.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !_keys.Contains(key) && _keysBefore.Contains(key); }

		/// <summary>Host-settable: the text typed during the next frame; cleared after it.</summary>
		public static string inputString { get; set; } = "";

		internal static void EndFrame()
		{
			_keysBefore.Clear(); _keysBefore.UnionWith(_keys);
			inputString = "";
			_touches = _touches.Where(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
				.Select(t => { t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; return t; }).ToArray();
		}

		internal static void Reset()
		{
			_touches = new Touch[0];
			_keys.Clear(); _keysBefore.Clear();
			inputString = "";
		}
	}
}
