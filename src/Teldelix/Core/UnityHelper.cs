using UnityEngine;


namespace Teldelix.Core
{
	public static class UnityHelper
	{
		/// <summary>
		/// The component of the first object carrying the tag, or null when there is none.
		/// </summary>
		public static T FindComponentWithTag<T>(string tag) where T : Component
		{
			GameObject taggedObject = GameObject.FindWithTag(tag);
			return taggedObject != null ? taggedObject.GetComponent<T>() : null;
		}

		/// <summary>
		/// The camera on the object or on the nearest of its parents.
		/// </summary>
		public static Camera FindCameraUpTree(GameObject gameObject)
		{
			return BaseBehaviour.FindFirstComponentInParents<Camera>(gameObject);
		}
	}
}
