using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Teldelix.Core;
using Teldelix.Jalvavia.Data;
using Teldelix.Jalvavia.Managers;
using Teldelix.UI;
using UnityEngine;
using Xunit;

namespace Jalvavia.Tests
{
	/// <summary>
	/// Boots the game as the host does (BootTestBase) and drives the screens as its commands do:
	/// objects named by their path from an open view, taps and drags through UICamera, the
	/// camera's picture through EtceteraAndroid.ChosenImagePath.
	/// </summary>
	public abstract class BookTestBase : BootTestBase, IDisposable
	{
		protected void StartGame(RuntimePlatform platform = RuntimePlatform.Android)
		{
			Application.platform = platform;
			Boot();
			RunFrames(40);
			// A new process reads the sticker book save afresh; the manager keeps it in a static field.
			StickerBookData book;
			if (!SaveManager.Load(StickerBookData.NAME, out book))
			{
				book = new StickerBookData();
			}
			typeof(StickerBookManager).GetField("_data", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, book);
		}

		/// <summary>Quits as the host does and starts again on the same data folder.</summary>
		protected void Restart()
		{
			Application.Quit();
			Server.Dispose();
			FrameLoop.Reset();
			UseDataFolder();
			Global.Initialize();
			StartGame(Application.platform);
		}

		public new void Dispose()
		{
			Application.platform = RuntimePlatform.Android;
			base.Dispose();
		}

		/// <summary>The active object at the path (view name, then child names), or null.</summary>
		protected static GameObject Find(string path)
		{
			string[] parts = path.Split('/');
			GameObject root = GameObject.FindWithTag("ViewManager");
			View[] views = root != null ? root.GetComponentsInChildren<View>() : new View[0];
			foreach (View view in views.Where(v => v.name == parts[0] && v.gameObject.activeInHierarchy))
			{
				Transform found = view.transform;
				for (int i = 1; i < parts.Length && found != null; i++)
				{
					found = Enumerable.Range(0, found.childCount).Select(found.GetChild).FirstOrDefault(c => c.gameObject.activeSelf && c.name == parts[i]);
				}
				if (found != null)
				{
					return found.gameObject;
				}
			}
			return null;
		}

		protected static void Tap(string path)
		{
			UICamera.Tap(Present(path));
			RunFrames(40);
		}

		protected static void Drag(string item, string target)
		{
			UICamera.Drag(Present(item), Present(target));
			RunFrames(40);
		}

		private static GameObject Present(string path)
		{
			GameObject found = Find(path);
			Assert.True(found != null, "nothing on screen at " + path);
			return found;
		}

		protected static string Label(string path)
		{
			return Find(path).GetComponent<UILabel>().text;
		}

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
