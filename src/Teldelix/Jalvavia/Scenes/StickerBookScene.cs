/*
 * Runs the sticker book scene as a chain of controllers: an optional reward screen, then the
 * sticker map for choosing a background, then the sticker book for that background. Each
 * controller's complete event comes back to OnControllerComplete, which dispatches on _state. Each
 * handler unsubscribes from the old controller before replacing it or leaving the scene. Entering
 * and leaving the book are logged as analytics events, and a timed event spans the visit.
 */
using System;
using System.Collections.Generic;
using Teldelix.Core;
using Teldelix.Core.Scenes;
using Teldelix.Jalvavia.Audio;
using Teldelix.Jalvavia.Controllers;
using Teldelix.Jalvavia.Data;
using Teldelix.Jalvavia.Defines;
using Teldelix.Jalvavia.Managers;

namespace Teldelix.Jalvavia.Scenes
{
	public class StickerBookScene : Scene
	{
		enum StickerBookState
		{
			REWARD,
			BACKGROUND_SELECTION,
			STICKER_BOOK
		}
		
		/// <summary>
		/// Tells OnControllerComplete which controller just finished; each step sets it before
		/// creating the next controller.
		/// </summary>
		StickerBookState _state = StickerBookState.REWARD;
		IController controller;
		
		public StickerBookScene(){
		
		}
		
		protected override void OnSceneLoaded()
		{
			// Audio
			AudioController.instance.CacheAudioClip(AudioClips.SFX_PUZZLE_Drag, AudioClips.SFX_PUZZLE_Drag, "SFX");
			AudioController.instance.CacheAudioClip(AudioClips.MUSIC_STICKER, AudioClips.MUSIC_STICKER, "BGM");
			AudioController.instance.CacheAudioClip(AudioClips.CAMERA_CLICK, AudioClips.CAMERA_CLICK, "SFX");
			AudioController.instance.CacheAudioClip(AudioClips.SFX_STICKER_Drag, AudioClips.SFX_STICKER_Drag, "SFX");
			AudioController.instance.CacheAudioClip(AudioClips.SFX_STICKER_Drop, AudioClips.SFX_STICKER_Drop, "SFX");
			AudioController.instance.CacheAudioClip(AudioClips.VO_ALT_STICKER_ADVENTURE, AudioClips.VO_ALT_STICKER_ADVENTURE, "VOICE");
			
			// Tokens are counted for both the Guid.Empty pool and the active license. A reward
			// screen is built only when there is at least one token, the unlock tree loads, and
			// content comes back for the total plus 3. Otherwise the scene goes straight to the
			// map.
			int timedTokens = AppManager.GetTokenCountForActivity(Guid.Empty, ActivityType.StickerBook);
			int currentTokens = AppManager.GetTokenCountForActivity(AppManager.ActiveLicense.ID, ActivityType.StickerBook);
			int totalTokens = timedTokens + currentTokens;
			List<UnlockTreeModel> unlockTree;
			
			if(totalTokens > 0 && ContentManager.LoadUnlockTree(AppManager.ActiveLicense.Name + "/StickerBook/UnlockTree", out unlockTree))
			{
				List<UnlockTreeModel> rewards;
				
				if(AppManager.GetUnlockableContentForActiveLicense(unlockTree, totalTokens + 3, out rewards))
				{
					_state = StickerBookState.REWARD;
					controller = new ScanRewardController(ActivityType.StickerBook, 3, rewards);
					controller.complete += OnControllerComplete;
					// The return skips the entry tracking here; it runs when the reward controller
					// completes.
					return;
				}
			}
			TrackStickerBookEntered();
			LoadStickerMap();
		}
		
		protected override void OnSceneDestroy()
		{
			// Releases the same six clips cached on load.
			AudioController.instance.UnloadCachedAudioClip(AudioClips.SFX_PUZZLE_Drag);
			AudioController.instance.UnloadCachedAudioClip(AudioClips.MUSIC_STICKER);
			AudioController.instance.UnloadCachedAudioClip(AudioClips.CAMERA_CLICK);
			AudioController.instance.UnloadCachedAudioClip(AudioClips.SFX_STICKER_Drag);
			AudioController.instance.UnloadCachedAudioClip(AudioClips.SFX_STICKER_Drop);
			AudioController.instance.UnloadCachedAudioClip(AudioClips.VO_ALT_STICKER_ADVENTURE);
		}
		
		void OnControllerComplete()
		{
			switch(_state)
			{
				case StickerBookState.REWARD:
					TrackStickerBookEntered();
					LoadStickerMap();
					break;
				case StickerBookState.BACKGROUND_SELECTION:
					HandleBackgroundSelectionResult();
					break;
				case StickerBookState.STICKER_BOOK:
					HandleStickerBookResult();
					break;
			}
		}
		
		void LoadStickerMap()
		{
			// The state is set before the new controller exists, so its completion is read as a
			// background-selection result. The previous controller's handler is removed so it
			// cannot call back in.
			_state = StickerBookState.BACKGROUND_SELECTION;
			
			if(controller != null)
			{
				controller.complete -= OnControllerComplete;
			}
			
			controller = new StickerMapController();
			controller.complete += OnControllerComplete;
		}
		
		void HandleBackgroundSelectionResult()
		{
			StickerMapController controller = this.controller as StickerMapController;
			
			// Result is an int compared against the map's enum. Choosing a background moves on to
			// the book, while scanning or going back ends the visit and loads another scene.
			switch(controller.Result)
			{
				case (int)StickerMapController.StickerMapResult.SELECT_BACKGROUND:
					_state = StickerBookState.STICKER_BOOK;
					UnlockableContentDataEntry selectedBackground = controller.SelectedBackground;
					// Prep the Sticker Book Controller
					this.controller.complete -= OnControllerComplete;
					this.controller = new StickerBookController(selectedBackground);
					this.controller.complete += OnControllerComplete;
					break;
				case (int)StickerMapController.StickerMapResult.SCAN:
					TrackStickerBookExited();
					this.controller.complete -= OnControllerComplete;
					LoadingTransitionScene.LoadLevel("ScannerScene");
					break;
				case (int)StickerMapController.StickerMapResult.BACK:
					TrackStickerBookExited();
					this.controller.complete -= OnControllerComplete;
					LoadingTransitionScene.LoadLevel("MainMenuScene");
					break;
			}
		}
		
		void HandleStickerBookResult()
		{
			StickerBookController controller = this.controller as StickerBookController;
			
			switch(controller.Result)
			{
				case (int)StickerBookController.StickerBookResult.SCAN:
					TrackStickerBookExited();
					this.controller.complete -= OnControllerComplete;
					LoadingTransitionScene.LoadLevel("ScannerScene");
					break;
				// Going back returns to the map without logging an exit, so the timed visit keeps
				// running.
				case (int)StickerBookController.StickerBookResult.BACK:
					LoadStickerMap();
					break;
			}
		}
		
		void TrackStickerBookEntered()
		{
			Dictionary<string, string> eventParams = Analytics.CreateParamDictionary(AppManager.ActiveLicense.Name, string.Empty, string.Empty, string.Empty);
			FlurryAnalyticsManager.LogEvent(Analytics.STICKER_BOOK_ENTERED, eventParams, false);
			// The final true starts the timed event that TrackStickerBookExited ends.
			FlurryAnalyticsManager.LogEvent(Analytics.STICKER_BOOK_TIME, eventParams, true);
		}
		
		void TrackStickerBookExited()
		{
			Dictionary<string, string> eventParams = Analytics.CreateParamDictionary(AppManager.ActiveLicense.Name, string.Empty, string.Empty, string.Empty);
			FlurryAnalyticsManager.LogEvent(Analytics.STICKER_BOOK_EXITED, eventParams, false);
			FlurryAnalyticsManager.EndTimedEvent(Analytics.STICKER_BOOK_TIME, eventParams);
		}
	}
}
