/*
 * Reads and sets the Android music stream volume through the AudioManager system service, using
 * Unity's Java bridge. The static constructor runs once, on first use of the class. It looks up
 * the service, the STREAM_MUSIC and FLAG_SHOW_UI constants, and the current and maximum stream
 * volume, and every later call reuses them.
 */
using UnityEngine;

namespace Teldelix.Jalvavia
{
    public static class AndroidVolumeControl
    {
        private static AndroidJavaClass _unityPlayer;
        private static AndroidJavaClass _context;
        private static AndroidJavaObject _currentActivity;

        private static AndroidJavaObject _audioManager;
        private static int _deviceVolume, _maxDeviceVolume;

        private static string _audioServiceName;
        private static int _streamMusicID;
        private static int _flagShowUI;

        static AndroidVolumeControl()
        {
            _context = new AndroidJavaClass("android.content.Context");
            _audioServiceName = _context.GetStatic<string>("AUDIO_SERVICE");

            _unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            _currentActivity = _unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            _audioManager = _currentActivity.Call<AndroidJavaObject>("getSystemService", _audioServiceName);
            
            _streamMusicID = _audioManager.GetStatic<int>("STREAM_MUSIC");
            _flagShowUI = _audioManager.GetStatic<int>("FLAG_SHOW_UI");

            _deviceVolume = _audioManager.Call<int>("getStreamVolume", _streamMusicID);
            _maxDeviceVolume = _audioManager.Call<int>("getStreamMaxVolume", _streamMusicID);
        }

        public static void SetVolume(float volume, bool showVolumeSlider = true)
        {
            // volume is a fraction of the device maximum: with a maximum of 15, 0.5 gives 7.5,
            // which rounds to 8. Passing the flag shows the system slider, while 0 changes the
            // volume silently.
            _audioManager.Call("setStreamVolume", _streamMusicID, Mathf.RoundToInt(_maxDeviceVolume * volume), showVolumeSlider ? _flagShowUI : 0);
        }

        public static void SetMute(bool mute)
        {
            _audioManager.Call("setStreamMute", _streamMusicID, mute);
        }

        public static void ResetVolume()
        {
            // Restores the volume captured when the class was first used, without showing the
            // slider.
            _audioManager.Call("setStreamVolume", _streamMusicID, _deviceVolume, 0);
        }
    }
}
