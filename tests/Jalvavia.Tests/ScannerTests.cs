/*
 * Drives the product scanner from the main menu through ScannerTestBase: markers are shown to the
 * AR camera, popups are tapped and AppManager state is read back. Token counts, the daily scan
 * limit, time-outs and the unknown-marker update path are checked. So is the reward picker that
 * spends tokens when an activity is entered. Restart is used to show that unlocks and token counts
 * persist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldelix.Jalvavia.Data;
using Teldelix.Jalvavia.Defines;
using Teldelix.Jalvavia.Managers;
using UnityEngine;
using Xunit;

namespace Jalvavia.Tests
{
	public class ScannerTests : ScannerTestBase
	{
		/// <summary>
		/// This is the text the scanner prints when it plays its directions movie; Printed captures
		/// that output.
		/// </summary>
		private const string Movie = "PlayFullScreenMovie: ScanDirections.mp4";
		private const string ComeBackTomorrow = "Come back tomorrow and scan more.";
		private const string EverythingUnlocked = "You have unlocked everything for now. Keep checking for more rewards!";

		[Fact]
		public void TheTopBarOpensTheScannerWhoseScanAddsATokenAndOffersPlayNowOrScanMore()
		{
			Boot();
			// The first visit plays the directions movie.
			Assert.Contains(Movie, Printed(() => { Tap("MenuHUD/Scanner"); Until("ScannerScene"); }));
			Assert.NotNull(Find("ScannerViewUI"));

			// Later visits play the voice-over instead of the movie.
			Tap("ScannerViewUI/Close");
			Until("MainMenuScene");
			// The tap and the frames until the voice-over starts run inside Printed, so a movie
			// printed on this visit would be caught.
			Assert.DoesNotContain(Movie, Printed(() => { UICamera.Tap(Find("MenuHUD/Scanner")); RunFramesUntil(() => Playing("4_Product_Scanner")); }));
			Assert.True(Playing("4_Product_Scanner"));
			Until("ScannerScene");

			// The last digit 3 is the photo booth, the hundreds the licence.
			Scan(Marker("Meadow", 3));
			Assert.NotNull(Find("ScanSuccessPopup/MeadowPhoto"));
			// One scan gives one PhotoScene token for that licence.
			Assert.Equal(1, AppManager.GetTokenCountForActivity(LicenceId("Meadow"), ActivityType.PhotoScene));

			Tap("ScanSuccessPopup/ScanMore");
			Assert.Null(Find("ScanSuccessPopup"));
			Scan(Marker("Harbor", 3));
			Assert.NotNull(Find("ScanSuccessPopup/HarborPhoto"));
			Assert.Equal(1, AppManager.GetTokenCountForActivity(LicenceId("Harbor"), ActivityType.PhotoScene));
			// Both scans count towards today's total, whichever licence they were for.
			Assert.Equal(2, AppManager.Settings.NumItemsScannedToday);

			Tap("ScanSuccessPopup/PlayNow");
			Until("PhotoScene");
			Assert.Equal("Harbor", AppManager.ActiveLicense.Name);
		}

		[Fact]
		public void ScanningStopsAtTheDailyLimitAndWhenNothingIsLeftToUnlockWithTheirMessages()
		{
			Boot();
			Tap("MenuHUD/Scanner");
			Until("ScannerScene");
			// After the last allowed scan, tapping ScanMore brings up the daily-limit message
			// instead of the scanner.
			for (int scan = 0; scan < AppManager.MAX_SCANS_PER_DAY; scan++)
			{
				Scan(Marker("Meadow", 3));
				Tap("ScanSuccessPopup/ScanMore");
			}
			Assert.Equal(ComeBackTomorrow, Label("MessageDialogUI/Scroller/Message"));
			// The tokens from all of today's scans add up to the daily limit.
			Assert.Equal(AppManager.MAX_SCANS_PER_DAY, new[] { ActivityType.PhotoScene, ActivityType.StickerBook, ActivityType.MusicGame }.Sum(AppManager.GetOverallTokenCountForActivity));
			Tap("MessageDialogUI/Close");
			Until("MainMenuScene");
			Tap("MenuHUD/Scanner");
			// Once the limit is reached, the top bar shows the message and the scanner scene is
			// not loaded.
			Assert.Equal(ComeBackTomorrow, Label("MessageDialogUI/Scroller/Message"));
			Assert.Equal("MainMenuScene", Application.loadedLevelName);

			// Every bundle of every unlock tree owned, as after choosing every reward; that message
			// comes before the daily one.
			foreach (ContentLicense licence in ContentManager.Licenses)
			{
				foreach (string activity in new[] { "StickerBook", "TailActivity", "MusicGame" })
				{
					List<UnlockTreeModel> tree;
					Assert.True(ContentManager.LoadUnlockTree(licence.Name + "/" + activity + "/UnlockTree", out tree));
					// Unlocks every item of every reward bundle; Restart then reloads state before
					// the scanner is tried.
					foreach (Guid id in tree.SelectMany(reward => reward.Bundle))
					{
						AppManager.UnlockItem(id);
					}
				}
			}
			Restart();
			Tap("MenuHUD/Scanner");
			Assert.Equal(EverythingUnlocked, Label("MessageDialogUI/Scroller/Message"));
			Assert.Equal("MainMenuScene", Application.loadedLevelName);
		}

		[Fact]
		public void HelpReplaysTheMovieAndTwoMinutesWithoutAScanOfferHomeOrScanAgain()
		{
			Boot();
			Tap("MenuHUD/Scanner");
			Until("ScannerScene");
			Tap("ScannerViewUI/Help");
			// The camera is off under the popup.
			Scan(Marker("Meadow", 3));
			Assert.Null(Find("ScanSuccessPopup"));
			Assert.Contains(Movie, Printed(() => Tap("ScanHelpPopup/PlayVideo")));
			Assert.Null(Find("ScanHelpPopup"));
			Tap("ScannerViewUI/Help");
			Tap("ScanHelpPopup/Close");
			Assert.Null(Find("ScanHelpPopup"));

			// The two minutes start again when the help closes (two seconds ago).
			RunFrames(115 * 20);
			Assert.Null(Find("ScannerTimeOutPopup"));
			RunFrames(5 * 20);
			// ScanAgain restarts the two minutes, so a full 120 * 20 frames brings the popup back.
			Tap("ScannerTimeOutPopup/ScanAgain");
			Assert.Null(Find("ScannerTimeOutPopup"));
			RunFrames(120 * 20);
			Tap("ScannerTimeOutPopup/Home");
			Until("MainMenuScene");
			// Neither the scan under the help popup nor the time-outs counted as a scan.
			Assert.Equal(0, AppManager.Settings.NumItemsScannedToday);
		}

		[Fact]
		public void AnUnknownMarkerAsksForAnUpdateWhichGoesThroughTheMathsGateToTheStore()
		{
			Boot();
			Tap("MenuHUD/Scanner");
			Until("ScannerScene");
			// Last digit 7 is not a known type, so the update popup appears.
			Scan(Marker("Meadow", 7));
			Tap("UpdateRequiredPopup/Close");
			Assert.Null(Find("UpdateRequiredPopup"));

			// A licence this version does not know.
			Scan((ContentManager.Licenses.Length + 1) * 100 + 3);
			Tap("UpdateRequiredPopup/Update");
			// Passing the maths gate opens the store page and returns to the scanner view.
			Assert.Contains("OpenURL: market://details?id=com.example.rewardsapp", Printed(() => AnswerGate(true)));
			Assert.Null(Find("ParentGateUI"));
			Assert.NotNull(Find("ScannerViewUI"));
			Assert.Equal(0, AppManager.Settings.NumItemsScannedToday);

			// Left through the gate's top bar, the scanner is gone: no view, no scan, no time-out.
			Scan(Marker("Meadow", 7));
			Tap("UpdateRequiredPopup/Update");
			Tap("MenuHUD/Home");
			Until("MainMenuScene");
			Assert.Null(Find("ScannerViewUI"));
			// Scanning from the main menu has no effect, and no time-out popup follows two minutes
			// later.
			Scan(Marker("Harbor", 1));
			RunFrames(120 * 20);
			Assert.Null(Find("ScanSuccessPopup"));
			Assert.Null(Find("ScannerTimeOutPopup"));
		}

		[Fact]
		public void EnteringAnActivityWithTokensOffersItsRewardsUntilTheTokensRunOutAndTheUnlocksAreSaved()
		{
			Boot();
			Guid meadow = LicenceId("Meadow");
			Tap("MenuHUD/Scanner");
			Until("ScannerScene");
			// Brand 0 names no licence: its token is shared.
			Scan(3);
			Tap("ScanSuccessPopup/ScanMore");
			Scan(Marker("Meadow", 3));
			Tap("ScanSuccessPopup/PlayNow");
			Until("PhotoScene");
			// Read before any choice, so that the drop by one after choosing Butterfly can be
			// checked.
			int remaining = AppManager.GetRemainingUnlockCountForActivity(meadow, ActivityType.PhotoScene);
			Guid butterfly = Bundle("Meadow/TailActivity", "Butterfly").Single(), owlMask = Bundle("Meadow/TailActivity", "OwlMask").Single();

			// The licence's token goes first.
			Assert.Equal(new[] { "OwlMask", "Butterfly", "OwlMask" }, Shown());
			// "#2" is the second shown reward, Butterfly. Choosing it spends the Meadow token
			// first, while the shared token remains.
			Tap(Rewards + "#2");
			Assert.True(AppManager.IsItemUnlocked(butterfly));
			Assert.Equal(0, AppManager.GetTokenCountForActivity(meadow, ActivityType.PhotoScene));
			Assert.Equal(1, AppManager.GetTokenCountForActivity(Guid.Empty, ActivityType.PhotoScene));
			Assert.Equal(remaining - 1, AppManager.GetRemainingUnlockCountForActivity(meadow, ActivityType.PhotoScene));
			Assert.Equal(new[] { "OwlMask", "OwlMask" }, Shown());

			// The first shown reward spends the shared token; with no tokens left the picker
			// closes onto the activity.
			Tap(Rewards);
			Assert.Equal(0, AppManager.GetTokenCountForActivity(Guid.Empty, ActivityType.PhotoScene));
			Assert.Null(Find("ScanRewardPopup"));
			Assert.NotNull(Find("PhotoMapUI"));

			Restart();
			Assert.True(AppManager.IsItemUnlocked(butterfly));
			Assert.True(AppManager.IsItemUnlocked(owlMask));
			// After the restart, both unlocks and the zero token count are read back from saved
			// state.
			Assert.Equal(0, AppManager.GetOverallTokenCountForActivity(ActivityType.PhotoScene));
		}

		[Fact]
		public void ThePickerShowsAtMostItsDisplayCountAndRevealsTheNextAsOneIsChosen()
		{
			Boot();
			// Gives Meadow two StickerBook tokens without scanning.
			AppManager.UpdateTokenCountForActivity(LicenceId("Meadow"), ActivityType.StickerBook, 2, true);
			Tap("MainMenuUI/ScrollView/Grid/Meadow(Clone)/StickerBook");
			Until("StickerBookScene");
			// The sticker book shows three of the tree's four rewards.
			Assert.Equal(new[] { "Owl", "Kite", "Forest" }, Shown());
			Tap(Rewards + "#2");
			// Kite, once chosen, is no longer offered.
			Assert.Equal(new[] { "Owl", "Forest", "Owl" }, Shown());
			Tap(Rewards + "#2");
			Assert.Null(Find("ScanRewardPopup"));
			Assert.Equal(0, AppManager.GetOverallTokenCountForActivity(ActivityType.StickerBook));

			// Owl, a bundle of two items, is one reward: after Kite and Forest, one of the four is left.
			AppManager.UpdateTokenCountForActivity(LicenceId("Meadow"), ActivityType.StickerBook, 1);
			Restart();
			Tap("MainMenuUI/ScrollView/Grid/Meadow(Clone)/StickerBook");
			Until("StickerBookScene");
			Tap(Rewards);
			Assert.Equal(1, AppManager.GetRemainingUnlockCountForActivity(LicenceId("Meadow"), ActivityType.StickerBook));
		}

		private const string Rewards = "ScanRewardPopup/ScrollView/Grid/Reward(Clone)";

		/// <summary>The rewards the picker shows, by the name of their icon.</summary>
		private static string[] Shown()
		{
			Transform grid = Find("ScanRewardPopup/ScrollView/Grid").transform;
			// Counts only active children and strips "(Clone)" from each reward's icon name.
			return Enumerable.Range(0, grid.childCount).Select(grid.GetChild).Where(reward => reward.gameObject.activeSelf).Select(reward => reward.GetChild(0).name.Replace("(Clone)", "")).ToArray();
		}

		private static List<Guid> Bundle(string tree, string reward)
		{
			List<UnlockTreeModel> rewards;
			Assert.True(ContentManager.LoadUnlockTree(tree + "/UnlockTree", out rewards));
			// First fails the test if no reward has this name.
			return rewards.First(r => r.Name == reward).Bundle;
		}
	}
}
