using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Teldelix.Core;
using Teldelix.Core.Input;
using Teldelix.Jalvavia.Controllers;
using Teldelix.Jalvavia.Data;
using Teldelix.Jalvavia.Managers;
using Teldelix.Jalvavia.UI;
using Teldelix.UI;
using UnityEngine;
using Xunit;

namespace Jalvavia.Tests
{
	/// <summary>
	/// Boots the shipped game as the host does: the shipped Resources, the DSP server stand-in and a
	/// root object with LoadingController. The Resources are a copy whose DSP settings name a free
	/// port, so a running host does not stand in the way. Drives the screens as the host's commands
	/// do: objects named by their path from an open view, taps and drags through UICamera (touches
	/// through Input for the project's touch buttons), typed text through UIInput.
	/// </summary>
	public abstract class BootTestBase : CoreTestBase, IDisposable
	{
		private static string _shippedCopy;

		protected DspServer Server;

		/// <summary>The frames a tap, drag or typed text is given to take effect.</summary>
		protected int SettleFrames = 40;

		protected static string ShippedResources
		{
			get
			{
				if (_shippedCopy == null)
				{
					string source = Path.Combine(AppContext.BaseDirectory, "Resources");
					string copy = Path.Combine(Path.GetTempPath(), "jalvavia-shipped-" + Guid.NewGuid().ToString("N"));
					foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
					{
						string target = Path.Combine(copy, Path.GetRelativePath(source, file));
						Directory.CreateDirectory(Path.GetDirectoryName(target));
						File.Copy(file, target);
					}
					TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
					probe.Start();
					int port = ((IPEndPoint)probe.LocalEndpoint).Port;
					probe.Stop();
					string dsp = Path.Combine(copy, "Data", "DSP.json");
					File.WriteAllText(dsp, File.ReadAllText(dsp).Replace(":5127/", ":" + port + "/"));
					_shippedCopy = copy;
				}
				return _shippedCopy;
			}
		}

		/// <summary>Boots on the platform and runs frames until the main menu and its top bar are up and started.</summary>
		protected void Boot(RuntimePlatform platform = RuntimePlatform.Android)
		{
			Application.platform = platform;
			Resources.RootFolder = ShippedResources;
			// A fresh process: licences that earlier tests loaded into ContentManager are forgotten.
			((System.Collections.IDictionary)typeof(ContentManager).GetField("_licenses", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
			Server = DspServer.FromSettings(File.ReadAllText(Path.Combine(ShippedResources, "Data", "DSP.json")));
			Server.Start();
			new GameObject("LoadingController").AddComponent<LoadingController>();
			RunFramesUntil(() => Application.loadedLevelName == "MainMenuScene" && View<MainMenuView>() != null && View<MenuHUD>() != null);
			RunFrames(40);
		}

		/// <summary>Quits as the host does and starts again on the same data folder and platform.</summary>
		protected void Restart()
		{
			Quit();
			Boot(Application.platform);
		}

		/// <summary>Quits as the host does and leaves a fresh engine on the same data folder.</summary>
		protected void Quit()
		{
			Application.Quit();
			// The session's end, asked for on quit, gets up to two seconds before the server stops.
			for (int waited = 0; waited < 2000 && Server.SessionsEnded.Length < Server.SessionsMade.Length; waited += 20)
			{
				System.Threading.Thread.Sleep(20);
			}
			Server.Dispose();
			FrameLoop.Reset();
			UseDataFolder();
			Global.Initialize();
		}

		/// <summary>The open view of that type, or null.</summary>
		protected static T View<T>() where T : View
		{
			GameObject root = GameObject.FindWithTag("ViewManager");
			return root == null ? null : root.GetComponentsInChildren<T>().FirstOrDefault(v => v.gameObject.activeInHierarchy);
		}

		/// <summary>
		/// The shown object at the path (an open view's name, then the names of shown children;
		/// "Name#N" is the N-th shown child of that name, as the host's look numbers them), or null.
		/// </summary>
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

		private static GameObject Present(string path)
		{
			GameObject found = Find(path);
			Assert.True(found != null, "nothing on screen at " + path);
			return found;
		}

		protected static string Label(string path)
		{
			return Present(path).GetComponent<UILabel>().text;
		}

		protected void Tap(string path)
		{
			Tap(Present(path));
		}

		/// <summary>NGUI's press and click; for the project's touch buttons a finger down and up through Input, as on a device.</summary>
		protected void Tap(GameObject target)
		{
			if (target.GetComponent<InputColliderTouchButton>() == null)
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
			RunFrames(SettleFrames);
		}

		protected void Drag(string item, string target)
		{
			Drag(Present(item), Present(target));
		}

		protected void Drag(GameObject item, GameObject target)
		{
			UICamera.Drag(item, target);
			RunFrames(SettleFrames);
		}

		protected void Type(string path, string text)
		{
			Present(path).GetComponent<UIInput>().value = text;
			RunFrames(SettleFrames);
		}

		/// <summary>Runs frames until the scene is loaded and its views are in.</summary>
		protected void Until(string scene)
		{
			RunFramesUntil(() => Application.loadedLevelName == scene);
			RunFrames(SettleFrames);
		}

		/// <summary>The right answer to the maths gate's question.</summary>
		protected static int GateAnswer()
		{
			string[] question = Label("ParentGateUI/Question").Split(' ');
			int left = int.Parse(question[0]), right = int.Parse(question[2]);
			return question[1] == "+" ? left + right : left * right;
		}

		/// <summary>Touches the maths gate's right answer, or a wrong one.</summary>
		protected void AnswerGate(bool right)
		{
			string answer = GateAnswer().ToString();
			Tap("ParentGateUI/" + new[] { "Answer1", "Answer2", "Answer3" }.First(b => (Label("ParentGateUI/" + b + "/Label") == answer) == right));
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

		public new void Dispose()
		{
			// The charts stay in SaveManager's memory for the process; the next test starts without them.
			SaveManager.Remove("PottyChart");
			SaveManager.Remove("DailyChart");
			// The sticker book stays in StickerBookManager's memory for the process; the next test starts with an empty one.
			typeof(StickerBookManager).GetField("_data", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new StickerBookData());
			Application.platform = RuntimePlatform.Android;
			if (Server != null)
			{
				Server.Dispose();
			}
			base.Dispose();
		}
	}
}
