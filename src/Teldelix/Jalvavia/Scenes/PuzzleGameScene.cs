/*
 * Runs a difficulty picker, then a puzzle game. The picker's BACK result returns to the main menu,
 * and its three levels map one-to-one to PuzzleGameController difficulties. Whatever the game's
 * outcome, its completion returns to the main menu.
 */
using UnityEngine;
using Teldelix.Jalvavia.Controllers;

namespace Teldelix.Jalvavia.Scenes
{
	public class PuzzleGameScene : Core.Scenes.Scene
	{
		
		PuzzleDifficultyController difficultyController;
		PuzzleGameController controller;
		
		protected override void OnSceneLoaded ()
		{
			difficultyController = new PuzzleDifficultyController();
			difficultyController.complete +=OnDifficultyComplete;
		}
		
		protected override void OnSceneDestroy ()
		{
			controller = null;
			difficultyController = null;
		}
		
		void OnDifficultyComplete ()
		{
			// Detached before the result is read, so a later completion cannot start a second
			// game.
			difficultyController.complete -=OnDifficultyComplete;
			PuzzleDifficultyController.PuzzleDifficultyResult difficulty =  (PuzzleDifficultyController.PuzzleDifficultyResult)difficultyController.Result;
			// Values outside the four cases do nothing.
			switch(difficulty)
			{
			case PuzzleDifficultyController.PuzzleDifficultyResult.BACK:
				LoadingTransitionScene.LoadLevel ("MainMenuScene");
				break;
			case PuzzleDifficultyController.PuzzleDifficultyResult.EASY:
				StartPuzzleGame(PuzzleGameController.PuzzleDifficulty.EASY);
				break;
			case PuzzleDifficultyController.PuzzleDifficultyResult.MEDIUM:
				StartPuzzleGame(PuzzleGameController.PuzzleDifficulty.MEDIUM);
				break;
			case PuzzleDifficultyController.PuzzleDifficultyResult.HARD:
				StartPuzzleGame(PuzzleGameController.PuzzleDifficulty.HARD);
				break;
			}
		}
		
		void StartPuzzleGame(PuzzleGameController.PuzzleDifficulty difficulty)
		{
			controller = new PuzzleGameController(difficulty);
			controller.complete +=OnControllerComplete;
		}
		
		/// <summary>
		/// The game's result is not read; every completion leaves for the main menu.
		/// </summary>
		protected void OnControllerComplete ()
		{
			controller.complete -= OnControllerComplete;
			LoadingTransitionScene.LoadLevel("MainMenuScene");
		}
		
	}
	
}
