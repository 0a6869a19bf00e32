/*
 * Runs the main menu. It builds a MainMenuController over the licenses and a MenuHUDController set
 * to the home section, then starts the landing music after a half-second delay. Menu and HUD
 * events leave the scene through LoadingTransitionScene.LoadLevel, with the target scene picked
 * from the menu's result or from the HUD section that was clicked.
 */
namespace Teldelix.Jalvavia.Scenes
{
	using UnityEngine;
	using System.Collections;
	using Core.Scenes;
	using Jalvavia.Controllers;
	using Jalvavia.Managers;

	using Jalvavia.Defines;
	using Jalvavia.Audio;

	public class MainMenuScene : Scene
	{
		private MainMenuController _mainController;
		private MenuHUDController _menuHUDController;
		private string _nextSceneName;
		/// <summary>
		/// Static, so it outlives the scene and the welcome voice plays only on the first menu load
		/// of the app run.
		/// </summary>
		private static bool _firstBoot = true;

		protected override void OnSceneLoaded()
		{
			// On first launch, the tutorial event is logged, the marker is removed so this branch
			// runs once, and the scan directions movie plays.
			if(AppManager.Settings.IsFirstLaunch)
			{
				FlurryAnalyticsManager.LogEvent(Jalvavia.Defines.Analytics.FIRST_TUTORIAL_COMPLETED, false);
				Teldelix.Jalvavia.Managers.AppManager.RemoveFirstLaunchMarker();
				Handheld.PlayFullScreenMovie("ScanDirections.mp4", Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFit);
			}

			_mainController = new MainMenuController(ContentManager.Licenses);
			_mainController.completeTriggered += OnMainControllerCompleteTriggered;
			_mainController.complete += OnMainControllerComplete;

			_menuHUDController = new MenuHUDController();
			_menuHUDController.SetCurrentSection(MenuHUDController.MenuSection.HOME);
			_menuHUDController.onSectionClick += OnMenuHUDSectionClick;

			// After 0.5 seconds the landing music clip is cached and played on the BGM channel.
			StartCoroutine(DelayCallback(0.5f, delegate()
			{
				AudioController.instance.CacheAudioClip(AudioClips.MUSIC_LANDING_PAGE, AudioClips.MUSIC_LANDING_PAGE, "BGM");
				AudioController.instance.Play(AudioClips.MUSIC_LANDING_PAGE, "BGM", true);

				if(_firstBoot)
				{
					AudioController.instance.Play(AudioClips.VO_WELCOME_TO_MY_IXLEVIA_REWARDS, "VOICE",
					delegate()
					{
						// The welcome clip is unloaded in its completion callback once it has
						// played.
						AudioController.instance.UnloadCachedAudioClip(AudioClips.VO_WELCOME_TO_MY_IXLEVIA_REWARDS);
					});
					_firstBoot = false;
				}
			}));
		}

		protected override void OnSceneDestroy()
		{
			AudioController.instance.UnloadCachedAudioClip(AudioClips.MUSIC_LANDING_PAGE);

			// Removing complete again after OnMainControllerComplete has already removed it is
			// harmless with C# events.
			_mainController.completeTriggered -= OnMainControllerCompleteTriggered;
			_mainController.complete -= OnMainControllerComplete;
			_mainController = null;
			_menuHUDController = null;
		}

		private void OnMainControllerCompleteTriggered()
		{
			_menuHUDController.TriggerComplete();
		}

		private void OnMainControllerComplete()
		{
			// Unsubscribing first means a second complete event cannot start a second transition.
			_mainController.complete -= OnMainControllerComplete;

			switch((MainMenuController.MainMenuResult)_mainController.Result)
			{
			case MainMenuController.MainMenuResult.MUSIC_GAME_LAUNCHED:
				_nextSceneName = "MusicGameScene";
				break;
			case MainMenuController.MainMenuResult.PUZZLE_GAME_LAUNCHED:
				_nextSceneName = "PuzzleGameScene";
				break;
			case MainMenuController.MainMenuResult.STICKER_BOOK_LAUNCHED:
				_nextSceneName = "StickerBookScene";
				break;
			case MainMenuController.MainMenuResult.PHOTO_GAME_LAUNCHED:
				_nextSceneName = "PhotoScene";
				break;
			}
			LoadingTransitionScene.LoadLevel(_nextSceneName);
		}

		private void OnMenuHUDSectionClick(MenuHUDController.MenuSection section)
		{
			// The menu's scroller offset goes to AppManager for every section click, including
			// sections that have no case below.
			AppManager.SetMainMenuScrollerOffset(_mainController.ScrollerOffset, true);
			switch(section)
			{
			case MenuHUDController.MenuSection.PARENTS:
				LoadingTransitionScene.LoadLevel("ParentSectionScene");
				break;
			case MenuHUDController.MenuSection.SCANNER:
				LoadingTransitionScene.LoadLevel("ScannerScene");
				break;
			case MenuHUDController.MenuSection.SETTINGS:
				LoadingTransitionScene.LoadLevel("SettingsScene");
				break;
			}
		}

		/// <summary>
		/// Waits delay seconds of scaled time, then runs callback, and must be started with
		/// StartCoroutine.
		/// </summary>
		private IEnumerator DelayCallback(float delay, System.Action callback)
		{
			yield return new WaitForSeconds(delay);
			callback();
		}
	}
}
