// The example host: it does the engine's part and no more. It points the engine stand-in at the
// Resources and data folders, sets the platform, starts the DSP server stand-in, creates the first
// scene (a root object with LoadingController), runs the frame loop in real time and reads typed
// commands that stand for the touch screen and the camera.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Teldelix.Core.Input;
using Teldelix.Jalvavia.Controllers;
using Teldelix.UI;
using UnityEngine;

public static class Program
{
	private const float FrameTime = 1f / 30f;
	private const float SettleTime = 0.5f;

	public static int Main(string[] args)
	{
		string platform = "Android";
		string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Jalvavia");
		string resources = Path.Combine(AppContext.BaseDirectory, "Resources");
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			switch (args[i])
			{
				case "--platform": platform = args[i + 1]; break;
				case "--data": data = args[i + 1]; break;
				case "--resources": resources = args[i + 1]; break;
				case "--camera": Teldelix.Jalvavia.Native.CameraAccessDenied = args[i + 1] == "denied"; break;
			}
		}

		Application.platform = platform.Equals("iOS", StringComparison.OrdinalIgnoreCase) ? RuntimePlatform.IPhonePlayer : RuntimePlatform.Android;
		Application.persistentDataPath = data;
		Application.temporaryCachePath = Path.Combine(data, "cache");
		Resources.RootFolder = resources;

		using (DspServer server = DspServer.FromSettings(File.ReadAllText(Path.Combine(resources, "Data", "DSP.json"))))
		{
			server.Start();
			new GameObject("LoadingController").AddComponent<LoadingController>();

			BlockingCollection<string> commands = new BlockingCollection<string>();
			Thread reader = new Thread(() =>
			{
				string line;
				while ((line = Console.In.ReadLine()) != null)
				{
					commands.Add(line);
				}
				commands.Add("quit");
			});
			reader.IsBackground = true;
			reader.Start();

			float busyUntil = SettleTime * 4;
			while (true)
			{
				string command;
				if (Time.time >= busyUntil && commands.TryTake(out command))
				{
					// The product the last scan showed is taken away from the camera.
					Vuforia.VuforiaBehaviour.HideMarker();
					float wait;
					if (!Run(command.Trim(), out wait))
					{
						break;
					}
					busyUntil = Time.time + Mathf.Max(wait, SettleTime);
				}
				Thread.Sleep((int)(FrameTime * 1000));
				FrameLoop.RunFrame(FrameTime);
				if (Application.QuitRequested)
				{
					break;
				}
			}
			Application.Quit();
			// The game ends its analytics session on quit; that request gets up to two seconds
			// before the server stops.
			for (int waited = 0; waited < 2000 && server.SessionsEnded.Length < server.SessionsMade.Length; waited += 20)
			{
				Thread.Sleep(20);
			}
		}
		return 0;
	}

	private static bool Run(string command, out float wait)
	{
		wait = 0f;
		if (command.Length == 0 || command.StartsWith("#"))
		{
			return true;
		}
		Console.WriteLine("> " + command);
		string[] words = command.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		// The input into the game, run once the host has read the command's paths and words.
		Action input = null;
		try
		{
			switch (words[0])
			{
				case "quit":
					return false;
				case "look":
					Look();
					break;
				case "wait":
					wait = float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "tap":
					GameObject tapped = Find(words[1]);
					input = () => Tap(tapped);
					break;
				case "drag":
					GameObject dragged = Find(words[1]), target = Find(words[2]);
					input = () => UICamera.Drag(dragged, target);
					break;
				case "type":
					UIInput field = Find(words[1]).GetComponent<UIInput>();
					if (field == null) throw new ArgumentException("no input at " + words[1]);
					input = () => field.value = words.Length > 2 ? words[2] : "";
					break;
				case "scan":
					Vuforia.VuforiaBehaviour.ShowMarker(int.Parse(words[1]));
					break;
				case "photo":
					EtceteraAndroid.ChosenImagePath = Path.GetFullPath(words[1]);
					break;
				default:
					Console.WriteLine("commands: look, tap PATH, drag PATH TARGET, type PATH TEXT, scan NUMBER, photo FILE, wait SECONDS, quit");
					break;
			}
		}
		catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException || e is FormatException)
		{
			Console.WriteLine("! " + e.Message);
			return true;
		}
		// What the game throws is printed as the engine prints an exception from a behaviour.
		try
		{
			if (input != null) input();
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
		return true;
	}

	/// <summary>The open views in depth order.</summary>
	private static List<View> Views()
	{
		GameObject root = GameObject.FindWithTag("ViewManager");
		if (root == null)
		{
			return new List<View>();
		}
		return root.GetComponentsInChildren<View>().Where(v => v.gameObject.activeInHierarchy).OrderBy(v => v.InternalSortOrder).ToList();
	}

	private static GameObject Find(string path)
	{
		string[] parts = path.Split('/');
		foreach (View view in Views())
		{
			if (view.name != parts[0])
			{
				continue;
			}
			Transform found = view.transform;
			for (int i = 1; i < parts.Length && found != null; i++)
			{
				// "Name#N" is the N-th shown child of that name, as look numbers them.
				int nth = 1, hash = parts[i].LastIndexOf('#');
				string name = hash > 0 && int.TryParse(parts[i].Substring(hash + 1), out nth) ? parts[i].Substring(0, hash) : parts[i];
				found = Enumerable.Range(0, found.childCount).Select(found.GetChild)
					.Where(child => child.gameObject.activeSelf && child.name == name).Skip(nth - 1).FirstOrDefault();
			}
			if (found != null)
			{
				return found.gameObject;
			}
		}
		throw new ArgumentException("nothing on screen at " + path);
	}

	private static void Look()
	{
		Console.WriteLine("scene " + Application.loadedLevelName);
		foreach (View view in Views())
		{
			Console.WriteLine("[" + view.InternalSortOrder + "] " + view.name);
			Print(view.transform, 1);
		}
		// What sounds: the clips of the audio sources that are playing or scheduled.
		string[] playing = UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying && s.clip != null).Select(s => s.clip.name).ToArray();
		if (playing.Length > 0)
		{
			Console.WriteLine("playing: " + string.Join(", ", playing));
		}
	}

	private static void Print(Transform parent, int depth)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			if (!child.gameObject.activeSelf)
			{
				continue;
			}
			int same = Enumerable.Range(0, i).Select(parent.GetChild).Count(c => c.gameObject.activeSelf && c.name == child.name);
			string line = new string(' ', depth * 2) + child.name + (same > 0 ? "#" + (same + 1) : "");
			UILabel label = child.GetComponent<UILabel>();
			UIButton button = child.GetComponent<UIButton>();
			UIToggle toggle = child.GetComponent<UIToggle>();
			UIInput input = child.GetComponent<UIInput>();
			if (label != null) line += " \"" + label.text + "\"";
			if (button != null) line += button.isEnabled ? " [button]" : " [button, disabled]";
			if (toggle != null) line += toggle.value ? " [on]" : " [off]";
			if (input != null) line += " [input \"" + input.value + "\"]";
			UITexture texture = child.GetComponent<UITexture>();
			if (texture != null && texture.mainTexture != null) line += " [picture " + texture.mainTexture.width + "x" + texture.mainTexture.height + "]";
			if (child.GetComponent<InputColliderTouchButton>() != null) line += " [touch]";
			UIWidget widget = child.GetComponent<UIWidget>();
			if (widget != null && !widget.enabled) line += " [hidden]";
			Console.WriteLine(line);
			Print(child, depth + 1);
		}
	}

	/// <summary>
	/// Project components that read touches their own way get a touch through Input, as on a
	/// device; everything else gets NGUI's press and click.
	/// </summary>
	private static void Tap(GameObject target)
	{
		if (target.GetComponent<InputColliderTouchButton>() == null)
		{
			UICamera.Tap(target);
			return;
		}
		Camera camera = Teldelix.Core.UnityHelper.FindCameraUpTree(target);
		Vector3 screen = camera.WorldToScreenPoint(target.transform.position);
		foreach (TouchPhase phase in new[] { TouchPhase.Began, TouchPhase.Ended })
		{
			Input.SetTouches(new Touch { fingerId = 0, position = screen, phase = phase, tapCount = 1 });
			FrameLoop.RunFrame(FrameTime);
		}
		Input.SetTouches();
	}
}
