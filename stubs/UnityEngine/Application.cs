// Stand-in for the Unity engine's Application (data folders, platform, URLs, quitting, level loading), Screen, SystemInfo and Handheld.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Application
	{
		static string _persistentDataPath, _temporaryCachePath;
		static readonly List<PendingLoad> _pendingLoads = new List<PendingLoad>();
		static Type[] _allTypes;

		class PendingLoad { public string Name; public bool Additive; public AsyncOperation Operation; }

		static string DefaultDataRoot
		{
			get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Jalvavia"); }
		}

		/// <summary>Host setting: the folder PlayerPrefs, the device id and the game's saved files live in.</summary>
		public static string persistentDataPath
		{
			get { string p = _persistentDataPath ?? Path.Combine(DefaultDataRoot, "data"); Directory.CreateDirectory(p); return p; }
			set { _persistentDataPath = value; PlayerPrefs.Reset(); }
		}
		/// <summary>Host setting: the cache folder.</summary>
		public static string temporaryCachePath
		{
			get { string p = _temporaryCachePath ?? Path.Combine(DefaultDataRoot, "cache"); Directory.CreateDirectory(p); return p; }
			set { _temporaryCachePath = value; }
		}

		/// <summary>Host setting, default Android (the product's main target).</summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

		/// <summary>Stand-in only: set once Quit was called, so the host can stop.</summary>
		public static bool QuitRequested { get; private set; }

		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }

		public static void Quit()
		{
			if (QuitRequested) return;
			QuitRequested = true;
			Engine.SendToAll("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		public static string loadedLevelName { get; private set; } = "";

		public static void LoadLevel(string name) { Queue(name, false); }
		/// <summary>Levels by index come from the build settings, which the stand-in does not have.</summary>
		public static void LoadLevel(int index)
		{
			Debug.LogError("Level '" + index + "' couldn't be loaded because it has not been added to the build settings.");
		}
		public static AsyncOperation LoadLevelAsync(string name) { return Queue(name, false); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Queue(name, true); }

		static AsyncOperation Queue(string name, bool additive)
		{
			PendingLoad load = new PendingLoad { Name = name, Additive = additive, Operation = new AsyncOperation() };
			_pendingLoads.Add(load);
			return load.Operation;
		}

		/// <summary>At the end of a frame: replaces the scene by a root object that carries the scene's root behaviour.</summary>
		internal static void RunPendingLoads()
		{
			PendingLoad[] loads = _pendingLoads.ToArray();
			_pendingLoads.Clear();
			foreach (PendingLoad load in loads)
			{
				Type type = FindType(load.Name, typeof(MonoBehaviour));
				if (type == null)
				{
					Debug.LogError("Level '" + load.Name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
					continue;
				}
				if (!load.Additive)
				{
					Engine.DestroySceneObjects();
					loadedLevelName = load.Name;
				}
				GameObject root = new GameObject(load.Name);
				root.AddComponent(type);
				load.Operation.Finish();
			}
		}

		/// <summary>A class derived from baseType, by full or simple name, in the loaded assemblies.</summary>
		internal static Type FindType(string name, Type baseType)
		{
			if (_found.TryGetValue((name, baseType), out Type known)) return known;
			System.Reflection.Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
			if (assemblies.Length != _scannedCount)
			{
				List<Type> types = new List<Type>();
				foreach (System.Reflection.Assembly a in assemblies)
				{
					try { types.AddRange(a.GetTypes()); }
					catch (System.Reflection.ReflectionTypeLoadException e) { types.AddRange(e.Types.Where(t => t != null)); }
				}
				_allTypes = types.Where(t => typeof(Component).IsAssignableFrom(t)).ToArray();
				_scannedCount = assemblies.Length;
			}
			Type type = _allTypes.FirstOrDefault(t => t.FullName == name && baseType.IsAssignableFrom(t))
				?? _allTypes.FirstOrDefault(t => t.Name == name && baseType.IsAssignableFrom(t));
			if (type != null) _found[(name, baseType)] = type;
			return type;
		}
		static readonly Dictionary<(string, Type), Type> _found = new Dictionary<(string, Type), Type>();
		static int _scannedCount;

		internal static void Reset()
		{
			_pendingLoads.Clear();
			loadedLevelName = "";
			QuitRequested = false;
		}
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public static class Screen
	{
		/// <summary>Host settings: the screen size in pixels and its density.</summary>
		public static int width { get; set; } = 1024;
		public static int height { get; set; } = 768;
		public static float dpi { get; set; } = 160f;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }
	}

	public static class SystemInfo
	{
		/// <summary>A random id made once and kept in the data folder, so it is stable for that folder.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "device-id.txt");
				if (File.Exists(file)) return File.ReadAllText(file).Trim();
				string id = Guid.NewGuid().ToString("N");
				File.WriteAllText(file, id);
				return id;
			}
		}
		public static string operatingSystem { get { return Application.platform == RuntimePlatform.IPhonePlayer ? "iPhone OS 8.0" : "Android OS 5.0 / API-21"; } }
	}

	public static class Handheld
	{
		public static void PlayFullScreenMovie(string path) { Console.WriteLine("PlayFullScreenMovie: " + path); }
		public static void PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) { PlayFullScreenMovie(path); }
	}
}
