using System;
using System.Collections.Generic;
using UnityEngine;

namespace Teldelix.Jalvavia.Audio
{
	/// <summary>
	/// Contains information about an audio bus's current state.
	/// </summary>
	[Serializable]
	public class AudioBusInfo
	{
		public string name;
		/// <summary>
		/// Multiplied into a clip's volume when it starts on this bus; fades move it toward 0 or 1.
		/// </summary>
		public float volume = 1f;
		public float pitch = 1f;
		public List<AudioSource> audioSources = new List<AudioSource>();

		public AudioBusInfo() { }

		public override string ToString()
		{
			return name;
		}
	}
}
