/*
 * Hosts one ScannerController created on load. On completion the scene logs exit analytics tagged
 * with scan success or failure, then maps the scanner's result to a scene name and loads it.
 * Destruction unsubscribes and disposes the controller, and stops the camera coroutine if one was
 * started.
 */
using UnityEngine;

using Teldelix.Jalvavia.Managers;
using Teldelix.Jalvavia.Controllers;

using Teldelix.Jalvavia.Defines;

using System.Collections.Generic;

namespace Teldelix.Jalvavia.Scenes
{
	public class ScannerScene : Core.Scenes.Scene
	{	
		[SerializeField] GameObject		_arCamera;
		ScannerController _scannerController;
		
		/// <summary>
		/// Stopped in OnSceneDestroy only when non-null.
		/// </summary>
		Coroutine _enableCameraCoroutine;
		
		protected override void OnSceneLoaded ()
		{	
			_scannerController = new ScannerController();			
			_scannerController.complete += OnScannerControllerComplete;
		}
		
		protected override void OnSceneDestroy ()
		{
			// Leaving the scene by any way (the gate's top bar too) ends the scanner and its view.
			_scannerController.complete -= OnScannerControllerComplete;
			_scannerController.Dispose();
			_scannerController = null;
			if(_enableCameraCoroutine != null)
			{
				StopCoroutine(_enableCameraCoroutine);
			}				
		}
		
		void OnScannerControllerComplete ()
		{			
			FlurryAnalyticsManager.LogEvent(Analytics.PRODUCT_SCAN_EXITED);
			
			// SuccessfullyScanned picks SCAN_SUCCESS or SCAN_FAILURE. The first argument is empty
			// here, where PhotoScene passes the license name.
			Dictionary<string, string> parameters = Analytics.CreateParamDictionary(string.Empty, _scannerController.SuccessfullyScanned ? ScannerController.SCAN_SUCCESS : ScannerController.SCAN_FAILURE);
			FlurryAnalyticsManager.EndTimedEvent(Analytics.PRODUCT_SCAN_TIME, parameters);
			
			// OnSceneDestroy removes this handler again; removing an absent handler from a C#
			// event does nothing.
			_scannerController.complete -= OnScannerControllerComplete;
			// The empty default means an unlisted result loads no scene.
			string nextScene = string.Empty;
			
			switch((ScannerController.ScannerResult)_scannerController.Result)
			{
			case ScannerController.ScannerResult.GOTO_MAIN_MENU:
				nextScene = "MainMenuScene";
				break;
			case ScannerController.ScannerResult.GOTO_PHOTO_SCENE:
				nextScene = "PhotoScene";
				break;
			case ScannerController.ScannerResult.GOTO_MUSIC_ACTIVITY:
				nextScene = "MusicGameScene";
				break;
			case ScannerController.ScannerResult.GOTO_STICKER_ACTIVITY:
				nextScene = "StickerBookScene";
				break;
			case ScannerController.ScannerResult.GOTO_PUZZLE_ACTIVITY:
				nextScene = "PuzzleGameScene";
				break;
			}
			
			if(!string.IsNullOrEmpty(nextScene))
			{
				LoadingTransitionScene.LoadLevel(nextScene);
			}			
		}
	}
}
