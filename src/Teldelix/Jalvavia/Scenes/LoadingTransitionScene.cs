/*
 * Routes a scene change through an intermediate scene named LoadingTransitionScene. Either
 * LoadLevel overload keeps the target in static fields, creates a new LoadingTransitionController
 * and loads the transition scene, and that scene then loads the target. A name takes precedence
 * over an index, and each overload clears the other so an earlier target is not reused.
 */
namespace Teldelix.Jalvavia.Scenes
{
	using UnityEngine;
	using Core.Scenes;
	using Controllers;

	public class LoadingTransitionScene : Scene
	{
		private const string TRANSITION_SCENE_NAME = "LoadingTransitionScene";

		private static LoadingTransitionController _loadingTransitionController;
		private static string sceneName;
		private static int sceneIndex = -1;

		public static void LoadLevel(string sceneName)
		{
			_loadingTransitionController = new LoadingTransitionController();
			LoadingTransitionScene.sceneName = sceneName;
			LoadingTransitionScene.sceneIndex = -1;
			Application.LoadLevel(TRANSITION_SCENE_NAME);
		}

		public static void LoadLevel(int sceneIndex)
		{
			_loadingTransitionController = new LoadingTransitionController();
			sceneName = null;
			LoadingTransitionScene.sceneIndex = sceneIndex;
			Application.LoadLevel(TRANSITION_SCENE_NAME);
		}

		protected override void OnSceneLoaded()
		{
			LoadNextScene();
		}

		protected override void OnSceneDestroy()
		{
			// Disposes the controller created by LoadLevel when the transition scene is torn down.
			_loadingTransitionController.Dispose();
			_loadingTransitionController = null;
		}

		private void LoadNextScene()
		{
			if(sceneName != null)
			{
				Application.LoadLevel(sceneName);
			}
			else if(sceneIndex != -1)
			{
				Application.LoadLevel(sceneIndex);
			}
		}
	}
}
