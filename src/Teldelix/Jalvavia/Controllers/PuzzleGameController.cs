/*
 * Runs one jigsaw round. On view setup it sizes the grid from the difficulty, picks a random
 * unlocked background other than the last one, cuts it into carousel sprites and wires the view's
 * drag events. Each release is checked against the slot's correct sprite: a match locks the piece
 * and may play praise, while a miss sends the piece back and may play a mistake line, both
 * throttled by one shared cooldown. When the carousel empties, a completion popup leads to Exit
 * (main menu) or Reset (reloads this scene), and static fields carry the last puzzle index and the
 * reset flag across that reload.
 */
using UnityEngine;
using System;

using Teldelix.Jalvavia.Audio;
using Teldelix.Jalvavia.Data;
using Teldelix.Jalvavia.Defines;
using Teldelix.Jalvavia.Managers;
using Teldelix.Jalvavia.Scenes;
using Teldelix.Jalvavia.UI;


using Teldelix.Core.Timing;
using Teldelix.Core.IO;

namespace Teldelix.Jalvavia.Controllers
{
	public class PuzzleGameController : Controller<PuzzleGameView>
	{
		public enum PuzzleResult
		{
			GOTO_MAIN_MENU,
			GOTO_PUZZLE_ACTIVITY
		};

		public enum PuzzleDifficulty
		{
			EASY,
			MEDIUM,
			HARD
		};

		/// <summary>
		/// True until the first drag of this instance; that drag logs the puzzle start and opens
		/// the completion timer, then clears it.
		/// </summary>
		private bool 				_justStarted;

		public event Action<CarouselItem> onPuzzleProgress = delegate {};
		public event Action 		onPuzzleSolved = delegate {};
		public event Action			onLockCarousel = delegate {};
		public event Action			offLockCarousel = delegate {};

		private int 				_randomPuzzleSelected;
		/// <summary>
		/// Resource path of the chosen background, sent as an analytics parameter when the puzzle
		/// starts and when it completes.
		/// </summary>
		private string 				_puzzlePath;
		
		/// <summary>
		/// Last praise and mistake lines played; the voice pickers re-roll instead of repeating
		/// them.
		/// </summary>
		private PuzzleGameController.LastErrorMessageID _lastErrorMessage;
		private PuzzleGameController.LastCorrectMessageID _lastCorrectMessage;
		/// <summary>
		/// One timer shared by both voice pickers, so praise and mistake lines together start at
		/// most once per two-second window.
		/// </summary>
		private ICountdownTimer _voiceOverCooldownTimer;
		
		PuzzleCompletePopupController _puzzleCompletePopupController;

		PuzzleDifficulty 			_difficulty;
		bool 						_quitting = false;
		/// <summary>
		/// Static so it outlives the scene reload started by Reset: the next instance's OnViewAdded
		/// sees it, skips the intro voice and clears it.
		/// </summary>
		static bool					_resetingPuzzle = false;

		static readonly System.Random	_random 					= new System.Random();

		PuzzleGameManager 			_gameManager 				= new PuzzleGameManager ();

		public enum LastErrorMessageID
		{
			SFX_OOPS,
			SFX_TRY_AGAIN,
			SFX_UH_OH
		};
		
		public enum LastCorrectMessageID
		{
			SFX_YES,
			SFX_WELL_DONE,
			SFX_YOU_GOT_IT,
			SFX_NICE_JOB,
			SFX_SUPER
		};

		/// <summary>
		/// Caches every clip this screen plays; Exit unloads them again.
		/// </summary>
		public PuzzleGameController(PuzzleDifficulty difficulty) : base("PuzzleGameUI", 1, false)
		{
			_justStarted = true;
			_lastErrorMessage = PuzzleGameController.LastErrorMessageID.SFX_OOPS;
			_lastCorrectMessage = PuzzleGameController.LastCorrectMessageID.SFX_WELL_DONE;
			_voiceOverCooldownTimer = TimerManager.CreateCountdownTimer(2d, false);
			
			_difficulty = difficulty;
			AddView();
			
			AudioController.instance.CacheAudioClip(AudioClips.SFX_PUZZLE_Complete, AudioClips.SFX_PUZZLE_Complete, "SFX");
			AudioController.instance.CacheAudioClip(AudioClips.SFX_PUZZLE_Drag, AudioClips.SFX_PUZZLE_Drag, "SFX");
			AudioController.instance.CacheAudioClip(AudioClips.SFX_PUZZLE_Drop, AudioClips.SFX_PUZZLE_Drop, "SFX");
			AudioController.instance.CacheAudioClip(AudioClips.SFX_PUZZLE_Return, AudioClips.SFX_PUZZLE_Return, "SFX");
			
			AudioController.instance.CacheAudioClip(AudioClips.VO_PUZZLE_ACTIVITY, AudioClips.VO_PUZZLE_ACTIVITY, "VOICE");
			AudioController.instance.CacheAudioClip(AudioClips.VO_GENERAL_Oops, AudioClips.VO_GENERAL_Oops, "VOICE");
			AudioController.instance.CacheAudioClip(AudioClips.VO_GENERAL_TryAgain, AudioClips.VO_GENERAL_TryAgain, "VOICE");
			AudioController.instance.CacheAudioClip(AudioClips.VO_GENERAL_Uh_Oh, AudioClips.VO_GENERAL_Uh_Oh, "VOICE");
			AudioController.instance.CacheAudioClip(AudioClips.VO_GENERAL_Yes, AudioClips.VO_GENERAL_Yes, "VOICE");
			AudioController.instance.CacheAudioClip(AudioClips.VO_SUCCESS_WellDone, AudioClips.VO_SUCCESS_WellDone, "VOICE");
			AudioController.instance.CacheAudioClip(AudioClips.VO_SUCCESS_YouGotIt, AudioClips.VO_SUCCESS_YouGotIt, "VOICE");
			AudioController.instance.CacheAudioClip(AudioClips.VO_SUCCESS_NiceJob, AudioClips.VO_SUCCESS_NiceJob, "VOICE");
			AudioController.instance.CacheAudioClip(AudioClips.VO_SUCCESS_Super, AudioClips.VO_SUCCESS_Super, "VOICE");
			AudioController.instance.CacheAudioClip(AudioClips.VO_SUCCESS_Congrats, AudioClips.VO_SUCCESS_Congrats, "VOICE");
		}

		protected override void OnDispose()
		{

		}

		/// <summary>
		/// Static index of the last picked entry, -1 before any pick, so the next round after a
		/// reload can avoid the same background.
		/// </summary>
		static int _previousPuzzleIndex = -1;

		void PlayMusic()
		{
			// Runs as the callback of the intro voice, so this check keeps the music from starting
			// once Exit has begun.
			if (_quitting == false)
			{
				AudioController.instance.Play(AudioClips.MUSIC_PUZZLE, "BGM", true);
			}
		}

		protected override void OnViewAdded()
		{
			if (_resetingPuzzle)
			{
				_resetingPuzzle = false;
			}
			else
			{
				AudioController.instance.Play(AudioClips.VO_PUZZLE_ACTIVITY, "VOICE", new Action(PlayMusic));
			}
			
			_view.SetController (this);

			// EASY is 3x3 (9 pieces), MEDIUM 4 wide by 3 high (12), HARD 4x4 (16); these must be
			// set before InitializeCarousel, which reads them to slice the image.
			switch(_difficulty)
			{
				case PuzzleDifficulty.EASY:
					_view.SetWidth(3);
					_view.SetHeight(3);
					break;
				case PuzzleDifficulty.MEDIUM:
					_view.SetWidth(4);
					_view.SetHeight(3);
					break;
				case PuzzleDifficulty.HARD:
					_view.SetWidth(4);
					_view.SetHeight(4);
					break;
			}

			InitializeCarousel ();

			_view.puzzlePieceDragStarted += OnPuzzlePieceDragStarted;
			_view.puzzlePieceDragStopped += OnPuzzlePieceDragStopped;
			_view.puzzlePieceReleased += OnPuzzlePieceReleased;
			_view.PuzzleComplete += HandlePuzzleComplete;

			var arguments = Analytics.CreateParamDictionary(AppManager.ActiveLicense.Name);
			FlurryAnalyticsManager.LogEvent(Analytics.PUZZLE_GAME_ENTERED, arguments);
			// Opened as a timed event here and closed in TrackPuzzleExited, which both Exit and
			// Reset call.
			FlurryAnalyticsManager.LogEvent(Analytics.PUZZLE_GAME_TIME, arguments, true);
		}

		private void TrackPuzzleExited()
		{
			var arguments = Analytics.CreateParamDictionary(AppManager.ActiveLicense.Name);
			FlurryAnalyticsManager.LogEvent(Analytics.PUZZLE_GAME_EXITED, arguments);
			FlurryAnalyticsManager.EndTimedEvent(Analytics.PUZZLE_GAME_TIME, arguments);
		}

		void HandlePuzzleComplete ()
		{
			var arguments = Analytics.CreateParamDictionary(AppManager.ActiveLicense.Name);
			// Closes the completion timer that the first drag opened.
			FlurryAnalyticsManager.EndTimedEvent(Analytics.PUZZLE_COMPLETION_TIME, arguments);
			
			_puzzleCompletePopupController = new PuzzleCompletePopupController();
			_puzzleCompletePopupController.complete += HandlePuzzleCompletePopupComplete;
			
			AudioController.instance.Play(AudioClips.VO_SUCCESS_Congrats, "VOICE", false);
		}
		
		void HandlePuzzleCompletePopupComplete ()
		{
			// HOME leads to Exit and the main menu; REPLAY leads to Reset and a fresh round.
			switch((PuzzleCompletePopupController.PuzzleCompleteResult)_puzzleCompletePopupController.Result)
			{
				case PuzzleCompletePopupController.PuzzleCompleteResult.HOME_PRESSED:
					Exit();
					break;
				case PuzzleCompletePopupController.PuzzleCompleteResult.REPLAY_PRESSED:
					Reset();
					break;
				default:
					Debug.LogError("Not a valid result from ScannerTimeOutPopupController");
					break;
			}
		}

		void OnPuzzlePieceDragStarted (CarouselItem puzzlePiece)
		{
			AudioController.instance.Play(AudioClips.SFX_PUZZLE_Drag, "SFX", false);
			
			// Completion time is measured from the first drag, not from entering the screen.
			if (_justStarted)
			{
				var arguments = Analytics.CreateParamDictionary(AppManager.ActiveLicense.Name, _puzzlePath);
				FlurryAnalyticsManager.LogEvent(Analytics.PUZZLE_STARTED, arguments);
				
				arguments = Analytics.CreateParamDictionary(AppManager.ActiveLicense.Name);
				FlurryAnalyticsManager.LogEvent(Analytics.PUZZLE_COMPLETION_TIME, arguments, true);
				_justStarted = false;
			}
		}

		void OnPuzzlePieceDragStopped (CarouselItem puzzlePiece)
		{
			if(puzzlePiece.IsOverCarousel)
			{
				puzzlePiece.StopAnimation();
			}
		}

		void playYesVO()
		{
			// Returns silently while the shared cooldown runs, so rapid correct drops don't stack
			// voice lines.
			if (_voiceOverCooldownTimer.IsRunning)
			{
				return;
			}
			
			System.Random rand = _random;
			
			// Each branch draws a new number, so the odds cascade: silent 15%, Yes 0.85×0.35 ≈
			// 30%, Nice Job 0.85×0.65×0.5 ≈ 28%, Well Done ≈ 19%, You Got It ≈ 7.5%, Super under
			// 1%, before any re-rolls.
			if (rand.NextDouble() < .15)
			{
				// Play no audio at all
			}
			else if (rand.NextDouble() < .35)
			{
				// Picking the line that played last re-rolls the whole choice by recursing; the
				// inner call starts the timer, and this call restarts it afterward.
				if (_lastCorrectMessage == PuzzleGameController.LastCorrectMessageID.SFX_YES)
				{
					this.playYesVO();
				}
				else
				{
					AudioController.instance.Play(AudioClips.VO_GENERAL_Yes, "VOICE", false);
					_lastCorrectMessage = PuzzleGameController.LastCorrectMessageID.SFX_YES;
				}
			}
			else if (rand.NextDouble() < .5)
			{
				if (_lastCorrectMessage == PuzzleGameController.LastCorrectMessageID.SFX_NICE_JOB)
				{
					this.playYesVO();
				}
				else
				{
					AudioController.instance.Play(AudioClips.VO_SUCCESS_NiceJob, "VOICE", false);
					_lastCorrectMessage = PuzzleGameController.LastCorrectMessageID.SFX_NICE_JOB;
				}
			}
			else if (rand.NextDouble() < .7)
			{
				if (_lastCorrectMessage == PuzzleGameController.LastCorrectMessageID.SFX_WELL_DONE)
				{
					this.playYesVO();
				}
				else
				{
					AudioController.instance.Play(AudioClips.VO_SUCCESS_WellDone, "VOICE", false);
					_lastCorrectMessage = PuzzleGameController.LastCorrectMessageID.SFX_WELL_DONE;
				}
			}
			else if (rand.NextDouble() < .9)
			{
				if (_lastCorrectMessage == PuzzleGameController.LastCorrectMessageID.SFX_YOU_GOT_IT)
				{
					this.playYesVO();
				}
				else
				{
					AudioController.instance.Play(AudioClips.VO_SUCCESS_YouGotIt, "VOICE", false);
					_lastCorrectMessage = PuzzleGameController.LastCorrectMessageID.SFX_YOU_GOT_IT;
				}
			}
			else
			{
				// This branch has no last-line check, so Super can follow Super.
				_lastCorrectMessage = PuzzleGameController.LastCorrectMessageID.SFX_SUPER;
				AudioController.instance.Play(AudioClips.VO_SUCCESS_Super, "VOICE", false);
			}
			// The cooldown restarts even when the silent branch was taken.
			_voiceOverCooldownTimer.Reset();
			_voiceOverCooldownTimer.Start();
		}
		
		void playMistakeVO()
		{
			if (_voiceOverCooldownTimer.IsRunning)
			{
				return;
			}
			
			System.Random rand = _random;
			
			// Cascading odds: silent 20%, Oops 0.8×0.45 = 36%, Try Again 0.8×0.55×0.7 ≈ 31%, Uh Oh
			// ≈ 13%; a repeat of the last line re-rolls by recursing.
			if (rand.NextDouble() < .20)
			{
				// Play no audio at all
			}
			else if (rand.NextDouble() < .45)
			{
				if (_lastErrorMessage == PuzzleGameController.LastErrorMessageID.SFX_OOPS)
				{
					this.playMistakeVO();
				}
				else
				{
					AudioController.instance.Play(AudioClips.VO_GENERAL_Oops, "VOICE", false);
					_lastErrorMessage = PuzzleGameController.LastErrorMessageID.SFX_OOPS;
				}
			}
			else if (rand.NextDouble() < .7)
			{
				if (_lastErrorMessage == PuzzleGameController.LastErrorMessageID.SFX_TRY_AGAIN)
				{
					this.playMistakeVO();
				}
				else
				{
					AudioController.instance.Play(AudioClips.VO_GENERAL_TryAgain, "VOICE", false);
					_lastErrorMessage = PuzzleGameController.LastErrorMessageID.SFX_TRY_AGAIN;
				}
			}
			else
			{
				if (_lastErrorMessage == PuzzleGameController.LastErrorMessageID.SFX_UH_OH)
				{
					this.playMistakeVO();
				}
				else
				{
					AudioController.instance.Play(AudioClips.VO_GENERAL_Uh_Oh, "VOICE", false);
					_lastErrorMessage = PuzzleGameController.LastErrorMessageID.SFX_UH_OH;
				}
			}
			_voiceOverCooldownTimer.Reset();
			_voiceOverCooldownTimer.Start();
		}

		void OnPuzzlePieceReleased (CarouselItem puzzlePiece, GameObject surface)
		{
			PuzzleSlot puzzleSlot = surface.GetComponent<PuzzleSlot>();

			// A drop counts only if the surface has a PuzzleSlot whose correct piece shares the
			// dragged piece's sprite; any other surface takes the return path.
			if(puzzleSlot && puzzleSlot.CorrectPiece.sprite2D == puzzlePiece.getSprite.sprite2D)
			{
				UIDragDropContainer uidrag = surface.GetComponent<UIDragDropContainer>();
				// Makes the drop container reparent the piece into the slot's correct position.
				uidrag.reparentTarget = puzzleSlot.CorrectSlot;
				onPuzzleProgress(puzzlePiece);

				puzzlePiece.enabled = false;

				var arguments = Analytics.CreateParamDictionary(AppManager.ActiveLicense.Name, string.Empty, "1");
				FlurryAnalyticsManager.LogEvent(Analytics.PUZZLE_PLACE_ATTEMPT, arguments);

				// Completion means the carousel grid has no children left, so a placed piece must
				// leave the grid for this check to pass.
				if(isPuzzleComplete())
				{
					onPuzzleSolved ();
					// The completion popup comes from the callback given to the completion sound,
					// not from an immediate call.
					AudioController.instance.Play(AudioClips.SFX_PUZZLE_Complete, "SFX", new Action(HandlePuzzleComplete));

					arguments = Analytics.CreateParamDictionary(AppManager.ActiveLicense.Name, _puzzlePath);
					FlurryAnalyticsManager.LogEvent(Analytics.PUZZLE_COMPLETED, arguments);
				}
				else
				{
					AudioController.instance.Play(AudioClips.SFX_PUZZLE_Drop, "SFX", false);
					playYesVO();
				}
			}
			else
			{
				// A wrong drop sends the piece back to the carousel, plays the return sound, may
				// play a mistake line, and logs a failed attempt as "0".
				puzzlePiece.ReturnToCarousel();
				AudioController.instance.Play(AudioClips.SFX_PUZZLE_Return, "SFX", false);
				playMistakeVO();

				var arguments = Analytics.CreateParamDictionary(AppManager.ActiveLicense.Name, string.Empty, "0");
				FlurryAnalyticsManager.LogEvent(Analytics.PUZZLE_PLACE_ATTEMPT, arguments);
			}
		}

		private bool canCarouselBeLocked()
		{
			if(_view.CarouselGrid.GetChildList().Count < 6)
			{
				return true;
			}

			return false;
		}

		private bool isPuzzleComplete()
		{
			return _view.CarouselGrid.GetChildList().Count == 0;
		}

		protected override void OnViewOutStarted()
		{
			_view.puzzlePieceDragStarted -= OnPuzzlePieceDragStarted;
			_view.puzzlePieceDragStopped -= OnPuzzlePieceDragStopped;
			_view.puzzlePieceReleased -= OnPuzzlePieceReleased;

			_view.SetController (null);
		}

		private void InitializeCarousel()
		{
			ContentDataEntry[] entries;
			// With no unlocked content nothing is sliced or added, and the carousel stays empty.
			bool foundContent = _gameManager.GetUnlockedPuzzles(out entries);

			if(foundContent)
			{   
				string parentPath = FileHelper.PathCombine(AppManager.ActiveLicense.Name, "PuzzleGame", "Backgrounds");

				// Range(int, int) excludes its upper bound, so the index is always a valid entry.
				_randomPuzzleSelected = UnityEngine.Random.Range(0, entries.Length);

				// Re-rolls only when there is more than one entry; with a single entry the loop
				// would never end, so that entry may repeat. For example, with 3 entries and 1
				// picked last time, rolls of 1 repeat until 0 or 2 comes up.
				if(_previousPuzzleIndex != -1)
					if(_randomPuzzleSelected == _previousPuzzleIndex)
						if(entries.Length > 1)
							while(_randomPuzzleSelected == _previousPuzzleIndex)
								_randomPuzzleSelected = UnityEngine.Random.Range(0, entries.Length);

				_previousPuzzleIndex = _randomPuzzleSelected;

				_puzzlePath = FileHelper.PathCombine(parentPath, entries[_randomPuzzleSelected].AssetPath);
                Texture2D tempPuzzle = Resources.Load<Texture2D>(_puzzlePath);

                // Copies the loaded texture into a new RGB24 texture without mipmaps, then unloads
                // the loaded asset, so only the copy is sliced and shown.
                Texture2D puzzle = new Texture2D(tempPuzzle.width, tempPuzzle.height, TextureFormat.RGB24, false);
				puzzle.SetPixels32(tempPuzzle.GetPixels32());
				puzzle.Apply();
				Resources.UnloadAsset(tempPuzzle);
				// A fixed 1368×1032 size makes piece sizes depend only on the grid; MEDIUM gives
				// 1368/4 = 342 by 1032/3 = 344 pixels.
				TextureScale.Bilinear(puzzle, 1368, 1032);
                
				// Rows run from the highest index down, so pieces are added top row first, because
				// sprite rects count pixels up from the texture's bottom-left.
				for (int y = _view.getPuzzleHeight - 1; y >= 0; y--) 
				{
					for (int x = 0; x < _view.getPuzzleWidth; x++) 
					{
						// The +1 and -1 cancel, giving y × width + x; on HARD, x = 1 and y = 3
						// give slice 13.
						int slice = (y * _view.getPuzzleWidth) + (x + 1) - 1;
						
						Sprite puzzleSlice = Sprite.Create(puzzle, GetTextureSlice(slice, puzzle.width, puzzle.height, _view.getPuzzleWidth, _view.getPuzzleHeight), new Vector2(.5f, .5f), 1f);
						_view.AddItem(puzzleSlice);
					}
				}

				_view.SetPuzzleReferenceImage(Sprite.Create(puzzle, new Rect(0,0,puzzle.width, puzzle.height), new Vector2(.5f, .5f), 1f));

				_view.Reposition();
			}
		}

		/// <summary>
		/// Maps a row-major slice index to a pixel rect; width and height use integer division
		/// before widening, so EASY over 1368×1032 gives slice 4 at x = 1, y = 1 → Rect(456, 344,
		/// 456, 344).
		/// </summary>
		private Rect GetTextureSlice(int i, int tWidth, int tHeight, int mWidth, int mHeight)
		{
			int x = i % mWidth;
			int y = Mathf.FloorToInt(i / mWidth);
			float width = tWidth / mWidth;
			float height = tHeight / mHeight;
			
			return new Rect((float)x * width, (float)y * height, width, height);
		}

		public void Exit()
		{
			// Set first so the pending music callback won't start the music during the exit
			// transition.
			_quitting = true;
			PlayUIButtonClickSound();

			AudioController.instance.UnloadCachedAudioClip(AudioClips.SFX_PUZZLE_Complete);
			AudioController.instance.UnloadCachedAudioClip(AudioClips.SFX_PUZZLE_Drag);
			AudioController.instance.UnloadCachedAudioClip(AudioClips.SFX_PUZZLE_Drop);
			AudioController.instance.UnloadCachedAudioClip(AudioClips.SFX_PUZZLE_Return);

			AudioController.instance.UnloadCachedAudioClip(AudioClips.MUSIC_PUZZLE);

			AudioController.instance.UnloadCachedAudioClip(AudioClips.VO_PUZZLE_ACTIVITY);
			AudioController.instance.UnloadCachedAudioClip(AudioClips.VO_GENERAL_Oops);
			AudioController.instance.UnloadCachedAudioClip(AudioClips.VO_GENERAL_TryAgain);
			AudioController.instance.UnloadCachedAudioClip(AudioClips.VO_GENERAL_Uh_Oh);
			AudioController.instance.UnloadCachedAudioClip(AudioClips.VO_GENERAL_Yes);
			AudioController.instance.UnloadCachedAudioClip(AudioClips.VO_SUCCESS_NiceJob);
			AudioController.instance.UnloadCachedAudioClip(AudioClips.VO_SUCCESS_WellDone);
			AudioController.instance.UnloadCachedAudioClip(AudioClips.VO_SUCCESS_YouGotIt);
			AudioController.instance.UnloadCachedAudioClip(AudioClips.VO_SUCCESS_Super);
			AudioController.instance.UnloadCachedAudioClip(AudioClips.VO_SUCCESS_Congrats);
			
			TrackPuzzleExited();
			// Closes the game-time event before leaving for the main menu.
			LoadingTransitionScene.LoadLevel("MainMenuScene");
		}

		public void Reset()
		{
			TrackPuzzleExited();
			PlayUIButtonClickSound();
			// The flag is static, so the reloaded scene's new controller skips the intro voice;
			// the cached clips stay loaded.
			_resetingPuzzle = true;

			var arguments = Analytics.CreateParamDictionary(AppManager.ActiveLicense.Name);
			FlurryAnalyticsManager.LogEvent(Analytics.NEW_PUZZLE_SELECTED, arguments);
			LoadingTransitionScene.LoadLevel("PuzzleGameScene");
		}
	}
}
