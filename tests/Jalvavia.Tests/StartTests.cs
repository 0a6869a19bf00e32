using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using Teldelix.Jalvavia.Audio;
using Teldelix.Jalvavia.Controllers;
using Teldelix.Jalvavia.Data;
using Teldelix.Jalvavia.Managers;
using Teldelix.Jalvavia.Scenes;
using Teldelix.Jalvavia.UI;
using Teldelix.Jalvavia.UI.License;
using UnityEngine;
using Xunit;

namespace Jalvavia.Tests
{
	public class StartTests : BootTestBase
	{
		[Fact]
		public void TheFirstSceneBootsToTheMainMenuWithASignedSessionAndTheDefaultUnlocksSaved()
		{
			JObject content = JObject.Parse(File.ReadAllText(Path.Combine(ShippedResources, "Data", "Content.json")));
			string[] licenceNames = content["licenses"].Select(licence => (string)licence["name"]).ToArray();
			// Every content array, common and per licence, splits into default unlocks and locked items.
			JToken[] entries = content["common"].Children<JProperty>().Concat(content["licenses"].SelectMany(licence => licence.Children<JProperty>()))
				.Where(property => property.Value is JArray).SelectMany(property => property.Value).ToArray();
			Guid[] unlockedByDefault = entries.Where(entry => (bool)entry["unlocked"]).Select(entry => (Guid)entry["id"]).ToArray();
			Guid[] locked = entries.Where(entry => !(bool)entry["unlocked"]).Select(entry => (Guid)entry["id"]).ToArray();

			Boot();
			DspServer server = Server;
			{
				// Until AppManager holds the id of the session the server made.
				RunFramesUntil(() => server.SessionsMade.Length > 0 && SessionId() == server.SessionsMade[0]);

				Assert.Equal("MainMenuScene", Application.loadedLevelName);
				Assert.NotNull(UnityEngine.Object.FindObjectOfType<MainMenuScene>());
				MainMenuView menu = UnityEngine.Object.FindObjectOfType<MainMenuView>();
				Assert.NotNull(menu);
				LicenseWidget[] tiles = menu.GetComponentsInChildren<LicenseWidget>();
				Assert.Equal(licenceNames.Length, tiles.Length);
				foreach (string name in licenceNames)
				{
					Assert.Single(tiles, tile => tile.name.StartsWith(name));
				}

				// One session was made, by a request whose MAC verified, and AppManager kept the id
				// that ends the Location header.
				Assert.Single(server.SessionsMade);
				Assert.True(server.LastVerified);
				Assert.Equal(server.SessionsMade[0], SessionId());
			}

			// The menu scrolls, and comes back from the scanner where it was left.
			Drag("MainMenuUI/ScrollView/Grid/Harbor(Clone)/StickerBook", "MainMenuUI/ScrollView/Grid/Meadow(Clone)/StickerBook");
			float offset = View<MainMenuView>().ScrollerOffset;
			Assert.True(offset < 0);
			Tap("MenuHUD/Scanner");
			Until("ScannerScene");
			Tap("ScannerViewUI/Close");
			Until("MainMenuScene");
			Assert.Equal(offset, View<MainMenuView>().ScrollerOffset);

			// The host's quit writes the preferences; a fresh engine on the same data folder reads them back.
			Quit();
			// ... and ends the session that the start made.
			Assert.Equal(server.SessionsMade, server.SessionsEnded);
			UnlockedContentData saved;
			Assert.True(SaveManager.Load(UnlockedContentData.NAME, out saved));
			UnlockableContentEntry unlock;
			foreach (Guid id in unlockedByDefault)
			{
				Assert.True(saved.GetContentById(id, out unlock), "default unlock " + id + " not saved");
				Assert.Equal(1, unlock.Count);
				Assert.False(unlock.IsNew);
			}
			foreach (Guid id in locked)
			{
				Assert.False(saved.ContainsContentWithId(id));
			}

			// A new start shows the menu at the offset it was left at.
			Boot();
			Assert.Equal(offset, View<MainMenuView>().ScrollerOffset);

			// A sound played at twice its pitch ends in half its length, and the next sound on
			// that player plays to its own end.
			AudioSource player = AudioController.instance.transform.Find("MG_AudioElement_0").GetComponent<AudioSource>();
			AudioController.instance.Play("Audio/VoiceOver/Reward_Announcements/2_Pick_one", 1f, 2f, "MG");
			RunFrames(25);
			AudioClip next = AudioController.instance.Play("Audio/VoiceOver/Reward_Announcements/3_Choose_one", "MG");
			Assert.Same(next, player.clip);
			RunFrames(30);
			Assert.Same(next, player.clip);
			Assert.True(player.isPlaying);
		}

		private static string SessionId()
		{
			return (string)typeof(AppManager).GetField("_sessionId", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		}
	}
}
