/*
 * Runs the photo booth in up to three steps: an optional reward, a background picker, then a
 * sticker book on the chosen photo. One controller field holds the active step and _state names
 * it; OnControllerComplete dispatches on _state to build the next step or load another scene.
 * Audio clips cached on load are unloaded on destroy. Entry and exit analytics bracket a timed
 * event.
 */
using UnityEngine;

using Teldelix.Jalvavia.Defines;
using Teldelix.Jalvavia.Managers;
using Teldelix.Jalvavia.Controllers;
using Teldelix.Jalvavia.Audio;
using Teldelix.Jalvavia.Data;

using System.Collections.Generic;

namespace Teldelix.Jalvavia.Scenes
{
	public class PhotoScene : Core.Scenes.Scene
	{
	
		private enum PhotoBoothState
		{
			REWARD,
			BACKGROUND_SELECTION,
			STICKER_BOOK
		};
		/// <summary>
		/// Set before each new controller is subscribed, since OnControllerComplete reads it to
		/// choose the handler and the cast.
		/// </summary>
		PhotoBoothState _state;
		
		IController controller;
		
		protected override void OnSceneLoaded ()
		{	
			Input.multiTouchEnabled = false;
			
			// Each clip cached here is unloaded in OnSceneDestroy, so the two lists must stay in
			// step.
			AudioController.instance.CacheAudioClip(AudioClips.MUSIC_STICKER, AudioClips.MUSIC_STICKER, "BGM");
			AudioController.instance.CacheAudioClip(AudioClips.CAMERA_CLICK, AudioClips.CAMERA_CLICK, "SFX");
			AudioController.instance.CacheAudioClip (AudioClips.SFX_STICKER_Drag, AudioClips.SFX_STICKER_Drag, "SFX");
			AudioController.instance.CacheAudioClip (AudioClips.SFX_STICKER_Drop, AudioClips.SFX_STICKER_Drop, "SFX");
			
			// Tokens counted under Guid.Empty and under the active license's ID are added
			// together.
			int defaultTokens = AppManager.GetTokenCountForActivity(System.Guid.Empty, ActivityType.PhotoScene);		
			int licenseTokens = AppManager.GetTokenCountForActivity(AppManager.ActiveLicense.ID, ActivityType.PhotoScene);
			int totalTokens = defaultTokens + licenseTokens;
			
			// With zero tokens the unlock tree is never loaded and the booth goes straight to
			// background selection.
			if(totalTokens > 0)
			{
				List<UnlockTreeModel> unlockTree;
				if(ContentManager.LoadUnlockTree(AppManager.ActiveLicense.Name + "/TailActivity/UnlockTree", out unlockTree))
				{
					List<UnlockTreeModel> unlockedChildItems;
					// Example: 2 default and 1 license token give a total of 3 and a lookup with
					// 9. If that yields unlocked items, the reward controller runs first, and the
					// return defers the entered event until the reward completes.
					if(AppManager.GetUnlockableContentForActiveLicense(unlockTree, totalTokens + 6, out unlockedChildItems))
					{
						_state = PhotoBoothState.REWARD;
						controller = new ScanRewardController(ActivityType.PhotoScene, 6, unlockedChildItems);
						controller.complete += OnControllerComplete;
						return;
					}
				}
			}
			
			// Reached with no tokens, when the tree fails to load, or when nothing unlocks.
			TrackPhotoSceneEntered();
			LoadPhotoSelection();			
		}
		
		protected override void OnSceneDestroy ()
		{
			
			Input.multiTouchEnabled = false;
			
			AudioController.instance.UnloadCachedAudioClip(AudioClips.MUSIC_STICKER);
			AudioController.instance.UnloadCachedAudioClip(AudioClips.CAMERA_CLICK);
			AudioController.instance.UnloadCachedAudioClip (AudioClips.SFX_STICKER_Drag);
			AudioController.instance.UnloadCachedAudioClip (AudioClips.SFX_STICKER_Drop);
			
			// Disposes whichever step controller is current at destruction.
			controller.Dispose();
		}
		
		/// <summary>
		/// Used on load, after the reward, and when the sticker book goes BACK.
		/// </summary>
		void LoadPhotoSelection ()
		{
			_state = PhotoBoothState.BACKGROUND_SELECTION;
			controller = new PhotoMapController();
			controller.complete += OnControllerComplete;
		}
		
		void OnControllerComplete()
		{
			switch(_state)
			{
			// A finished reward joins the no-reward path: entered event, then selection.
			case PhotoBoothState.REWARD:
				TrackPhotoSceneEntered();
				LoadPhotoSelection();
				break;
			case PhotoBoothState.BACKGROUND_SELECTION:
				HandleBackgroundSelectionResult();
				break;
			case PhotoBoothState.STICKER_BOOK:
				HandlePhotoSceneResult();
				break;
			}
		}
		
		void HandleBackgroundSelectionResult ()
		{
			// Result is an int, so each case casts its enum member to int.
			switch((controller as PhotoMapController).Result)
			{
			case (int)PhotoMapController.PhotoMapResult.SELECT_BACKGROUND:				
				_state = PhotoBoothState.STICKER_BOOK;
				// The photo is read before the field is replaced, since afterwards it points to
				// the new PhotoGameController.
				Texture selectedTexture = (controller as PhotoMapController).SelectedPhoto;
				controller.complete -= OnControllerComplete;
				controller = new PhotoGameController(selectedTexture);	
				controller.complete += OnControllerComplete;
				break;				
			case (int)PhotoMapController.PhotoMapResult.BACK:
				// The timed event is ended before leaving for the main menu.
				TrackPhotoSceneExited();
				controller.complete -= OnControllerComplete;
				LoadingTransitionScene.LoadLevel("MainMenuScene");
				break;
			}
			
		}
		
		void HandlePhotoSceneResult ()
		{
			// Detached before the switch so no result path leaves the finished book calling back.
			controller.complete -= OnControllerComplete;		

			switch((controller as PhotoGameController).Result)
			{
			case (int)PhotoGameController.PhotoBookResult.SCAN:
					TrackPhotoSceneExited();
					LoadingTransitionScene.LoadLevel("ScannerScene");
					break;
			case (int)PhotoGameController.PhotoBookResult.MAIN:
					TrackPhotoSceneExited();
					LoadingTransitionScene.LoadLevel("MainMenuScene");
					break;
			// BACK goes back to background selection without logging an exit, so the timed
			// event keeps running.
			case (int)PhotoGameController.PhotoBookResult.BACK:
					LoadPhotoSelection();
					break;
			case (int)PhotoGameController.PhotoBookResult.RESELECT_BACKGROUND:
					// A new sticker book is built from the photo just chosen in the booth, which
					// restarts the sticker session with that photo.
					_state = PhotoBoothState.STICKER_BOOK;
					// The texture is read before Dispose, while the old controller still holds it.
					Texture selectedTexture = (controller as PhotoGameController).SelectedTexture;
					controller.complete -= OnControllerComplete;
					controller.Dispose();
					controller = new PhotoGameController(selectedTexture);	
					controller.complete += OnControllerComplete;
					break;
			}
		}
		
		void TrackPhotoSceneEntered ()
		{
			Dictionary<string, string> parameters = Analytics.CreateParamDictionary(AppManager.ActiveLicense.Name);
			FlurryAnalyticsManager.LogEvent(Analytics.PHOTO_SCENE_ENTERED, parameters);
			// Starts the timed event that TrackPhotoSceneExited ends, with the license name in
			// both parameter sets.
			FlurryAnalyticsManager.LogEvent(Analytics.PHOTO_SCENE_TIME, parameters, true);
			
		}
		
		void TrackPhotoSceneExited ()
		{
			Dictionary<string, string> parameters = Analytics.CreateParamDictionary(AppManager.ActiveLicense.Name);
			FlurryAnalyticsManager.LogEvent(Analytics.PHOTO_SCENE_EXITED, parameters);
			FlurryAnalyticsManager.EndTimedEvent(Analytics.PHOTO_SCENE_TIME, parameters);
			
		}
		
	}
	
}
