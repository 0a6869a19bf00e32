/*
 * Works through the parents' area of the booted game with taps, drags and typed text, then checks
 * the screens, saved state and rewards that follow. Each test boots and passes the maths gate with
 * Enter. It then uses Settings, the parent section or one of the two charts, found by path strings
 * built from the Potty and Daily prefixes. Restart checks what the settings and the daily chart
 * keep across a new start. Printed captures the program's output so the opened links can be read.
 */
using System;
using System.Linq;
using Teldelix.Jalvavia.Audio;
using Teldelix.Jalvavia.Defines;
using Teldelix.Jalvavia.Managers;
using Teldelix.Jalvavia.UI;
using Teldelix.UI;
using UnityEngine;
using Xunit;

namespace Jalvavia.Tests
{
	public class ParentsAreaTests : ParentsAreaTestBase
	{
		[Fact]
		public void TheTopBarsSettingsAndParentsButtonsOpenTheMathsGateThatOnlyARightAnswerPasses()
		{
			Boot();
			Tap("MenuHUD/Settings");
			Until("SettingsScene");
			ParentGateView gate = View<ParentGateView>();
			Assert.Null(Find("ParentGateUI/Incorrect"));

			// Each question offers three answers, one of them right; a wrong answer shows the message
			// and asks a new question.
			string[] questions = new string[20];
			// Twenty wrong answers in a row: each shows Incorrect and keeps the same gate view.
			for (int i = 0; i < questions.Length; i++)
			{
				questions[i] = Label("ParentGateUI/Question");
				string[] answers = { Label("ParentGateUI/Answer1/Label"), Label("ParentGateUI/Answer2/Label"), Label("ParentGateUI/Answer3/Label") };
				// GateAnswer gives the right value, and exactly one of the three labels matches
				// it.
				Assert.Single(answers, GateAnswer().ToString());
				AnswerGate(false);
				Assert.NotNull(Find("ParentGateUI/Incorrect"));
				Assert.Same(gate, View<ParentGateView>());
			}
			// More than one distinct question over twenty shows that a wrong answer brings a new
			// question, while still allowing repeats.
			Assert.True(questions.Distinct().Count() > 1);

			AnswerGate(true);
			Assert.Null(View<ParentGateView>());
			Assert.NotNull(View<SettingsView>());

			// Going to the parent section removes the Settings screen, so the later visit meets
			// the gate again.
			Enter("Parents", "ParentSectionScene");
			Assert.Null(View<ParentGateView>());
			Assert.NotNull(View<ParentSectionView>());

			// Leaving Settings takes its screen away, and the next visit asks again.
			Assert.Null(View<SettingsView>());
			Enter("Settings", "SettingsScene");
			Assert.NotNull(View<SettingsView>());
		}

		[Fact]
		public void TheTopBarKeepsTheParentSectionLitAndItsHomeGoesBackToTheMainMenu()
		{
			Boot();
			Enter("Parents", "ParentSectionScene");
			Tap("MenuHUD/Parents");
			// Tapping the lit Parents button again leaves its toggle on.
			Assert.True(Find("MenuHUD/Parents").GetComponent<UIToggle>().value);

			Tap("MenuHUD/Home");
			Until("MainMenuScene");
			Assert.Equal("MainMenuScene", Application.loadedLevelName);
		}

		[Fact]
		public void SettingsSwitchEachBusOnOrOffShowItAndKeepItForTheNextStart()
		{
			Boot();
			Enter("Settings", "SettingsScene");
			Tap("SettingsUI/Music");
			Tap("SettingsUI/Sound");
			Tap("SettingsUI/Sound");
			Tap("SettingsUI/Voice");
			AssertSettingsShown(false, true, false);
			// Music off, Sound off then on again, Voice off gives bus volumes of BGM 0, MG 0, SFX
			// 1 and VOICE 0.
			Assert.Equal(new[] { 0f, 0f, 1f, 0f }, new[] { "BGM", "MG", "SFX", "VOICE" }.Select(BusVolume));

			// After a restart the switches and the bus volumes are the same.
			Restart();
			Enter("Settings", "SettingsScene");
			AssertSettingsShown(false, true, false);
			Assert.Equal(new[] { 0f, 0f, 1f, 0f }, new[] { "BGM", "MG", "SFX", "VOICE" }.Select(BusVolume));

			// A volume between off and on shows as off, and a press turns it fully on.
			AppManager.SetMusicVolume(0.5f);
			// A volume of 0.5 shows Music as off, and one tap sets it to 1, not 0.
			Tap("SettingsUI/Music");
			Assert.Equal(1f, AppManager.Settings.MusicVolume);
			AssertSettingsShown(true, true, false);
		}

		[Fact]
		public void SettingsOpenAndCloseTheTermsPrivacyCreditsAndSupportDialogsAndPrintTheLinksOpened()
		{
			Boot();
			Enter("Settings", "SettingsScene");

			Tap("SettingsUI/Terms");
			Assert.Equal("Terms of Use", Label("TermsDialogUI/Title"));
			Tap("TermsDialogUI/Close");
			Assert.Null(View<TermsDialogView>());

			Tap("SettingsUI/Privacy");
			Assert.Equal("Privacy Policy", Label("PrivacyDialogUI/Title"));
			Tap("PrivacyDialogUI/Close");
			Assert.Null(View<PrivacyDialogView>());

			Tap("SettingsUI/Credits");
			Assert.Equal("Credits", Label("MessageDialogUI/Title"));
			Assert.Contains("Developed by", Label("MessageDialogUI/Scroller/Message"));
			Assert.NotNull(Find("MessageDialogUI/Scroller/DragArea"));
			Tap("MessageDialogUI/Close");
			Assert.Null(View<MessageDialogView>());

			// Each opened link appears as an "OpenURL: " line, and Substring(9) drops that
			// nine-character prefix.
			string printed = Printed(() =>
			{
				Tap("SettingsUI/Products");
				Tap("SettingsUI/Support");
				Tap("SupportDialogUI/Email");
				Tap("SupportDialogUI/Website");
				Tap("SupportDialogUI/Close");
			});
			Assert.Null(View<SupportDialogView>());
			// The links are expected in tap order: products, email, then website.
			Assert.Equal(new[] { "http://www.rewards.example/products/", "mailto:registration-support@helpdesk.example", "http://support.helpdesk.example" },
				printed.Split('\n').Where(line => line.StartsWith("OpenURL: ")).Select(line => line.Substring(9).Trim()));
		}

		[Fact]
		public void TheParentSectionOpensEitherChartAndClosingAChartComesBackToIt()
		{
			Boot();
			Enter("Parents", "ParentSectionScene");
			foreach (string chart in new[] { "PottyChart", "DailyChart" })
			{
				Tap("ParentSectionUI/" + chart);
				// While a chart is open, the section and the top bar are gone; the first-opening
				// message is closed before the chart's own Close.
				View view = chart == "PottyChart" ? (View)View<PottyChartView>() : View<DailyChartView>();
				Assert.NotNull(view);
				Assert.Null(View<ParentSectionView>());
				Assert.Null(View<MenuHUD>());
				Tap("MessageDialogUI/Close");

				Tap(chart + "UI/Close");
				Assert.NotNull(View<ParentSectionView>());
				Assert.NotNull(View<MenuHUD>());
			}
		}

		[Fact]
		public void PottyChartTicksAreSavedMoveTheGiraffeAndAFullRowGlowsTakesAStickerAndOffersAReward()
		{
			Boot();
			Enter("Parents", "ParentSectionScene");
			OpenChart("PottyChart");
			Transform giraffe = Find(Potty + "Progress/Giraffe").transform;
			// Three of row 1's four ticks move the giraffe right but do not light the glow or
			// offer a reward.
			float start = giraffe.localPosition.x;

			foreach (string cell in new[] { "Toilet1", "Wipe1", "Flush1" })
			{
				Tap(Potty + "Chart/" + cell);
			}
			Assert.True(giraffe.localPosition.x > start);
			Assert.False(PottyGlow(1));
			Assert.Null(View<ScannerSuccessPopup>());

			// The fourth tick completes row 1, which lights the glow and shows the reward popup,
			// closed with ScanMore.
			Tap(Potty + "Chart/Wash1");
			Assert.True(PottyGlow(1));
			Tap("ScanSuccessPopup/ScanMore");
			Assert.Null(View<ScannerSuccessPopup>());

			GameObject sticker = Find(Potty + "Carousel/Grid").transform.GetChild(0).gameObject;
			// A carousel sticker dropped on the row's slot is reparented there and turns the glow
			// off.
			Drag(sticker, Find(Potty + "Slots/Row1/StickerSlot"));
			Assert.Same(Find(Potty + "Slots/Row1/StickerSlot").transform, sticker.transform.parent);
			Assert.False(PottyGlow(1));

			// Ticks and the sticker are there again when the chart is opened again, the hint is not.
			Tap(Potty + "Close");
			// With false, the first-time message is expected not to show.
			OpenChart("PottyChart", false);
			Assert.Equal(new[] { true, true, true, true, false }, new[] { "Toilet1", "Wipe1", "Flush1", "Wash1", "Toilet2" }.Select(c => Find(Potty + "Chart/" + c).GetComponent<UIToggle>().value));
			Assert.Equal(1, Find(Potty + "Slots/Row1/StickerSlot").transform.childCount);

			// A sticker taken back to the carousel leaves the row on screen and in the saved chart.
			sticker = Find(Potty + "Slots/Row1/StickerSlot").transform.GetChild(0).gameObject;
			Drag(sticker, Find(Potty + "Carousel"));
			Assert.Same(Find(Potty + "Carousel/Grid").transform, sticker.transform.parent);
			Tap(Potty + "Close");
			OpenChart("PottyChart", false);
			// Reopened without its sticker, row 1 glows again, so the removal was saved.
			Assert.True(PottyGlow(1));
			// Put back so that the reset below has a sticker to clear.
			Drag(Find(Potty + "Carousel/Grid").transform.GetChild(0).gameObject, Find(Potty + "Slots/Row1/StickerSlot"));

			// Reset asks first: "no" keeps the chart, "yes" clears the ticks and the sticker, for good.
			Tap(Potty + "Reset");
			// Close on the confirm dialog is the "no" answer.
			Tap("PottyConfirmDialogUI/Close");
			Assert.True(Find(Potty + "Chart/Toilet1").GetComponent<UIToggle>().value);
			Tap(Potty + "Reset");
			Tap("PottyConfirmDialogUI/Confirm");
			Assert.Null(View<PottyConfirmDialogView>());
			Tap(Potty + "Close");
			OpenChart("PottyChart", false);
			Assert.DoesNotContain(Find(Potty + "Chart").GetComponentsInChildren<UIToggle>(), toggle => toggle.value);
			Assert.Equal(0, Find(Potty + "Slots/Row1/StickerSlot").transform.childCount);

			// After the reset, a full row 2 earns a reward again, which PlayNow follows.
			foreach (string cell in new[] { "Toilet2", "Wipe2", "Flush2", "Wash2" })
			{
				Tap(Potty + "Chart/" + cell);
			}
			PlayNow();
		}

		[Fact]
		public void DailyChartKeepsItsTitleTaskNamesTicksAndStickerAndResetsThroughTheConfirmDialog()
		{
			Boot();
			Enter("Parents", "ParentSectionScene");
			OpenChart("DailyChart");
			Type(Daily + "Chart/Title", "Our week");
			Type(Daily + "Chart/Row1/Task", "Brush teeth");
			// TickRow ticks all seven days, so row 1 is full, glows and shows the reward popup.
			TickRow(1);
			Assert.NotNull(Find(Daily + "Chart/Row1/Glow"));
			Tap("ScanSuccessPopup/ScanMore");
			GameObject sticker = Find(Daily + "Carousel/Grid").transform.GetChild(0).gameObject;
			Drag(sticker, Find(Daily + "Chart/Row1/StickerSlot"));
			Assert.Null(Find(Daily + "Chart/Row1/Glow"));
			// A sticker taken off a full row to another leaves that row glowing for a new one.
			Drag(sticker, Find(Daily + "Chart/Row2/StickerSlot"));
			Assert.NotNull(Find(Daily + "Chart/Row1/Glow"));
			Assert.Same(Find(Daily + "Chart/Row2/StickerSlot").transform, sticker.transform.parent);
			Drag(sticker, Find(Daily + "Chart/Row1/StickerSlot"));
			Assert.Null(Find(Daily + "Chart/Row1/Glow"));
			// Dropped on its own row again, then swapped for another there, it leaves that row alone.
			Drag(sticker, Find(Daily + "Chart/Row1/StickerSlot"));
			Drag(sticker, Find(Daily + "Carousel"));
			// Any grid sticker other than the one just returned.
			GameObject other = Find(Daily + "Carousel/Grid").transform.Cast<Transform>().First(t => t.gameObject != sticker).gameObject;
			Drag(other, Find(Daily + "Chart/Row1/StickerSlot"));
			Drag(sticker, Find(Daily + "Chart/Row2/StickerSlot"));
			Assert.Null(Find(Daily + "Chart/Row1/Glow"));

			// Closing saves the chart; the next start shows it as it was left.
			Tap(Daily + "Close");
			// Restart and the gate again, then the title, task name, ticks and sticker come back
			// as saved.
			Restart();
			Enter("Parents", "ParentSectionScene");
			OpenChart("DailyChart", false);
			Assert.Equal("Our week", Find(Daily + "Chart/Title").GetComponent<UIInput>().value);
			Assert.Equal("Brush teeth", Label(Daily + "Chart/Row1/Task/Label"));
			Assert.All(Find(Daily + "Chart/Row1").GetComponentsInChildren<UIToggle>(), toggle => Assert.True(toggle.value));
			Assert.Equal(1, Find(Daily + "Chart/Row1/StickerSlot").transform.childCount);

			Tap(Daily + "Reset");
			// The daily chart's reset also goes through the potty confirm dialog; it clears ticks
			// and sticker but keeps the task name.
			Tap("PottyConfirmDialogUI/Confirm");
			Assert.DoesNotContain(Find(Daily + "Chart").GetComponentsInChildren<UIToggle>(), toggle => toggle.value);
			Assert.Equal(0, Find(Daily + "Chart/Row1/StickerSlot").transform.childCount);
			Assert.Equal("Brush teeth", Label(Daily + "Chart/Row1/Task/Label"));

			TickRow(2);
			PlayNow();
		}

		[Fact]
		public void ChartRewardsCountTowardsTheDailyScanLimitAndTheLastRowRewardsAfterTheConfetti()
		{
			Boot();
			// Uses all but two of the day's rewards, so rows 1 and 2 take the last two; with a
			// limit of 5, three are used here and row 3 meets the limit.
			for (int i = 0; i < AppManager.MAX_SCANS_PER_DAY - 2; i++)
			{
				Assert.True(AppManager.UpdateTokenCountForActivity(Guid.Empty, Teldelix.Jalvavia.Defines.ActivityType.StickerBook, 0, true));
			}
			Enter("Parents", "ParentSectionScene");
			OpenChart("PottyChart");
			for (int row = 1; row <= 3; row++)
			{
				foreach (string step in new[] { "Toilet", "Wipe", "Flush", "Wash" })
				{
					Tap(Potty + "Chart/" + step + row);
				}
				// Rows 1 and 2 show the popup at once; row 3 shows nothing until the confetti is
				// over.
				if (row < 3)
				{
					Tap("ScanSuccessPopup/ScanMore");
				}
			}

			// The full chart's reward waits for the confetti; with the day's rewards used up it is a
			// message instead.
			Assert.Null(View<MessageDialogView>());
			// Forty frames later the limit message shows where the reward would be.
			RunFrames(40);
			Assert.Null(View<ScannerSuccessPopup>());
			Assert.Equal("Maximum Reached", Label("MessageDialogUI/Title"));

			// So is the daily chart's.
			Tap("MessageDialogUI/Close");
			Tap(Potty + "Close");
			OpenChart("DailyChart");
			// The daily chart counts toward the same limit, so its first full row gets the same
			// message.
			TickRow(1);
			Assert.Null(View<ScannerSuccessPopup>());
			Assert.Equal("Maximum Reached", Label("MessageDialogUI/Title"));

			// With every reward covered by unspent tokens, a finished row of either chart says so
			// instead, whatever the day's count.
			Tap("MessageDialogUI/Close");
			// The day's count is cleared and every activity gets tokens for all it still has to
			// unlock, so the message is about everything being unlocked rather than the limit.
			AppManager.Settings.NumItemsScannedToday = 0;
			foreach (ActivityType activity in new[] { ActivityType.StickerBook, ActivityType.MusicGame, ActivityType.PhotoScene })
			{
				AppManager.UpdateTokenCountForActivity(Guid.Empty, activity, AppManager.GetRemainingUnlockCountForActivityOverall(activity));
			}
			TickRow(2);
			Assert.Equal(EverythingUnlocked, Label("MessageDialogUI/Scroller/Message"));
			Tap("MessageDialogUI/Close");
			Tap(Daily + "Close");
			OpenChart("PottyChart", false);
			Tap(Potty + "Chart/Wash1");
			// Wash1 off and on again completes row 1 once more, which leads to the same message.
			Tap(Potty + "Chart/Wash1");
			RunFrames(40);
			Assert.Null(View<ScannerSuccessPopup>());
			Assert.Equal(EverythingUnlocked, Label("MessageDialogUI/Scroller/Message"));
		}

		private const string EverythingUnlocked = "You have unlocked everything for now. Keep checking for more rewards!";

		private const string Potty = "PottyChartUI/";
		private const string Daily = "DailyChartUI/";

		/// <summary>
		/// firstTime says whether a first-use message should show on opening; the test asserts it
		/// and closes the message.
		/// </summary>
		private void OpenChart(string button, bool firstTime = true)
		{
			Tap("ParentSectionUI/" + button);
			Assert.Equal(firstTime, View<MessageDialogView>() != null);
			if (firstTime)
			{
				Tap("MessageDialogUI/Close");
			}
		}

		private void TickRow(int row)
		{
			for (int day = 1; day <= 7; day++)
			{
				Tap(Daily + "Chart/Row" + row + "/Day" + day);
			}
		}

		private static bool PottyGlow(int row)
		{
			// The potty glow shows through its widget being enabled, while the daily chart's Glow
			// is looked up by whether it exists.
			return Find(Potty + "Slots/Row" + row + "/Glow").GetComponent<UIWidget>().enabled;
		}

		/// <summary>The reward popup's play now opens the activity of the reward it shows.</summary>
		private void PlayNow()
		{
			// The popup holds exactly one sprite, and its name's ending picks the scene: Sticker,
			// Music, or otherwise PhotoScene.
			string icon = View<ScannerSuccessPopup>().GetComponentsInChildren<UISprite>().Single().name;
			string scene = icon.EndsWith("Sticker") ? "StickerBookScene" : icon.EndsWith("Music") ? "MusicGameScene" : "PhotoScene";
			Tap("ScanSuccessPopup/PlayNow");
			Until(scene);
			Assert.Equal(scene, Application.loadedLevelName);
		}

		private static void AssertSettingsShown(bool music, bool sound, bool voice)
		{
			// For each of Music, Sound and Voice in turn, the On label is enabled when on and the
			// Off label when off; music off gives false then true first.
			Assert.Equal(new[] { music, !music, sound, !sound, voice, !voice },
				new[] { "Music", "Sound", "Voice" }.SelectMany(b => new[] { "/On", "/Off" }.Select(l => Find("SettingsUI/" + b + l).GetComponent<UILabel>().enabled)));
		}

		private static float BusVolume(string bus)
		{
			// The volume of the first audio element under the audio controller for that bus.
			return AudioController.instance.transform.Find(bus + "_AudioElement_0").GetComponent<AudioSource>().volume;
		}
	}
}
