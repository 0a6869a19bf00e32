// Stand-in for the Unity engine's legacy animation: Animation, AnimationClip, AnimationState (play state and time advanced by the frame loop; nothing is animated).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	public class TrackedReference
	{
		public static implicit operator bool(TrackedReference r) { return r != null; }
	}

	public sealed class AnimationState : TrackedReference
	{
		internal AnimationState(AnimationClip clip, string name) { this.clip = clip; this.name = name; }
		public AnimationClip clip { get; }
		public string name { get; set; }
		public bool enabled { get; set; }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip.length; } }
	}

	public class Animation : Behaviour
	{
		readonly List<AnimationState> _states = new List<AnimationState>();

		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }

		public AnimationState this[string name] { get { return _states.FirstOrDefault(s => s.name == name); } }
		public void AddClip(AnimationClip clip, string newName)
		{
			_states.RemoveAll(s => s.name == newName);
			_states.Add(new AnimationState(clip, newName) { wrapMode = clip.wrapMode });
		}

		public bool isPlaying { get { return _states.Any(s => s.enabled); } }

		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null && clip != null && clip.name == animation) { AddClip(clip, animation); state = this[animation]; }
			if (state == null || !_live) return false;
			foreach (AnimationState s in _states) if (s != state) s.enabled = false;
			state.enabled = true;
			state.time = state.speed < 0 ? state.length : 0;
			return true;
		}
		public void Stop() { foreach (AnimationState s in _states) { s.enabled = false; s.time = 0; } }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.enabled = false; s.time = 0; } }
		/// <summary>
		/// Sample does nothing in this stub, unlike Unity, which applies the pose of the current
		/// animation states to the object.
		/// </summary>
		public void Sample() { }

		internal override void OnEngineCloned(Component source, Func<object, object> copy)
		{
			foreach (AnimationState s in ((Animation)source)._states)
				_states.Add(new AnimationState(s.clip, s.name) { wrapMode = s.wrapMode, speed = s.speed });
		}

		internal override void OnEngineEnable()
		{
			if (playAutomatically && clip != null) Play(clip.name);
		}
		internal override void OnEngineDisable() { Stop(); }

		internal override void OnEngineAdvance(float deltaTime)
		{
			foreach (AnimationState s in _states)
			{
				if (!s.enabled) continue;
				s.time += deltaTime * s.speed;
				WrapMode mode = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
				bool ended = s.speed >= 0 ? s.time >= s.length : s.time <= 0;
				if (!ended) continue;
				// In this stub, PingPong wraps the time back to the start just as Loop does,
				// unlike Unity, which plays the clip backwards on alternate passes.
				if (mode == WrapMode.Loop || mode == WrapMode.PingPong) s.time = s.length > 0 ? ((s.time % s.length) + s.length) % s.length : 0;
				else if (mode != WrapMode.ClampForever) { s.enabled = false; s.time = 0; }
			}
		}
	}
}
