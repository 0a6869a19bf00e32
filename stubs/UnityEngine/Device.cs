// Stand-in for the Unity engine's device parts: TouchScreenKeyboard (text and done set by the host), WebCamTexture (one camera giving a blank frame), AndroidJavaClass/AndroidJavaObject (an audio service whose volume can be read and set).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class TouchScreenKeyboard
	{
		string _text;
		bool _active = true, _done, _wasCanceled;

		TouchScreenKeyboard(string text) { _text = text ?? ""; }

		/// <summary>Stand-in only: the keyboard opened last, for the host to type into and close.</summary>
		public static TouchScreenKeyboard Opened { get; private set; }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default, bool autocorrection = true,
			bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
		{
			if (Opened != null) Opened._active = false;
			Opened = new TouchScreenKeyboard(text) { type = keyboardType };
			return Opened;
		}

		public TouchScreenKeyboardType type { get; private set; }
		public string text { get { return _text; } set { _text = value ?? ""; } }
		public bool active { get { return _active; } set { _active = value; } }
		/// <summary>Set by the host (stand-in only setter) when the user confirms; closes the keyboard.</summary>
		public bool done { get { return _done; } set { _done = value; if (value) _active = false; } }
		/// <summary>Set by the host (stand-in only setter) when the user cancels; closes the keyboard.</summary>
		public bool wasCanceled { get { return _wasCanceled; } set { _wasCanceled = value; if (value) _active = false; } }

		public static bool hideInput { get; set; }
		public static bool visible { get { return Opened != null && Opened._active; } }
		/// <summary>The lower part of the screen while a keyboard shows.</summary>
		public static Rect area { get { return visible ? new Rect(0, 0, Screen.width, Screen.height * 0.4f) : new Rect(); } }

		internal static void Reset() { Opened = null; hideInput = false; }
	}

	public struct WebCamDevice
	{
		public string name { get; internal set; }
	}

	public class WebCamTexture : Texture
	{
		public static WebCamDevice[] devices { get { return new[] { new WebCamDevice { name = "Camera 0" } }; } }

		public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
		{
			_requestedWidth = requestedWidth; _requestedHeight = requestedHeight;
			// the size is known once the camera runs
			_width = 16; _height = 16;
		}

		readonly int _requestedWidth, _requestedHeight;
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; _width = _requestedWidth; _height = _requestedHeight; }
		public void Stop() { isPlaying = false; }

		/// <summary>A blank (black) frame.</summary>
		public Color[] GetPixels()
		{
			Color[] c = new Color[width * height];
			for (int i = 0; i < c.Length; i++) c[i] = Color.black;
			return c;
		}
	}

	public class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}

	/// <summary>Only the Android parts the project reaches: the Context, the player's activity and its audio service.</summary>
	public class AndroidJavaObject
	{
		internal readonly string _className;
		internal AndroidJavaObject(string className, bool isClass) { _className = className; }
		public AndroidJavaObject(string className, params object[] args) { _className = className; }

		static readonly Dictionary<int, int> _volumes = new Dictionary<int, int> { { 3, 10 } };
		static readonly Dictionary<int, bool> _mutes = new Dictionary<int, bool>();
		const int MaxVolume = 15;

		public T GetStatic<T>(string fieldName)
		{
			object value;
			switch (_className + "." + fieldName)
			{
				case "android.content.Context.AUDIO_SERVICE": value = "audio"; break;
				case "com.unity3d.player.UnityPlayer.currentActivity": value = new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity", false); break;
				case "android.media.AudioManager.STREAM_MUSIC": value = 3; break;
				case "android.media.AudioManager.FLAG_SHOW_UI": value = 1; break;
				default: throw new AndroidJavaException("java.lang.NoSuchFieldError: " + _className + "." + fieldName);
			}
			return (T)value;
		}

		public T Call<T>(string methodName, params object[] args) { return (T)Invoke(methodName, args); }
		public void Call(string methodName, params object[] args) { Invoke(methodName, args); }

		object Invoke(string methodName, object[] args)
		{
			switch (_className + "." + methodName)
			{
				case "com.unity3d.player.UnityPlayerActivity.getSystemService":
					if ((string)args[0] == "audio") return new AndroidJavaObject("android.media.AudioManager", false);
					return null;
				case "android.media.AudioManager.getStreamVolume":
					return _volumes.TryGetValue((int)args[0], out int v) ? v : 0;
				case "android.media.AudioManager.getStreamMaxVolume":
					return MaxVolume;
				case "android.media.AudioManager.setStreamVolume":
					_volumes[(int)args[0]] = Math.Max(0, Math.Min(MaxVolume, (int)args[1]));
					return null;
				case "android.media.AudioManager.setStreamMute":
					_mutes[(int)args[0]] = (bool)args[1];
					return null;
			}
			throw new AndroidJavaException("java.lang.NoSuchMethodError: " + _className + "." + methodName);
		}

	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, true) { }
	}
}
