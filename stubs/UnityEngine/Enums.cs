// Stand-in for the Unity engine's enumerations that the project uses (keys, touch phases, platforms, texture formats...).
namespace UnityEngine
{
	/// <summary>
	/// Only a few of Unity's key codes are declared in this stub, with the same numbers Unity gives
	/// them, so any other key cannot be named here.
	/// </summary>
	public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Delete = 127 }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum RuntimePlatform
	{
		OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11
	}

	public enum TextureFormat
	{
		RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, PVRTC_RGB2 = 30, PVRTC_RGB4 = 32, ETC_RGB4 = 34, ATC_RGB4 = 35,
		ATF_RGB_DXT1 = 38, ATF_RGB_JPG = 40, EAC_R = 41, EAC_R_SIGNED = 42, EAC_RG = 43, EAC_RG_SIGNED = 44, ETC2_RGB = 45,
		ASTC_RGB_4x4 = 48, ASTC_RGB_5x5 = 49, ASTC_RGB_6x6 = 50, ASTC_RGB_8x8 = 51, ASTC_RGB_10x10 = 52, ASTC_RGB_12x12 = 53
	}

	public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }
	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
	public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }
}
