/*
 * Shows the settings screen. It caches a voice clip, builds a menu HUD marked SETTINGS with a text
 * label, and enters SETTINGS_SECTION. That state creates a SettingsController and plays the voice
 * clip. Controller completion dispatches on _state, and a CLOSE result returns to the main menu.
 * HUD clicks load other scenes directly.
 */
using UnityEngine;

using Teldelix.Jalvavia.Managers;
using Teldelix.Jalvavia.Controllers;
using Teldelix.Jalvavia.Audio;

using Teldelix.Jalvavia.Defines;

namespace Teldelix.Jalvavia.Scenes
{
	public class SettingsScene : Core.Scenes.Scene
	{	
		IController _controller;
			
		private enum SettingsSectionState
		{
			PARENT_GATE,
			SETTINGS_SECTION,
			JUMP_TO_SETTINGS_SECTION,
			CLOSE
		};
		SettingsSectionState _state;
		
		protected override void OnSceneLoaded ()
		{
			AudioController.instance.CacheAudioClip(AudioClips.VO_SETTINGS, AudioClips.VO_SETTINGS, "VOICE");
			
			// The HUD is not stored in a field; only its onSectionClick subscription ties it to
			// this scene.
			MenuHUDController menuController = new MenuHUDController();
			menuController.SetCurrentSection(MenuHUDController.MenuSection.SETTINGS);
			menuController.onSectionClick += OnMenuHUDSectionClick;
			menuController.SetLogoVisible(false);
			menuController.SetLabelVisible(true);
			menuController.SetLabelText("Settings");
			
			setState(SettingsSectionState.SETTINGS_SECTION);			
			ParentGateManager.Show(false);	
			
		}
		
		protected override void OnSceneDestroy ()
		{
			// The voice clip is unloaded in every state; a controller is held only in the
			// SETTINGS_SECTION state.
			AudioController.instance.UnloadCachedAudioClip(AudioClips.VO_SETTINGS);
			if(_controller != null)
			{
				_controller.complete -= OnControllerComplete;
				// The controller is finished only after unsubscribing, so its completion cannot
				// call back into the scene being destroyed.
				_controller.TriggerComplete();
				_controller = null;
			}
		}
		
		void OnControllerComplete ()
		{
			// Detached before dispatch, because the handlers may call setState and replace
			// _controller.
			_controller.complete -= OnControllerComplete;
			switch(_state)
			{
			case SettingsSectionState.PARENT_GATE:
				HandleParentGateResult();
				break;
			case SettingsSectionState.SETTINGS_SECTION:
				HandleParentSectionResult();
				break;	
			}
		}
		
		void HandleParentGateResult ()
		{
			int result = (_controller as ParentGateController).Result;
			switch((ParentGateController.ParentGateResult)result)
			{
					case ParentGateController.ParentGateResult.ANSWERED_CORRECTLY:
							setState(SettingsSectionState.SETTINGS_SECTION);
							break;
					case ParentGateController.ParentGateResult.WENT_BACK:
							setState(SettingsSectionState.CLOSE);
							break;
			}
		}
		
		void HandleParentSectionResult ()
		{
			int result = (_controller as SettingsController).Result;
			// The int Result is compared with ParentSectionResult.CLOSE; any other value changes
			// nothing.
			switch((ParentSectionController.ParentSectionResult)result)
			{
					case ParentSectionController.ParentSectionResult.CLOSE:
							setState(SettingsSectionState.CLOSE);
							break;
			}
		}
		
		void setState (SettingsSectionState state)
		{
			_state = state;
			// Cleared first so CLOSE and JUMP_TO_SETTINGS_SECTION leave no controller subscribed.
			_controller = null;
			
			switch(state)
			{
			case SettingsSectionState.SETTINGS_SECTION:
				_controller = new SettingsController();
				// The voice clip plays each time this state is entered, including after a correct
				// gate answer.
				AudioController.instance.Play(AudioClips.VO_SETTINGS, "VOICE");
				break;
			case SettingsSectionState.CLOSE:
				LoadingTransitionScene.LoadLevel("MainMenuScene");
				break;
			case SettingsSectionState.JUMP_TO_SETTINGS_SECTION:
				LoadingTransitionScene.LoadLevel("SettingsScene");
				break;
			
			}	
			
			if(_controller != null)
			{
				_controller.complete += OnControllerComplete;
			}
			
		}
		
		
		void OnMenuHUDSectionClick (MenuHUDController.MenuSection section)
		{
			// An open gate is closed before any scene load.
			if(ParentGateManager.IsShowing)
			{
				ParentGateManager.Close();
			}
			// A SETTINGS click matches no case and does nothing.
			switch(section)
			{
				case MenuHUDController.MenuSection.HOME:
					LoadingTransitionScene.LoadLevel("MainMenuScene");
					break;
				case MenuHUDController.MenuSection.SCANNER:
					LoadingTransitionScene.LoadLevel("ScannerScene");
					break;
				case MenuHUDController.MenuSection.PARENTS:
					LoadingTransitionScene.LoadLevel("ParentSectionScene");
					break;
			}	
		}
	}
}
