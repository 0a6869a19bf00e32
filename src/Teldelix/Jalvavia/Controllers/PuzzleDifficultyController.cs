/*
 * Shows the puzzle difficulty menu at MENUS depth and completes with the chosen level or BACK,
 * using the puzzle music it caches and plays.
 */
using UnityEngine;
using Teldelix.Core;

using Teldelix.Jalvavia.Audio;
using Teldelix.Jalvavia.Defines;
using Teldelix.Jalvavia.UI;

namespace Teldelix.Jalvavia.Controllers
{
	public class PuzzleDifficultyController : Controller<PuzzleDifficultyView>
	{
		//===========================
		// PuzzleDifficultyController Public Enums
		//===========================
		public enum PuzzleDifficultyResult
		{
			/// <summary>
			/// BACK is 0, so the three levels map to results 1 to 3 whatever values
			/// PuzzleGameController.PuzzleDifficulty itself uses.
			/// </summary>
			BACK,
			EASY,
			MEDIUM,
			HARD
		}

		//===========================
		//	PuzzleDifficultyController Public Methods
		//===========================
		public PuzzleDifficultyController():base("PuzzleDifficultyUI", (int)GameDefines.ViewDepths.MENUS, false)
		{
			// The clip is cached before AddView so that OnViewAdded can start it looping as soon
			// as the menu appears.
			SingletonMonoBehaviour<AudioController>.instance.CacheAudioClip(AudioClips.MUSIC_PUZZLE, AudioClips.MUSIC_PUZZLE, "BGM");
			AddView();
		}

		//===========================
		//	PuzzleDifficultyController Protected Methods
		//===========================
		protected override void OnViewAdded()
		{
			_view.DifficultyRequested += OnDifficultyRequested;
			_view.Close += OnClose;
			
			SingletonMonoBehaviour<AudioController>.instance.Play(AudioClips.MUSIC_PUZZLE, "BGM", true);
		}
		
		protected override void OnViewOutStarted()
		{
			_view.DifficultyRequested -= OnDifficultyRequested;
			_view.Close -= OnClose;
		}
		
		//===========================
		//	PuzzleDifficultyController Handlers
		//===========================
		private void OnDifficultyRequested(PuzzleGameController.PuzzleDifficulty difficulty)
		{
			PlayUIButtonClickSound();

			switch(difficulty)
			{
			case PuzzleGameController.PuzzleDifficulty.EASY:
				TriggerComplete((int)PuzzleDifficultyResult.EASY);
				break;

			case PuzzleGameController.PuzzleDifficulty.MEDIUM:
				TriggerComplete((int)PuzzleDifficultyResult.MEDIUM);
				break;

			case PuzzleGameController.PuzzleDifficulty.HARD:
				TriggerComplete((int)PuzzleDifficultyResult.HARD);
				break;
			// Any difficulty other than the three listed gives no completion and leaves the menu
			// open.
			default:
				break;
			}
		}

		private void OnClose()
		{
			// Only the back path unloads the cached music. Choosing a difficulty leaves the clip
			// cached.
			SingletonMonoBehaviour<AudioController>.instance.UnloadCachedAudioClip(AudioClips.MUSIC_PUZZLE);

			PlayUIButtonClickSound();
			TriggerComplete((int)PuzzleDifficultyResult.BACK);
		}
	}
}
