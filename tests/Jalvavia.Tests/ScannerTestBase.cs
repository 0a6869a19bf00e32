using System;
using System.Linq;
using Teldelix.Jalvavia.Managers;
using UnityEngine;

namespace Jalvavia.Tests
{
	/// <summary>
	/// The booted game (BootTestBase) with product markers held to the AR camera and the voice-overs
	/// it plays.
	/// </summary>
	public abstract class ScannerTestBase : BootTestBase
	{
		/// <summary>The marker number of the licence's hundreds and the given last two digits.</summary>
		protected static int Marker(string licence, int type)
		{
			return (Array.FindIndex(ContentManager.Licenses, l => l.Name == licence) + 1) * 100 + type;
		}

		protected static Guid LicenceId(string licence)
		{
			return ContentManager.Licenses.First(l => l.Name == licence).ID;
		}

		/// <summary>Holds the product marker in front of the camera for a moment.</summary>
		protected static void Scan(int marker)
		{
			Vuforia.VuforiaBehaviour.ShowMarker(marker);
			RunFrames(5);
			Vuforia.VuforiaBehaviour.HideMarker();
			RunFrames(35);
		}

		/// <summary>Whether a player of the audio controller is playing the clip.</summary>
		protected static bool Playing(string clip)
		{
			return UnityEngine.Object.FindObjectsOfType<AudioSource>().Any(source => source.isPlaying && source.clip != null && source.clip.name == clip);
		}
	}
}
