using UnityEngine;


namespace Teldelix.Core
{
	public static class GameObjectExtensions
	{
		/// <summary>
		/// Instantiates the source under the parent with the given name, resetting the chosen
		/// local values, as BaseBehaviour.CreateChildObject does.
		/// </summary>
		public static GameObject InstantiateChildGameObject(this GameObject source, Transform parent, string name, bool resetPosition, bool resetRotation, bool resetScale)
		{
			GameObject child = (GameObject)Object.Instantiate(source);
			child.name = string.IsNullOrEmpty(name) ? source.name : name;
			Transform childTransform = child.transform;
			childTransform.parent = parent;

			if (resetPosition)
				childTransform.localPosition = Vector3.zero;
			if (resetRotation)
				childTransform.localRotation = Quaternion.identity;
			if (resetScale)
				childTransform.localScale = Vector3.one;

			return child;
		}
	}
}
