/*
 * Shows a parent gate through one ParentGateController at a time, with an optional
 * MenuHUDController, and reports the gate's outcome through the static Complete event as a success
 * flag. Show wires both controllers to private handlers. The gate handler ends the HUD, clears
 * IsShowing and drops the controller. A HUD section click loads that section's scene and then
 * closes the gate with a went-back result.
 */
using UnityEngine;
using System;
using Teldelix.Jalvavia.Controllers;
using Teldelix.Jalvavia.Scenes;
using Teldelix.Core;

namespace Teldelix.Jalvavia.Managers
{
	public static class ParentGateManager
	{
		// Events
		public static event Action<bool> Complete;

		// Fields
		private static ParentGateController _controller = null;
		private static MenuHUDController _hudController;
		public static bool IsShowing;

		public static void Show(bool showHUD = false)
		{
			// Replaces any earlier controller, which no longer reports to this manager.
			if (_controller != null)
				_controller.complete -= OnControllerComplete;
			_controller = new ParentGateController();
			_controller.complete += OnControllerComplete;

			if (showHUD)
			{
				_hudController = new MenuHUDController();
				_hudController.onSectionClick += OnHudComplete;
			}

			IsShowing = true;
		}

		public static void Close()
		{
			if (_controller != null)
				_controller.TriggerComplete((int)ParentGateController.ParentGateResult.WENT_BACK);

			if (_hudController != null)
				_hudController.TriggerComplete();
		}

		public static void SetHudSection(MenuHUDController.MenuSection section)
		{
			if (_hudController != null)
				_hudController.SetCurrentSection(section);
		}

		private static void OnControllerComplete()
		{
			if (_hudController != null)
				_hudController.TriggerComplete();
			
			IsShowing = false;
			bool isSuccess = false;
			_controller.complete -= OnControllerComplete;

			// Only ANSWERED_CORRECTLY counts as success, so the WENT_BACK result sent by Close
			// reports false.
			if (_controller.Result == (int)ParentGateController.ParentGateResult.ANSWERED_CORRECTLY)
				isSuccess = true;

			// Cleared before Complete is raised, so a handler that calls Show again keeps its new
			// controller.
			_controller = null;

			if (Complete != null)
				Complete(isSuccess);
		}

		private static void OnHudComplete(MenuHUDController.MenuSection section)
		{
			_hudController.onSectionClick -= OnHudComplete;

			// Sections not listed here load no scene but still close the gate.
			switch (section)
			{
				case MenuHUDController.MenuSection.HOME:
					LoadingTransitionScene.LoadLevel("MainMenuScene");
					break;
				case MenuHUDController.MenuSection.PARENTS:
					LoadingTransitionScene.LoadLevel("ParentSectionScene");
					break;
				case MenuHUDController.MenuSection.SETTINGS:
					LoadingTransitionScene.LoadLevel("SettingsScene");
					break;
				case MenuHUDController.MenuSection.SCANNER:
					LoadingTransitionScene.LoadLevel("ScannerScene");
					break;
			}

			// "Close" all the gates
			_hudController = null;
			Close();
		}
	}
}
