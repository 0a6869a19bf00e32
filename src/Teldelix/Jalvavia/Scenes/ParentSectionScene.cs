/*
 * Runs the parents' area as a small state machine. setState records the state and builds that
 * state's controller, then subscribes OnControllerComplete to the controller's complete event;
 * exit states load another scene instead. On completion the handler unsubscribes and dispatches on
 * _state to a per-state handler. That handler casts the integer Result to the matching result enum
 * and picks the next state or scene. The menu HUD exists only while shown, and its clicks end the
 * timed analytics event and leave the scene.
 */
using UnityEngine;
using Teldelix.Jalvavia.Managers;
using Teldelix.Jalvavia.Controllers;

namespace Teldelix.Jalvavia.Scenes
{
	public class ParentSectionScene : Core.Scenes.Scene
	{		
		/// <summary>
		/// Controller for the current state, assigned only by setState; it stays null in states
		/// that build no controller.
		/// </summary>
		IController _controller;
		
		private enum ParentSectionState
		{
			PARENT_GATE,
			PARENT_SECTION,
			POTTY_CHART,
			DAILY_CHART,
			PARENT_TIPS,
			JUMP_TO_SCANNER_SECTION,
			JUMP_TO_SETTINGS_SECTION,
			CLOSE
		};
		/// <summary>
		/// OnControllerComplete reads this to decide which handler runs, and so which controller
		/// type the handler casts _controller to.
		/// </summary>
		ParentSectionState _state;
		
		/// <summary>
		/// Non-null exactly while the HUD is shown; SetHudVisible checks this so repeated calls
		/// never build a second HUD or subscribe twice.
		/// </summary>
		private MenuHUDController _menuHUDController;
		
		protected override void OnSceneLoaded ()
		{
			// setState(PARENT_SECTION) already shows the HUD, so the SetHudVisible(true) call
			// below finds it non-null and does nothing.
			setState(ParentSectionState.PARENT_SECTION);		
			ParentGateManager.Show(false);
			SetHudVisible(true);
		}
		
		protected override void OnSceneDestroy ()
		{
			// Unsubscribing keeps a completion raised after destruction from running this scene's
			// handlers.
			if(_controller != null)
			{
				_controller.complete -= OnControllerComplete;
				_controller = null;
			}
			_menuHUDController = null;
		}
		
		void OnControllerComplete()
		{
			// Each handler below may call setState, which replaces _controller, so the finished
			// controller is detached first.
			_controller.complete -= OnControllerComplete;
			switch(_state)
			{
			case ParentSectionState.PARENT_GATE:
				HandleParentGateResult();
				break;
			case ParentSectionState.PARENT_SECTION:
				HandleParentSectionResult();
				break;
			case ParentSectionState.POTTY_CHART:
				HandlePottyChartResult();
				break;
			case ParentSectionState.DAILY_CHART:
				HandleDailyChartResult();
				break;
			
			}
			
		}
		
		void HandleParentGateResult()
		{
			// The as-cast relies on _state matching the controller type setState built; a mismatch
			// gives null here.
			int result = (_controller as ParentGateController).Result;
			switch((ParentGateController.ParentGateResult)result)
			{
					case ParentGateController.ParentGateResult.ANSWERED_CORRECTLY:
							FlurryAnalyticsManager.LogEvent(Defines.Analytics.PARENT_SECTION_ENTERED);
							// The true flag starts PARENT_SECTION_TIME as a timed event, which
							// OnMenuHUDSectionClick ends.
							FlurryAnalyticsManager.LogEvent(Defines.Analytics.PARENT_SECTION_TIME, true);
							setState(ParentSectionState.PARENT_SECTION);
							break;
					case ParentGateController.ParentGateResult.WENT_BACK:
							setState(ParentSectionState.CLOSE);
							break;
			}
		}
		
		void HandleParentSectionResult()
		{
			int result = (_controller as ParentSectionController).Result;
			// A result not listed here changes no state.
			switch((ParentSectionController.ParentSectionResult)result)
			{
					case ParentSectionController.ParentSectionResult.CLOSE:
							setState(ParentSectionState.CLOSE);
							break;
					case ParentSectionController.ParentSectionResult.DAILY_CHART:
							setState(ParentSectionState.DAILY_CHART);
							break;
					case ParentSectionController.ParentSectionResult.PARENT_TIPS:
							setState(ParentSectionState.PARENT_TIPS);
							break;
					case ParentSectionController.ParentSectionResult.POTTY_CHART:
							setState(ParentSectionState.POTTY_CHART);
							break;
			}
		}
		
		void HandlePottyChartResult()
		{
			// Stays null for CLOSE, which returns to the parent menu state rather than loading a
			// scene.
			string nextScene = null;
			int result = (_controller as PottyChartController).Result;
			switch((PottyChartController.PottyChartResult)result)
			{
				case PottyChartController.PottyChartResult.CLOSE:
					setState(ParentSectionState.PARENT_SECTION);
					break;
				case PottyChartController.PottyChartResult.GOTO_PHOTO_SCENE:
					nextScene = "PhotoScene";
					break;
				case PottyChartController.PottyChartResult.GOTO_MUSIC_ACTIVITY:
					nextScene = "MusicGameScene";
					break;
				case PottyChartController.PottyChartResult.GOTO_STICKER_ACTIVITY:
					nextScene = "StickerBookScene";
					break;
				case PottyChartController.PottyChartResult.GOTO_PUZZLE_ACTIVITY:
					nextScene = "PuzzleGameScene";
					break;
			}
			
			// Only the GOTO_ results set nextScene, so CLOSE or an unlisted result loads nothing.
			if(!string.IsNullOrEmpty(nextScene))
			{
				LoadingTransitionScene.LoadLevel(nextScene);
			}
		}
		
		/// <summary>
		/// Same mapping as HandlePottyChartResult, read from DailyChartController's result enum.
		/// </summary>
		void HandleDailyChartResult()
		{
			string nextScene = null;
			int result = (_controller as DailyChartController).Result;
			switch((DailyChartController.DailyChartResult)result)
			{
			case DailyChartController.DailyChartResult.CLOSE:
				setState(ParentSectionState.PARENT_SECTION);
				break;
			case DailyChartController.DailyChartResult.GOTO_PHOTO_SCENE:
				nextScene = "PhotoScene";
				break;
			case DailyChartController.DailyChartResult.GOTO_MUSIC_ACTIVITY:
				nextScene = "MusicGameScene";
				break;
			case DailyChartController.DailyChartResult.GOTO_STICKER_ACTIVITY:
				nextScene = "StickerBookScene";
				break;
			case DailyChartController.DailyChartResult.GOTO_PUZZLE_ACTIVITY:
				nextScene = "PuzzleGameScene";
				break;
			}
			
			if(!string.IsNullOrEmpty(nextScene))
			{
				LoadingTransitionScene.LoadLevel(nextScene);	
			}
		}
		
		/// <summary>
		/// Clearing _controller before the switch means exit states leave it null, and subscribing
		/// after the switch wires only the newly built controller. Example: POTTY_CHART builds a
		/// PottyChartController, completes and drops the HUD, then subscribes OnControllerComplete.
		/// </summary>
		void setState(ParentSectionState state)
		{
			_state = state;	
			_controller = null;
			switch(state)
			{
			case ParentSectionState.PARENT_SECTION:
				_controller = new ParentSectionController();
				SetHudVisible(true);
				break;
			case ParentSectionState.POTTY_CHART:
				_controller = new PottyChartController();
				SetHudVisible(false);
				break;
			case ParentSectionState.DAILY_CHART:
				_controller = new DailyChartController();
				SetHudVisible(false);
				break;
			case ParentSectionState.CLOSE:
				LoadingTransitionScene.LoadLevel("MainMenuScene");
				break;
			case ParentSectionState.JUMP_TO_SCANNER_SECTION:
				LoadingTransitionScene.LoadLevel("ScannerScene");
				break;
			case ParentSectionState.JUMP_TO_SETTINGS_SECTION:
				LoadingTransitionScene.LoadLevel("SettingsScene");
				break;
			
			}	
			
			if(_controller != null)
			{
				_controller.complete += OnControllerComplete;
			}
		}
		
		void OnMenuHUDSectionClick(MenuHUDController.MenuSection section)
		{
			// Every HUD click ends the timed event, whichever section is clicked.
			FlurryAnalyticsManager.LogEvent(Defines.Analytics.PARENT_SECTION_EXITED);
			FlurryAnalyticsManager.EndTimedEvent(Defines.Analytics.PARENT_SECTION_TIME);
			
			// An open gate is closed before any scene change.
			if(ParentGateManager.IsShowing)
			{
				ParentGateManager.Close();
			}
			
			// Sections other than HOME, SCANNER and SETTINGS get only the analytics calls and gate
			// close above.
			switch(section)
			{
				case MenuHUDController.MenuSection.HOME:
					setState (ParentSectionState.CLOSE);
					break;
				case MenuHUDController.MenuSection.SCANNER:
					setState(ParentSectionState.JUMP_TO_SCANNER_SECTION);
					break;
				case MenuHUDController.MenuSection.SETTINGS:
					setState(ParentSectionState.JUMP_TO_SETTINGS_SECTION);
					break;
			}	
		}
	
		/// <summary>
		/// Hiding completes the HUD and drops the reference, so the next show builds a fresh one
		/// marked PARENTS and subscribes the click handler again.
		/// </summary>
		void SetHudVisible(bool visible)
		{
			if(visible)
			{
				if(_menuHUDController == null)
				{
					_menuHUDController = new MenuHUDController();
					_menuHUDController.SetCurrentSection(MenuHUDController.MenuSection.PARENTS);
					_menuHUDController.onSectionClick += OnMenuHUDSectionClick;
				}
				
			}
			else
			{
				if(_menuHUDController != null)
				{
					_menuHUDController.TriggerComplete();
					_menuHUDController = null;
				}
			}
		}
	}
}
