using System;
using System.Linq;
using Teldelix.UI;
using UnityEngine;

namespace Jalvavia.Tests
{
	/// <summary>
	/// Boots as the host does (BootTestBase), opens an activity from the main menu and drives the
	/// screens with the host's input: taps and drags through UICamera, frames through FrameLoop.
	/// </summary>
	public abstract class ActivityTestBase : BootTestBase, IDisposable
	{
		public new void Dispose()
		{
			Application.platform = RuntimePlatform.Android;
			base.Dispose();
		}

		/// <summary>Taps the activity's button on the licence's tile of the main menu.</summary>
		protected void StartActivity(string licence, string activity, RuntimePlatform platform = RuntimePlatform.Android)
		{
			Application.platform = platform;
			Boot();
			RunFrames(10);
			Tap(GameObject.Find(licence + "(Clone)/" + activity));
		}

		/// <summary>The open view of that name, or null.</summary>
		protected static T View<T>(string name) where T : View
		{
			return GameObject.FindWithTag("ViewManager").GetComponentsInChildren<T>().FirstOrDefault(v => v.name == name && v.gameObject.activeInHierarchy);
		}

		protected static GameObject Child(Component parent, string path)
		{
			return parent.transform.Find(path).gameObject;
		}

		protected static void Tap(GameObject target)
		{
			UICamera.Tap(target);
			RunFrames(10);
		}

		protected static void Drag(GameObject item, GameObject target)
		{
			UICamera.Drag(item, target);
			RunFrames(10);
		}
	}
}
