using System.IO;
using UnityEngine;

namespace Jalvavia.Tests
{
	/// <summary>
	/// The booted game (BootTestBase) with the pictures the camera or album hands back through
	/// EtceteraAndroid.ChosenImagePath, and the gallery the snapshots go to.
	/// </summary>
	public abstract class BookTestBase : BootTestBase
	{
		/// <summary>A picture file of the given size for the camera or album to hand back.</summary>
		protected string Picture(string name, int width, int height)
		{
			string path = Path.Combine(DataFolder, name);
			File.WriteAllBytes(path, new Texture2D(width, height).EncodeToPNG());
			return path;
		}

		protected string Gallery(string name)
		{
			return Path.Combine(DataFolder, "Gallery", name);
		}
	}
}
