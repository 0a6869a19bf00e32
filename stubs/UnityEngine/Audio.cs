// Stand-in for the Unity engine's audio: AudioClip (read from PCM WAV data), AudioSource (play state advanced by the frame loop, no sound output), AudioSettings.dspTime.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		int _samples, _channels, _frequency;

		AudioClip() { }

		public int samples { get { return _samples; } }
		public int channels { get { return _channels; } }
		public int frequency { get { return _frequency; } }
		public float length { get { return _frequency > 0 ? (float)_samples / _frequency : 0f; } }

		/// <summary>Reads the format and data chunks of a PCM WAV file; null when the data is not one.</summary>
		internal static AudioClip FromWav(byte[] data, string name)
		{
			if (data.Length < 12 || Encoding.ASCII.GetString(data, 0, 4) != "RIFF" || Encoding.ASCII.GetString(data, 8, 4) != "WAVE") return null;
			int channels = 0, rate = 0, bits = 0, dataBytes = -1;
			for (int pos = 12; pos + 8 <= data.Length;)
			{
				string id = Encoding.ASCII.GetString(data, pos, 4);
				int size = BitConverter.ToInt32(data, pos + 4);
				if (id == "fmt ")
				{
					channels = BitConverter.ToInt16(data, pos + 10);
					rate = BitConverter.ToInt32(data, pos + 12);
					bits = BitConverter.ToInt16(data, pos + 22);
				}
				else if (id == "data") dataBytes = Math.Min(size, data.Length - pos - 8);
				pos += 8 + size + (size & 1);
			}
			if (channels <= 0 || rate <= 0 || bits <= 0 || dataBytes < 0) return null;
			return new AudioClip { name = name, _channels = channels, _frequency = rate, _samples = dataBytes / (channels * bits / 8) };
		}
	}

	public class AudioSource : Behaviour
	{
		AudioClip _clip;
		[NonSerialized] bool _playing, _paused;
		[NonSerialized] double _position, _delay;
		[NonSerialized] readonly List<float> _oneShots = new List<float>();

		public AudioClip clip { get { return _clip; } set { if (!ReferenceEquals(_clip, value)) Stop(); _clip = value; } }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool mute { get; set; }
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;

		/// <summary>True from Play (including a delay before it starts) until the clip ends or Stop.</summary>
		public bool isPlaying { get { return (_playing && !_paused) || _oneShots.Count > 0; } }

		public float time
		{
			get { return (float)_position; }
			set { _position = _clip != null ? Math.Max(0, Math.Min(value, _clip.length)) : 0; }
		}
		public int timeSamples
		{
			get { return _clip != null ? (int)(_position * _clip.frequency) : 0; }
			set { _position = _clip != null && _clip.frequency > 0 ? (double)value / _clip.frequency : 0; }
		}

		public void Play() { Start(0); }
		public void PlayScheduled(double time) { Start(Math.Max(0, time - AudioSettings.dspTime)); }
		public void Stop() { _playing = false; _paused = false; _position = 0; _delay = 0; }
		public void Pause() { if (_playing) _paused = true; }
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			// volumeScale is ignored in this stub, unlike Unity, which scales the one-shot's
			// loudness by it. Only the clip's length is kept, and OnEngineAdvance counts it down
			// so that isPlaying stays true while the one-shot would sound.
			if (clip != null && _live) _oneShots.Add(clip.length);
		}

		void Start(double delay)
		{
			if (_clip == null || !_live) return;
			if (_playing && !_paused) _position = 0;
			_playing = true;
			_paused = false;
			_delay = delay;
		}

		internal override void OnEngineEnable() { if (playOnAwake && _clip != null) Start(0); }
		internal override void OnEngineDisable() { Stop(); _oneShots.Clear(); }

		internal override void OnEngineAdvance(float deltaTime)
		{
			for (int i = _oneShots.Count - 1; i >= 0; i--)
				if ((_oneShots[i] -= deltaTime * Math.Abs(pitch)) <= 0) _oneShots.RemoveAt(i);
			if (!_playing || _paused || _clip == null) return;
			double dt = deltaTime;
			if (_delay > 0)
			{
				_delay -= dt;
				if (_delay > 0) return;
				dt = -_delay;
				_delay = 0;
			}
			_position += dt * pitch;
			double length = _clip.length;
			if (_position >= length)
			{
				if (loop && length > 0) _position %= length;
				else Stop();
			}
		}
	}

	public static class AudioSettings
	{
		static double _dspTime;
		/// <summary>The audio clock in seconds; advances with each frame's (unscaled) time.</summary>
		public static double dspTime { get { return _dspTime; } }
		internal static void Advance(float deltaTime) { _dspTime += deltaTime; }
		internal static void Reset() { _dspTime = 0; }
	}
}
