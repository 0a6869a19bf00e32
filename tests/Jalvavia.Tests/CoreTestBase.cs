using System;
using System.IO;
using System.Threading;
using Teldelix.Core;
using Teldelix.Core.AssetBundles;
using Teldelix.Core.OutOfProcess;
using UnityEngine;

namespace Jalvavia.Tests
{
	/// <summary>
	/// Starts every test on a fresh stand-in engine with its own data and Resources folders, with
	/// Global pumping the framework each frame, and clears the framework's static state after it.
	/// </summary>
	public abstract class CoreTestBase : IDisposable
	{
		protected readonly string DataFolder;

		protected CoreTestBase()
		{
			FrameLoop.Reset();
			DataFolder = Path.Combine(Path.GetTempPath(), "jalvavia-core-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(DataFolder);
			UseDataFolder();
			Global.Initialize();
		}

		protected string ResourcesFolder { get { return Path.Combine(DataFolder, "Resources"); } }

		/// <summary>
		/// Points the engine at this test's folders (again after a restart).
		/// </summary>
		protected void UseDataFolder()
		{
			Application.persistentDataPath = DataFolder;
			Application.temporaryCachePath = Path.Combine(DataFolder, "cache");
			Resources.RootFolder = ResourcesFolder;
		}

		protected static void RunFrames(int count, float deltaTime = 0.05f)
		{
			for (int i = 0; i < count; i++)
			{
				FrameLoop.RunFrame(deltaTime);
			}
		}

		/// <summary>
		/// Runs frames until the condition holds; background work (file and HTTP reads) gets
		/// real time too. Gives up after ten seconds.
		/// </summary>
		protected static void RunFramesUntil(Func<bool> condition)
		{
			DateTime end = DateTime.UtcNow.AddSeconds(10);
			while (!condition() && DateTime.UtcNow < end)
			{
				FrameLoop.RunFrame(0.02f);
				Thread.Sleep(2);
			}
		}

		public void Dispose()
		{
			Global.OnSceneChange();
			AssetManager.LoadMode = AssetManager.LoadMethod.Bundle;
			AssetManager.UnloadBundles();
			AssetManager.LoadMode = AssetManager.LoadMethod.Resource;
			OOPManager.Flush();
			// Timers left running by the test's screens end with it, as they would with the process.
			((System.Collections.IList)typeof(Teldelix.Core.Timing.TimerManager).GetField("_timers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
			Input.SetTouches();
			FrameLoop.Reset();
			try
			{
				Directory.Delete(DataFolder, true);
			}
			catch (IOException)
			{
			}
		}
	}
}
