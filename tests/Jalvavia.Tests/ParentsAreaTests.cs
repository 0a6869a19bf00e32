using System;
using System.IO;
using System.Linq;
using Teldelix.Jalvavia.Audio;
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
			Tap(View<MenuHUD>(), "Settings");
			RunFramesUntil(() => Application.loadedLevelName == "SettingsScene" && View<ParentGateView>() != null);
			RunFrames(10);
			ParentGateView gate = View<ParentGateView>();
			Assert.False(Find(gate, "Incorrect").activeSelf);

			// Each question offers three answers, one of them right; a wrong answer shows the message
			// and asks a new question.
			string[] questions = new string[20];
			for (int i = 0; i < questions.Length; i++)
			{
				questions[i] = Text(gate, "Question");
				string[] answers = { Text(gate, "Answer1/Label"), Text(gate, "Answer2/Label"), Text(gate, "Answer3/Label") };
				Assert.Single(answers, Answer(gate).ToString());
				AnswerGate(false);
				Assert.True(Find(gate, "Incorrect").activeSelf);
				Assert.Same(gate, View<ParentGateView>());
			}
			Assert.True(questions.Distinct().Count() > 1);

			AnswerGate(true);
			Assert.Null(View<ParentGateView>());
			Assert.NotNull(View<SettingsView>());

			Enter("Parents", "ParentSectionScene");
			Assert.Null(View<ParentGateView>());
			Assert.NotNull(View<ParentSectionView>());
		}

		[Fact]
		public void SettingsSwitchEachBusOnOrOffShowItAndKeepItForTheNextStart()
		{
			Boot();
			Enter("Settings", "SettingsScene");
			Tap(View<SettingsView>(), "Music");
			Tap(View<SettingsView>(), "Sound");
			Tap(View<SettingsView>(), "Sound");
			Tap(View<SettingsView>(), "Voice");
			AssertSettingsShown(false, true, false);
			Assert.Equal(new[] { 0f, 0f, 1f, 0f }, new[] { "BGM", "MG", "SFX", "VOICE" }.Select(BusVolume));

			Restart();
			Enter("Settings", "SettingsScene");
			AssertSettingsShown(false, true, false);
			Assert.Equal(new[] { 0f, 0f, 1f, 0f }, new[] { "BGM", "MG", "SFX", "VOICE" }.Select(BusVolume));

			// A volume between off and on shows as off, and a press turns it fully on.
			AppManager.SetMusicVolume(0.5f);
			Tap(View<SettingsView>(), "Music");
			Assert.Equal(1f, AppManager.Settings.MusicVolume);
			AssertSettingsShown(true, true, false);
		}

		[Fact]
		public void SettingsOpenAndCloseTheTermsPrivacyCreditsAndSupportDialogsAndPrintTheLinksOpened()
		{
			Boot();
			Enter("Settings", "SettingsScene");
			SettingsView settings = View<SettingsView>();

			Tap(settings, "Terms");
			Assert.Equal("Terms of Use", Text(View<TermsDialogView>(), "Title"));
			Tap(View<TermsDialogView>(), "Close");
			Assert.Null(View<TermsDialogView>());

			Tap(settings, "Privacy");
			Assert.Equal("Privacy Policy", Text(View<PrivacyDialogView>(), "Title"));
			Tap(View<PrivacyDialogView>(), "Close");
			Assert.Null(View<PrivacyDialogView>());

			Tap(settings, "Credits");
			MessageDialogView credits = View<MessageDialogView>();
			Assert.Equal("Credits", Text(credits, "Title"));
			Assert.Contains("Developed by", Text(credits, "Scroller/Message"));
			Assert.True(Find(credits, "Scroller/DragArea").activeSelf);
			Tap(credits, "Close");
			Assert.Null(View<MessageDialogView>());

			TextWriter console = Console.Out;
			StringWriter printed = new StringWriter();
			Console.SetOut(printed);
			try
			{
				Tap(settings, "Products");
				Tap(settings, "Support");
				Tap(View<SupportDialogView>(), "Email");
				Tap(View<SupportDialogView>(), "Website");
				Tap(View<SupportDialogView>(), "Close");
			}
			finally
			{
				Console.SetOut(console);
			}
			Assert.Null(View<SupportDialogView>());
			Assert.Equal(new[] { "http://www.rewards.example/products/", "mailto:registration-support@helpdesk.example", "http://support.helpdesk.example" },
				printed.ToString().Split('\n').Where(line => line.StartsWith("OpenURL: ")).Select(line => line.Substring(9).Trim()));
		}

		[Fact]
		public void TheParentSectionOpensEitherChartAndClosingAChartComesBackToIt()
		{
			Boot();
			Enter("Parents", "ParentSectionScene");
			foreach (string chart in new[] { "PottyChart", "DailyChart" })
			{
				Tap(View<ParentSectionView>(), chart);
				View view = chart == "PottyChart" ? (View)View<PottyChartView>() : View<DailyChartView>();
				Assert.NotNull(view);
				Assert.Null(View<ParentSectionView>());
				Assert.Null(View<MenuHUD>());
				Tap(View<MessageDialogView>(), "Close");

				Tap(view, "Close");
				Assert.NotNull(View<ParentSectionView>());
				Assert.NotNull(View<MenuHUD>());
			}
		}

		[Fact]
		public void PottyChartTicksAreSavedMoveTheGiraffeAndAFullRowGlowsTakesAStickerAndOffersAReward()
		{
			Boot();
			Enter("Parents", "ParentSectionScene");
			PottyChartView chart = OpenChart<PottyChartView>("PottyChart");
			Transform giraffe = Find(chart, "Progress/Giraffe").transform;
			float start = giraffe.localPosition.x;

			foreach (string cell in new[] { "Toilet1", "Wipe1", "Flush1" })
			{
				Tap(chart, "Chart/" + cell);
			}
			Assert.True(giraffe.localPosition.x > start);
			Assert.False(PottyGlow(chart, 1));
			Assert.Null(View<ScannerSuccessPopup>());

			Tap(chart, "Chart/Wash1");
			Assert.True(PottyGlow(chart, 1));
			Tap(View<ScannerSuccessPopup>(), "ScanMore");
			Assert.Null(View<ScannerSuccessPopup>());

			GameObject sticker = Find(chart, "Carousel/Grid").transform.GetChild(0).gameObject;
			Drag(sticker, chart, "Slots/Row1/StickerSlot");
			Assert.Same(Find(chart, "Slots/Row1/StickerSlot").transform, sticker.transform.parent);
			Assert.False(PottyGlow(chart, 1));

			// Ticks and the sticker are there again when the chart is opened again, the hint is not.
			Tap(chart, "Close");
			chart = OpenChart<PottyChartView>("PottyChart", false);
			Assert.Equal(new[] { true, true, true, true, false }, new[] { "Toilet1", "Wipe1", "Flush1", "Wash1", "Toilet2" }.Select(c => Find(chart, "Chart/" + c).GetComponent<UIToggle>().value));
			Assert.Equal(1, Find(chart, "Slots/Row1/StickerSlot").transform.childCount);

			// Reset asks first: "no" keeps the chart, "yes" clears the ticks and the sticker, for good.
			Tap(chart, "Reset");
			Tap(View<PottyConfirmDialogView>(), "Close");
			Assert.True(Find(chart, "Chart/Toilet1").GetComponent<UIToggle>().value);
			Tap(chart, "Reset");
			Tap(View<PottyConfirmDialogView>(), "Confirm");
			Assert.Null(View<PottyConfirmDialogView>());
			Tap(chart, "Close");
			chart = OpenChart<PottyChartView>("PottyChart", false);
			Assert.DoesNotContain(Find(chart, "Chart").GetComponentsInChildren<UIToggle>(), toggle => toggle.value);
			Assert.Equal(0, Find(chart, "Slots/Row1/StickerSlot").transform.childCount);

			foreach (string cell in new[] { "Toilet2", "Wipe2", "Flush2", "Wash2" })
			{
				Tap(chart, "Chart/" + cell);
			}
			PlayNow();
		}

		[Fact]
		public void DailyChartKeepsItsTitleTaskNamesTicksAndStickerAndResetsThroughTheConfirmDialog()
		{
			Boot();
			Enter("Parents", "ParentSectionScene");
			DailyChartView chart = OpenChart<DailyChartView>("DailyChart");
			Type(chart, "Chart/Title", "Our week");
			Type(chart, "Chart/Row1/Task", "Brush teeth");
			TickRow(chart, 1);
			Assert.True(Find(chart, "Chart/Row1/Glow").activeSelf);
			Tap(View<ScannerSuccessPopup>(), "ScanMore");
			GameObject sticker = Find(chart, "Carousel/Grid").transform.GetChild(0).gameObject;
			Drag(sticker, chart, "Chart/Row1/StickerSlot");
			Assert.False(Find(chart, "Chart/Row1/Glow").activeSelf);
			// A sticker taken off a full row to another leaves that row glowing for a new one.
			Drag(sticker, chart, "Chart/Row2/StickerSlot");
			Assert.True(Find(chart, "Chart/Row1/Glow").activeSelf);
			Assert.Same(Find(chart, "Chart/Row2/StickerSlot").transform, sticker.transform.parent);
			Drag(sticker, chart, "Chart/Row1/StickerSlot");
			Assert.False(Find(chart, "Chart/Row1/Glow").activeSelf);

			// Closing saves the chart; the next start shows it as it was left.
			Tap(chart, "Close");
			Restart();
			Enter("Parents", "ParentSectionScene");
			chart = OpenChart<DailyChartView>("DailyChart", false);
			Assert.Equal("Our week", Find(chart, "Chart/Title").GetComponent<UIInput>().value);
			Assert.Equal("Brush teeth", Text(chart, "Chart/Row1/Task/Label"));
			Assert.All(Find(chart, "Chart/Row1").GetComponentsInChildren<UIToggle>(), toggle => Assert.True(toggle.value));
			Assert.Equal(1, Find(chart, "Chart/Row1/StickerSlot").transform.childCount);

			Tap(chart, "Reset");
			Tap(View<PottyConfirmDialogView>(), "Confirm");
			Assert.DoesNotContain(Find(chart, "Chart").GetComponentsInChildren<UIToggle>(), toggle => toggle.value);
			Assert.Equal(0, Find(chart, "Chart/Row1/StickerSlot").transform.childCount);
			Assert.Equal("Brush teeth", Text(chart, "Chart/Row1/Task/Label"));

			TickRow(chart, 2);
			PlayNow();
		}

		[Fact]
		public void ChartRewardsCountTowardsTheDailyScanLimitAndTheLastRowRewardsAfterTheConfetti()
		{
			Boot();
			for (int i = 0; i < AppManager.MAX_SCANS_PER_DAY - 2; i++)
			{
				Assert.True(AppManager.UpdateTokenCountForActivity(Guid.Empty, Teldelix.Jalvavia.Defines.ActivityType.StickerBook, 0, true));
			}
			Enter("Parents", "ParentSectionScene");
			PottyChartView chart = OpenChart<PottyChartView>("PottyChart");
			for (int row = 1; row <= 3; row++)
			{
				foreach (string step in new[] { "Toilet", "Wipe", "Flush", "Wash" })
				{
					Tap(chart, "Chart/" + step + row);
				}
				if (row < 3)
				{
					Tap(View<ScannerSuccessPopup>(), "ScanMore");
				}
			}

			// The full chart's reward waits for the confetti; with the day's rewards used up it is a
			// message instead.
			Assert.Null(View<MessageDialogView>());
			RunFrames(40);
			Assert.Null(View<ScannerSuccessPopup>());
			Assert.Equal("Maximum Reached", Text(View<MessageDialogView>(), "Title"));
		}

		private T OpenChart<T>(string button, bool firstTime = true) where T : View
		{
			Tap(View<ParentSectionView>(), button);
			Assert.Equal(firstTime, View<MessageDialogView>() != null);
			if (firstTime)
			{
				Tap(View<MessageDialogView>(), "Close");
			}
			return View<T>();
		}

		private static void TickRow(DailyChartView chart, int row)
		{
			for (int day = 1; day <= 7; day++)
			{
				Tap(chart, "Chart/Row" + row + "/Day" + day);
			}
		}

		private static bool PottyGlow(PottyChartView chart, int row)
		{
			return Find(chart, "Slots/Row" + row + "/Glow").GetComponent<UIWidget>().enabled;
		}

		/// <summary>The reward popup's play now opens the activity of the reward it shows.</summary>
		private static void PlayNow()
		{
			ScannerSuccessPopup popup = View<ScannerSuccessPopup>();
			string icon = popup.GetComponentsInChildren<UISprite>().Single().name;
			string scene = icon.EndsWith("Sticker") ? "StickerBookScene" : icon.EndsWith("Music") ? "MusicGameScene" : "PhotoScene";
			Tap(popup, "PlayNow");
			RunFramesUntil(() => Application.loadedLevelName == scene);
			Assert.Equal(scene, Application.loadedLevelName);
		}

		private static void AssertSettingsShown(bool music, bool sound, bool voice)
		{
			SettingsView settings = View<SettingsView>();
			Assert.Equal(new[] { music, !music, sound, !sound, voice, !voice },
				new[] { "Music", "Sound", "Voice" }.SelectMany(b => new[] { "/On", "/Off" }.Select(l => Find(settings, b + l).GetComponent<UILabel>().enabled)));
		}

		private static float BusVolume(string bus)
		{
			return AudioController.instance.transform.Find(bus + "_AudioElement_0").GetComponent<AudioSource>().volume;
		}
	}
}
