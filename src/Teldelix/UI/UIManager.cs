using UnityEngine;

namespace Teldelix.UI
{
	public static class UIManager
	{
		private const string VIEW_MANAGER_TAG = "ViewManager";

		/// <summary>
		/// Creates the NGUI root that views are shown under: a UIRoot tagged "ViewManager" with
		/// the given scaling and height, a UICamera child drawing the given layer at the given
		/// depth, and the ViewManager. Once a root exists, later calls do nothing.
		/// </summary>
		public static void InitializeViewManagerUI(bool use3D, int layer, int cameraDepth, bool persistent, UIRoot.Scaling scalingStyle, int manualHeight)
		{
			if (GameObject.FindWithTag(VIEW_MANAGER_TAG) != null)
				return;

			GameObject root = new GameObject("UI Root");
			// The tag and the camera must be in place before ViewManager wakes up and looks them up.
			root.tag = VIEW_MANAGER_TAG;
			root.layer = layer;
			if (persistent)
				Object.DontDestroyOnLoad(root);

			UIRoot uiRoot = root.AddComponent<UIRoot>();
			uiRoot.scalingStyle = scalingStyle;
			uiRoot.manualHeight = manualHeight;

			GameObject cameraObject = new GameObject("Camera");
			cameraObject.layer = layer;
			cameraObject.transform.parent = root.transform;
			Camera camera = cameraObject.AddComponent<Camera>();
			camera.orthographic = !use3D;
			camera.orthographicSize = 1f;
			// As NGUI sets up its UI camera: the near plane behind the UI, so rays from it hit the widgets' colliders.
			camera.nearClipPlane = -10f;
			camera.depth = cameraDepth;
			camera.cullingMask = 1 << layer;
			cameraObject.AddComponent<UICamera>();

			root.AddComponent<ViewManager>();
		}
	}
}
