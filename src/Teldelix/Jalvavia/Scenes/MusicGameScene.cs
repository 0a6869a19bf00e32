/*
 * Opens the music game, first offering a reward step when the player has tokens for it. Tokens not
 * tied to a license and tokens for the active license are added up. If there are any, the
 * license's unlock tree loads and unlockable content comes back, then a ScanRewardController runs
 * and the game starts from its complete event; otherwise the game starts at once.
 */
namespace Teldelix.Jalvavia.Scenes
{
	using UnityEngine;
	using System;
	using System.Collections.Generic;
	using Core.Scenes;
	using Jalvavia.Controllers;
	using Jalvavia.Managers;
	using Jalvavia.Defines;
	using Jalvavia.Data;

	public class MusicGameScene : Scene
	{
		private MusicGameState _state;
		private MusicGameManager _musicGameManager;
		private ScanRewardController _rewardController;

		protected override void OnSceneLoaded()
		{
			int unusedTokens = AppManager.GetTokenCountForActivity(Guid.Empty, ActivityType.MusicGame);
			int licenseTokens = AppManager.GetTokenCountForActivity(AppManager.ActiveLicense.ID, ActivityType.MusicGame);
			int totalTokens = unusedTokens + licenseTokens;
			List<UnlockTreeModel> unlockTreeList;
			// The tree is loaded from the path "<license name>/MusicGame/UnlockTree", and that
			// load is skipped when there are no tokens.
			if(totalTokens > 0 && ContentManager.LoadUnlockTree(AppManager.ActiveLicense.Name + "/MusicGame/UnlockTree", out unlockTreeList))
			{
				List<UnlockTreeModel> resultList;
				// The value passed is totalTokens + 3, e.g. 2 tokens pass 5, while the reward
				// controller itself receives 3.
				if(AppManager.GetUnlockableContentForActiveLicense(unlockTreeList, totalTokens + 3, out resultList))
				{
					_state = MusicGameState.REWARD;
					_rewardController = new ScanRewardController(ActivityType.MusicGame, 3, resultList);
					_rewardController.complete += OnControllerComplete;
					return;
				}
			}
			StartMusicGame();
		}

		protected override void OnSceneDestroy()
		{
			// _musicGameManager exists only after StartMusicGame, so a scene left while the rewards
			// are still being chosen has nothing to clean up.
			if(_musicGameManager != null)
			{
				_musicGameManager.CleanUp();
			}
		}

		private void OnControllerComplete()
		{
			switch(_state)
			{
			case MusicGameState.REWARD:
				StartMusicGame();
				break;
			}
		}

		private void StartMusicGame()
		{
			// The intro movie uses CancelOnInput, so the player can skip it with input.
			Handheld.PlayFullScreenMovie("MusicGameIntro.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);
			_musicGameManager = new MusicGameManager();
			_musicGameManager.Initialize();
		}

		private enum MusicGameState
		{
			REWARD,
			GAMEPLAY
		}
	}
}
