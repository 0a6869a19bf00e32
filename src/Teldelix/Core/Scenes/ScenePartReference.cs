/*
 * Describes one part for Scene, set in the inspector: the scene to load additively, its share of
 * the progress ratio, and whether it is loaded. Skipped parts still add their weight.
 */
using System;

using UnityEngine;


namespace Teldelix.Core.Scenes
{
	[Serializable]
	public struct ScenePartReference
	{
		[SerializeField]
		private string _sceneName;
		[SerializeField]
		private float _loadWeight;
		[SerializeField]
		private bool _isActive;

		public ScenePartReference(string sceneName, float loadWeight, bool isActive)
		{
			_sceneName = sceneName;
			_loadWeight = loadWeight;
			_isActive = isActive;
		}

		public string SceneName { get { return _sceneName; } }
		public float LoadWeight { get { return _loadWeight; } }
		public bool IsActive { get { return _isActive; } }
	}
}
