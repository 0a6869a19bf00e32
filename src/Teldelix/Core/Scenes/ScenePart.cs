/*
 * Sends a part that was opened on its own to the right scene. When no global instance exists at
 * awake, it loads its configured scene or its test scene, whichever one alone is set, unless that
 * scene is already the loaded one.
 */
using UnityEngine;


namespace Teldelix.Core.Scenes
{
	public class ScenePart : GameObjectsController
	{
		[SerializeField]
		private string _sceneName = string.Empty;
		[SerializeField]
		private string _testSceneName = string.Empty;

		public string SceneName { get { return _sceneName; } }
		public string TestSceneName { get { return _testSceneName; } }

		protected override void OnBehaviourAwake()
		{
			base.OnBehaviourAwake();

			Initialize();
		}

		protected virtual void Initialize()
		{
			// part is loaded and the scene is null, meaing the scene was not loaded first, it was called from a level builder
			// Reload the selected scene...
			if (Global.instance == null)
			{
				bool hasSceneName = !string.IsNullOrEmpty(_sceneName);
				bool hasTestSceneName = !string.IsNullOrEmpty(_testSceneName);
				string currentSceneName = Application.loadedLevelName;
				string nextSceneName = null;

				// Only one of the two names may be set; with both or neither, nothing is loaded.
				// Only the main-scene path first destroys this object's hierarchy.
				if (hasSceneName == true && hasTestSceneName == false && currentSceneName.Equals(_sceneName) == false)
				{
					DestroyEverything();
					nextSceneName = _sceneName;
				}
				else if (hasSceneName == false && hasTestSceneName == true && currentSceneName.Equals(_testSceneName) == false) 
				{
					nextSceneName = _testSceneName;
				}

				if (string.IsNullOrEmpty(nextSceneName) == false)
				{
					Global.OnSceneChange();
					Application.LoadLevelAsync(nextSceneName);
				}
			}
		}

		protected virtual void DestroyEverything()
		{
			// The array includes this object's own transform, and destroying a parent also
			// destroys its children. Later entries may therefore already compare equal to null
			// through Unity's overloaded equality, and the same holds for this at the end.
			Transform[] transforms = GetComponentsInChildren<Transform>();
			for (int i = 0; i < transforms.Length; i++)
			{
				if (transforms[i] != null)
				{
					DestroyImmediate(transforms[i].gameObject);
				}
			}

			if (this != null)
			{
				DestroyImmediate(gameObject);
			}
		}
	}
}
