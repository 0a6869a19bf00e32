using System;
using Teldelix.Core;
using UnityEngine;

namespace Teldelix.Jalvavia.Audio
{
	/// <summary>
	/// Associates an AudioClip with an identifier that is relative to a clip
	/// in the app. Cached AudioClip are always loaded into memory unless 
	/// specifically unloaded by a call.
	/// </summary>
	[Serializable]
	public class CachedAudioClip : IDisposable
	{
		#region Public Vars

		/// <summary>
		/// Lookup key. It is matched exactly, and only the first entry with a given name is ever
		/// used.
		/// </summary>
		public string name;
		[Tooltip("The audio bus this clip will take its settings from.")]
		public string bus;
		public AudioClip clip;
		/// <summary>
		/// The latest completion wait started by Play with a callback; UnloadCachedAudioClip stops
		/// it.
		/// </summary>
		public Coroutine onCompleteCoroutine;

		#endregion

		#region Internal Vars

		/// <summary>
		/// If the audio clip is a reference to another audio source (aka. no audio clip playback).
		/// </summary>
		internal bool isReference = false;

		/// <summary>
		/// The audio source this cached audio action references.
		/// </summary>
		internal AudioSource referencedAudioSource;

		#endregion

		#region Methods

		/// <summary>
		/// Disposes of the clip memory which removes it from runtime.
		/// </summary>
		public void Dispose()
		{
			Resources.UnloadAsset(clip);
			// Cleared so the entry keeps no reference to the unloaded asset.
			clip = null;
		}

		#endregion
	}
}
