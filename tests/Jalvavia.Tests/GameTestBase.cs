using System;
using System.IO;
using Newtonsoft.Json;
using Teldelix.Jalvavia.Managers;

namespace Jalvavia.Tests
{
	/// <summary>
	/// A fresh engine and data folder (from CoreTestBase) whose Resources hold a small content file
	/// with a common catalogue and two licences, their unlock trees and the analytics settings; the
	/// app is started on it as LoadingController does.
	/// </summary>
	public abstract class GameTestBase : CoreTestBase
	{
		protected static readonly Guid AlphaId = new Guid("a1000000-0000-0000-0000-000000000001");
		protected static readonly Guid BetaId = new Guid("b2000000-0000-0000-0000-000000000002");

		// Common chart stickers: Star is unlocked by default, Moon is not.
		protected static readonly Guid StarId = new Guid("c0000000-0000-0000-0000-000000000001");
		protected static readonly Guid MoonId = new Guid("c0000000-0000-0000-0000-000000000002");

		// Alpha's content; the park and the hat are unlocked by default.
		protected static readonly Guid ParkId = new Guid("a1b00000-0000-0000-0000-000000000001");
		protected static readonly Guid BallId = new Guid("a1a00000-0000-0000-0000-000000000001");
		protected static readonly Guid HeroId = new Guid("a1c00000-0000-0000-0000-000000000001");
		protected static readonly Guid HatId = new Guid("a1d00000-0000-0000-0000-000000000001");
		protected static readonly Guid TailId = new Guid("a1d00000-0000-0000-0000-000000000002");
		protected static readonly Guid EarsId = new Guid("a1d00000-0000-0000-0000-000000000003");
		protected static readonly Guid DancerId = new Guid("a1e00000-0000-0000-0000-000000000001");

		// Beta's one photo sticker.
		protected static readonly Guid CapId = new Guid("b2d00000-0000-0000-0000-000000000001");

		protected GameTestBase()
		{
			WriteResource("Data/Content.json", JsonConvert.SerializeObject(new
			{
				common = new { chartStickers = new[] { Entry(StarId, "Star", true), Entry(MoonId, "Moon", false) } },
				licenses = new object[]
				{
					new
					{
						id = AlphaId, name = "Alpha",
						backgrounds = new[] { Entry(ParkId, "Park", true) },
						props = new[] { Entry(BallId, "Ball", false) },
						characters = new[] { Entry(HeroId, "Hero", false) },
						photoStickers = new[] { Entry(HatId, "Hat", true), Entry(TailId, "Tail", false), Entry(EarsId, "Ears", false) },
						musicCharacters = new[] { Entry(DancerId, "Dancer", false) },
					},
					new
					{
						id = BetaId, name = "Beta",
						backgrounds = new object[0], props = new object[0], characters = new object[0],
						photoStickers = new[] { Entry(CapId, "Cap", false) },
						musicCharacters = new object[0],
					},
				},
			}));
			WriteResource("Data/DSP.json", JsonConvert.SerializeObject(new { url = "http://127.0.0.1:9/", apiRoute = "api/sessions", applicationId = "app", clientId = "client", clientSecret = "secret" }));
			// Alpha's photo booth: the hat bundle is owned from the start, the last bundle needs a
			// second tail.
			WriteResource("Alpha/TailActivity/UnlockTree.json", UnlockTree(new[] { HatId }, new[] { TailId }, new[] { TailId, EarsId }));
			WriteResource("Alpha/MusicGame/UnlockTree.json", UnlockTree(new[] { DancerId }));
			WriteResource("Alpha/StickerBook/UnlockTree.json", UnlockTree(new[] { BallId }, new[] { HeroId }));
			WriteResource("Beta/TailActivity/UnlockTree.json", UnlockTree(new[] { CapId }));

			AppManager.Initialize();
		}

		/// <summary>
		/// Starts the app again on the same data folder once the preferences have been written.
		/// </summary>
		protected void Restart()
		{
			RestartEngine();
			AppManager.Initialize();
		}

		/// <summary>
		/// Lets the preferences' save timer write them, then starts a fresh engine on the same data
		/// folder.
		/// </summary>
		protected void RestartEngine()
		{
			RunFrames(31, 1f);
			UnityEngine.FrameLoop.Reset();
			UseDataFolder();
			Teldelix.Core.Global.Initialize();
		}

		protected void WriteResource(string path, string text)
		{
			string file = Path.Combine(ResourcesFolder, path);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, text);
		}

		private static object Entry(Guid id, string assetPath, bool unlocked)
		{
			return new { id = id, assetPath = assetPath, unlocked = unlocked };
		}

		private static string UnlockTree(params Guid[][] bundles)
		{
			object[] rewards = new object[bundles.Length];
			for (int i = 0; i < bundles.Length; i++)
			{
				rewards[i] = new { name = "Reward" + i, icon = "Icon" + i, bundle = bundles[i] };
			}
			return JsonConvert.SerializeObject(new { unlockTree = rewards });
		}
	}
}
