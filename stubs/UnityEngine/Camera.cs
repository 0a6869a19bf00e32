// Stand-in for the Unity engine's Camera: orthographic and perspective mapping between screen, viewport and world; nothing is rendered.
using System;
using System.Linq;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		/// <summary>The viewport rectangle, 0..1 of the screen.</summary>
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);

		public Rect pixelRect
		{
			get { Rect r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); }
			set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
		}
		public float aspect { get { Rect p = pixelRect; return p.height > 0 ? p.width / p.height : 1f; } }

		/// <summary>The first enabled camera tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.SceneObjects())
					if (go.activeInHierarchy && go.tag == "MainCamera")
						foreach (Component c in go._components)
							if (c is Camera cam && cam.isActiveAndEnabled) return cam;
				return null;
			}
		}
		/// <summary>The last camera to render in a frame: the enabled camera of greatest depth.</summary>
		public static Camera current { get { return allCameras.OrderBy(c => c.depth).LastOrDefault(); } }
		public static Camera[] allCameras { get { return FindObjectsOfType<Camera>().Where(c => c.isActiveAndEnabled).ToArray(); } }

		// camera space: x right, y up, z forward along the view; a camera's scale does not count
		Vector3 CameraToWorld(Vector3 p) { return transform.position + transform.rotation * p; }
		Vector3 WorldToCamera(Vector3 p) { return Quaternion.Inverse(transform.rotation) * (p - transform.position); }
		float HalfHeightAt(float z) { return orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2) * z; }

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float h = HalfHeightAt(v.z);
			return CameraToWorld(new Vector3((v.x * 2 - 1) * h * aspect, (v.y * 2 - 1) * h, v.z));
		}
		public Vector3 WorldToViewportPoint(Vector3 w)
		{
			Vector3 c = WorldToCamera(w);
			float h = HalfHeightAt(c.z);
			if (h == 0) return new Vector3(0.5f, 0.5f, c.z);
			return new Vector3(c.x / (h * aspect) * 0.5f + 0.5f, c.y / h * 0.5f + 0.5f, c.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 s) { Rect p = pixelRect; return new Vector3((s.x - p.x) / p.width, (s.y - p.y) / p.height, s.z); }
		public Vector3 ViewportToScreenPoint(Vector3 v) { Rect p = pixelRect; return new Vector3(p.x + v.x * p.width, p.y + v.y * p.height, v.z); }
		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }
		public Vector3 WorldToScreenPoint(Vector3 w) { return ViewportToScreenPoint(WorldToViewportPoint(w)); }

		/// <summary>A ray from the near plane through the point, along the view (orthographic) or away from the eye (perspective).</summary>
		public Ray ViewportPointToRay(Vector3 v)
		{
			Vector3 origin = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			Vector3 dir = orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
			return new Ray(origin, dir);
		}
		public Ray ScreenPointToRay(Vector3 s) { return ViewportPointToRay(ScreenToViewportPoint(s)); }
	}
}
