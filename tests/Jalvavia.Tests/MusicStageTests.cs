using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Jalvavia.Tests
{
	/// <summary>PLAN job 13: the music stage.</summary>
	public class MusicStageTests : ActivityTestBase
	{
		private const string Stage = "MusicStageView/";

		private MusicStageView _stage;

		private void OpenStage(RuntimePlatform platform)
		{
			StartActivity("Meadow", "MusicGame", platform);
			_stage = View<MusicStageView>();
		}

		/// <summary>The carousel item of the character, wherever it is.</summary>
		private GameObject Character(string name)
		{
			return _stage.GetComponentsInChildren<MusicCharacterItem>().Single(i => i.MusicCharacter.AudioName == name).gameObject;
		}

		private static AudioSource Source(string clip)
		{
			return GameObject.Find("MusicGameAudio").GetComponents<AudioSource>().Single(s => s.clip != null && s.clip.name == clip);
		}

		/// <summary>The clips playing (or scheduled) on the stage's sources.</summary>
		private static string[] Playing()
		{
			return GameObject.Find("MusicGameAudio").GetComponents<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip.name).OrderBy(n => n).ToArray();
		}

		[Fact]
		public void CharactersPlayOnTheStageRecordOnIOSScanMoreAndClose()
		{
			OpenStage(RuntimePlatform.IPhonePlayer);
			Assert.Equal(new[] { "Bee", "Cricket", "Frog" }, _stage.GetComponentsInChildren<MusicCharacterItem>().Select(i => i.MusicCharacter.AudioName).OrderBy(n => n));

			Drag(Character("Cricket"), Find(Stage + "Stage/Top1"));
			Drag(Character("Frog"), Find(Stage + "Stage/Bottom2"));
			Assert.Equal("Top1", Character("Cricket").transform.parent.name);
			Assert.Equal(new[] { "Cricket_top", "Frog_bottom" }, Playing());

			Drag(Character("Cricket"), Find(Stage + "Carousel"));
			Assert.Equal("Grid", Character("Cricket").transform.parent.name);
			Assert.Equal(new[] { "Frog_bottom" }, Playing());

			Tap(Stage + "RecordButton");
			Assert.Equal("0:16", Label(Stage + "RecordTimer/Time"));
			RunFrames(80);
			Tap(Stage + "RecordButton");
			RunFrames(10);
			Assert.Single(Directory.GetFiles(Path.Combine(Application.persistentDataPath, "Gallery"), "*.mov"));
			Assert.NotNull(Find("MessageDialogUI"));

			Tap(Stage + "ScanMoreButton");
			Tap("ScanMorePopup/Close");
			Assert.Null(Find("ScanMorePopup"));
			Tap(Stage + "CloseButton");
			Assert.NotNull(Find("MainMenuUI"));
		}

		[Fact]
		public void ALaterCharacterStartsOnTheNextBeatAtTheSamePointOfTheLoop()
		{
			OpenStage(RuntimePlatform.Android);
			Assert.Null(Find(Stage + "RecordButton"));
			const double beat = 60.0 / 123;

			UICamera.Drag(Character("Cricket"), Find(Stage + "Stage/Top1"));
			double start = AudioSettings.dspTime;
			Assert.Equal(0, Source("Cricket_top").timeSamples);
			RunFrames(20);

			// One second later the next beat is the third (1.463 s), 3/16 into the 16-beat loop.
			UICamera.Drag(Character("Bee"), Find(Stage + "Stage/Middle1"));
			double wait = 3 * beat - (AudioSettings.dspTime - start);
			AudioSource bee = Source("Bee_middle");
			Assert.True(bee.isPlaying);
			Assert.InRange(bee.timeSamples, 149, 150);
			RunFrames((int)(wait / 0.05));
			Assert.InRange(bee.timeSamples, 149, 150);
			RunFrames(1);
			Assert.True(bee.timeSamples > 150);

			// The stage shows no record button here, but its recorder, once stopped, records again.
			VideoRecordingController recorder = new VideoRecordingController();
			recorder.StartRecording(16f);
			RunFrames(70);
			recorder.StopRecording();
			RunFrames(70);
			recorder.StartRecording(16f);
			Assert.True(recorder.IsRecording);
		}

		[Fact]
		public void TheVocalReturnsEveryFourLoopsAndTheBeatRestartsOnAnEmptyStage()
		{
			OpenStage(RuntimePlatform.Android);
			UICamera.Drag(Character("Cricket"), Find(Stage + "Stage/Top1"));
			AudioSource vocal = Source("Cricket_top_vocal");
			Assert.True(vocal.isPlaying);
			// The vocal clip is short; it comes back after four 16-beat loops at 123 BPM: 31.22 s.
			RunFrames(624);
			Assert.False(vocal.isPlaying);
			RunFrames(1);
			Assert.True(vocal.isPlaying);

			// A newcomer on an occupied slot sends the first back to the carousel.
			Drag(Character("Frog"), Find(Stage + "Stage/Top1"));
			Assert.Equal("Grid", Character("Cricket").transform.parent.name);
			Assert.Equal(new[] { "Frog_top" }, Playing());

			Drag(Character("Frog"), Find(Stage + "Carousel"));
			UICamera.Drag(Character("Bee"), Find(Stage + "Stage/Bottom1"));
			Assert.Equal(new[] { "Bee_bottom" }, Playing());
			Assert.Equal(0, Source("Bee_bottom").timeSamples);

			// On a stage left empty for a while, a first character on the top row dances once and
			// again only a whole 16-beat loop (7.8 s) after it was placed.
			Drag(Character("Bee"), Find(Stage + "Carousel"));
			RunFrames(60);
			Drag(Character("Cricket"), Find(Stage + "Stage/Top1"));
			int dances = 0;
			Character("Cricket").GetComponent<MusicCharacterItem>().MusicCharacter.Animator.AnimationComplete += animator => dances++;
			RunFrames(140);
			Assert.Equal(1, dances);
			RunFrames(30);
			Assert.Equal(2, dances);
		}
	}
}
