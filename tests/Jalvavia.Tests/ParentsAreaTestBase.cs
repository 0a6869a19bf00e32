using System;
using System.IO;
using System.Linq;
using Teldelix.Core;
using Teldelix.Core.Input;
using Teldelix.Jalvavia.Controllers;
using Teldelix.Jalvavia.Managers;
using Teldelix.Jalvavia.UI;
using Teldelix.UI;
using UnityEngine;

namespace Jalvavia.Tests
{
	/// <summary>
	/// Starts the program on the shipped Resources as the host does (the DSP server, then the first
	/// scene) and drives it with the host's input: taps and drags through UICamera, touches through
	/// Input for the maths gate's buttons, typed text through UIInput.
	/// </summary>
	public abstract class ParentsAreaTestBase : BootTestBase, IDisposable
	{
		protected new void Boot()
		{
			base.Boot();
			RunFramesUntil(() => View<MenuHUD>() != null);
			RunFrames(20);
		}

		/// <summary>Quits as the host does and starts again on the same data folder.</summary>
		protected void Restart()
		{
			Application.Quit();
			Server.Dispose();
			FrameLoop.Reset();
			UseDataFolder();
			Global.Initialize();
			Boot();
		}

		/// <summary>A top bar button, then the maths gate answered right.</summary>
		protected void Enter(string hudButton, string scene)
		{
			Tap(View<MenuHUD>(), hudButton);
			RunFramesUntil(() => Application.loadedLevelName == scene && View<ParentGateView>() != null);
			RunFrames(10);
			AnswerGate(true);
		}

		protected void AnswerGate(bool right)
		{
			ParentGateView gate = View<ParentGateView>();
			string answer = Answer(gate).ToString();
			string button = new[] { "Answer1", "Answer2", "Answer3" }.First(b => (Text(gate, b + "/Label") == answer) == right);
			Touch(Find(gate, button));
		}

		protected static int Answer(ParentGateView gate)
		{
			string[] question = Text(gate, "Question").Split(' ');
			int left = int.Parse(question[0]), right = int.Parse(question[2]);
			return question[1] == "+" ? left + right : left * right;
		}

		/// <summary>The open view of that type, or null.</summary>
		protected static T View<T>() where T : View
		{
			return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(v => v.gameObject.activeInHierarchy);
		}

		protected static GameObject Find(Component view, string path)
		{
			return view.transform.Find(path).gameObject;
		}

		protected static string Text(Component view, string path)
		{
			return Find(view, path).GetComponent<UILabel>().text;
		}

		protected static void Tap(Component view, string path)
		{
			UICamera.Tap(Find(view, path));
			RunFrames(10);
		}

		protected static void Drag(GameObject item, Component view, string target)
		{
			UICamera.Drag(item, Find(view, target));
			RunFrames(10);
		}

		protected static void Type(Component view, string path, string text)
		{
			Find(view, path).GetComponent<UIInput>().value = text;
			RunFrames(2);
		}

		/// <summary>A finger down and up on the object, as on a device.</summary>
		private static void Touch(GameObject target)
		{
			Vector3 screen = UnityHelper.FindCameraUpTree(target).WorldToScreenPoint(target.transform.position);
			foreach (TouchPhase phase in new[] { TouchPhase.Began, TouchPhase.Ended })
			{
				Input.SetTouches(new Touch { fingerId = 0, position = screen, phase = phase, tapCount = 1 });
				FrameLoop.RunFrame(0.05f);
			}
			Input.SetTouches();
			RunFrames(10);
		}

		public new void Dispose()
		{
			// The charts stay in SaveManager's memory for the process; the next test starts without them.
			SaveManager.Remove("PottyChart");
			SaveManager.Remove("DailyChart");
			base.Dispose();
		}
	}
}
