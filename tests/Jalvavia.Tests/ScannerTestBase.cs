using System;
using System.IO;
using System.Linq;
using Teldelix.Core;
using Teldelix.Jalvavia.Managers;
using Teldelix.UI;
using UnityEngine;
using Xunit;

namespace Jalvavia.Tests
{
	/// <summary>
	/// Drives the booted game as the host's commands do: objects named by their path from an open
	/// view, taps through UICamera (touches through Input for the project's touch buttons), product
	/// markers through the AR camera.
	/// </summary>
	public abstract class ScannerTestBase : BootTestBase, IDisposable
	{
		/// <summary>
		/// Drops the timers as the end of the process would, so a scanner's two minutes left
		/// running do not go off in the next test.
		/// </summary>
		public new void Dispose()
		{
			((System.Collections.IList)typeof(Teldelix.Core.Timing.TimerManager).GetField("_timers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
			base.Dispose();
		}

		/// <summary>The marker number of the licence's hundreds and the given last two digits.</summary>
		protected static int Marker(string licence, int type)
		{
			return (Array.FindIndex(ContentManager.Licenses, l => l.Name == licence) + 1) * 100 + type;
		}

		protected static Guid LicenceId(string licence)
		{
			return ContentManager.Licenses.First(l => l.Name == licence).ID;
		}

		/// <summary>Boots and lets the main menu's views start.</summary>
		protected void Start()
		{
			Boot();
			RunFrames(40);
		}

		/// <summary>Quits as the host does and starts again on the same data folder.</summary>
		protected void Restart()
		{
			Application.Quit();
			Server.Dispose();
			FrameLoop.Reset();
			UseDataFolder();
			Global.Initialize();
			Start();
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
					// "Name#N" is the N-th shown child of that name, as the host's look numbers them.
					string[] nameAndNth = parts[i].Split('#');
					int nth = nameAndNth.Length > 1 ? int.Parse(nameAndNth[1]) : 1;
					found = Enumerable.Range(0, found.childCount).Select(found.GetChild).Where(c => c.gameObject.activeSelf && c.name == nameAndNth[0]).Skip(nth - 1).FirstOrDefault();
				}
				if (found != null)
				{
					return found.gameObject;
				}
			}
			return null;
		}

		protected static string Label(string path)
		{
			return Find(path).GetComponent<UILabel>().text;
		}

		protected static void Tap(string path)
		{
			GameObject target = Find(path);
			Assert.True(target != null, "nothing on screen at " + path);
			if (target.GetComponent<Teldelix.Core.Input.InputColliderTouchButton>() == null)
			{
				UICamera.Tap(target);
			}
			else
			{
				Vector3 screen = UnityHelper.FindCameraUpTree(target).WorldToScreenPoint(target.transform.position);
				foreach (TouchPhase phase in new[] { TouchPhase.Began, TouchPhase.Ended })
				{
					Input.SetTouches(new Touch { fingerId = 0, position = screen, phase = phase, tapCount = 1 });
					FrameLoop.RunFrame(0.05f);
				}
				Input.SetTouches();
			}
			RunFrames(40);
		}

		/// <summary>Runs frames until the scene is loaded and its views are in.</summary>
		protected static void Until(string scene)
		{
			RunFramesUntil(() => Application.loadedLevelName == scene);
			RunFrames(40);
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

		/// <summary>What the program prints to the console while the action runs.</summary>
		protected static string Printed(Action action)
		{
			TextWriter console = Console.Out;
			StringWriter printed = new StringWriter();
			Console.SetOut(printed);
			try
			{
				action();
			}
			finally
			{
				Console.SetOut(console);
			}
			return printed.ToString();
		}
	}
}
