// Stand-in for the UI library's UICamera: turns touches (as the host sets them on Input)
// into messages sent with SendMessage to the object under the pointer: OnPress(bool), OnClick,
// OnDragStart, OnDrag(Vector2 screen delta), OnDrop(GameObject dragged) to the object under the
// pointer at release, and OnDragEnd. The object under the pointer is the hit collider below the UI
// camera's root with the highest depth (panel depth, then widget depth), then the nearest.
// Stand-in only: Tap(target) and Drag(item, target) deliver the same message sequences at once.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>One pointer: a finger. Positions are in screen pixels.</summary>
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 lastPos;
		public Vector2 delta;
		public Vector2 totalDelta;
		/// <summary>The object under the pointer.</summary>
		public GameObject current;
		/// <summary>The object the pointer went down on.</summary>
		public GameObject pressed;
		/// <summary>The object being dragged; a drag handler may replace it (for example with a copy).</summary>
		public GameObject dragged;
		public bool dragStarted;
	}

	public static List<UICamera> list = new List<UICamera>();
	public static GameObject hoveredObject;
	public static MouseOrTouch currentTouch;
	public static Ray currentRay;
	public static Vector2 lastTouchPosition;
	public static Camera currentCamera;

	/// <summary>How far in pixels a pressed pointer moves before a drag starts.</summary>
	public float touchDragThreshold = 40f;

	private const int DragSteps = 5;

	private static readonly Dictionary<int, MouseOrTouch> mTouches = new Dictionary<int, MouseOrTouch>();

	public Camera cachedCamera
	{
		get { return GetComponent<Camera>(); }
	}

	protected virtual void OnEnable()
	{
		if (!list.Contains(this)) list.Add(this);
	}

	protected virtual void OnDisable()
	{
		list.Remove(this);
	}

	protected virtual void Update()
	{
		// One UI camera handles the input for all of them.
		if (First() != this) return;

		if (Input.touchCount > 0 || mTouches.Count > 0) ProcessTouches();
	}

	#region Device input

	private void ProcessTouches()
	{
		HashSet<int> seen = new HashSet<int>();
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			seen.Add(touch.fingerId);
			bool ending = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
			MouseOrTouch mt;
			if (!mTouches.TryGetValue(touch.fingerId, out mt))
			{
				// A touch first seen as ended is a quick tap: it goes down and up in this frame.
				mt = new MouseOrTouch();
				mTouches[touch.fingerId] = mt;
				Press(mt, touch.position);
			}
			else
			{
				Move(mt, touch.position, touchDragThreshold);
			}

			if (ending)
			{
				Release(mt);
				mTouches.Remove(touch.fingerId);
			}
		}

		foreach (int id in new List<int>(mTouches.Keys))
		{
			if (seen.Contains(id)) continue;
			Release(mTouches[id]);
			mTouches.Remove(id);
		}
	}

	private static void Press(MouseOrTouch mt, Vector2 pos)
	{
		mt.pos = mt.lastPos = pos;
		mt.delta = mt.totalDelta = Vector2.zero;
		mt.dragStarted = false;
		mt.dragged = null;
		SetPointer(mt, null);
		mt.pressed = mt.current;
		Notify(mt.pressed, "OnPress", true);
		currentTouch = null;
	}

	private static void Move(MouseOrTouch mt, Vector2 pos, float threshold)
	{
		mt.lastPos = mt.pos;
		mt.delta = pos - mt.pos;
		mt.pos = pos;
		mt.totalDelta += mt.delta;
		SetPointer(mt, mt.dragged);

		if (mt.pressed != null)
		{
			if (!mt.dragStarted && mt.totalDelta.magnitude > threshold)
			{
				mt.dragStarted = true;
				mt.dragged = mt.pressed;
				Notify(mt.dragged, "OnDragStart", null);
				// The first drag message carries the whole way moved so far, so the dragged object keeps up.
				Notify(mt.dragged, "OnDrag", mt.totalDelta);
			}
			else if (mt.dragStarted && mt.delta != Vector2.zero)
			{
				Notify(mt.dragged, "OnDrag", mt.delta);
			}
		}
		currentTouch = null;
	}

	private static void Release(MouseOrTouch mt)
	{
		SetPointer(mt, mt.dragged);
		Finish(mt);
	}

	#endregion

	#region Stand-in input for the host and tests

	/// <summary>
	/// Taps the object as a finger would: OnPress(true), OnPress(false) and OnClick, with the pointer
	/// at the object's position on screen.
	/// </summary>
	public static void Tap(GameObject target)
	{
		if (target == null) return;
		UICamera cam = CameraFor(target);
		MouseOrTouch mt = new MouseOrTouch();
		Vector2 pos = ToScreen(cam, target.transform.position);
		mt.pos = mt.lastPos = pos;
		SetPointer(mt, cam, target);
		mt.pressed = target;
		Notify(target, "OnPress", true);
		SetPointer(mt, cam, target);
		Finish(mt);
	}

	/// <summary>
	/// Drags the item onto the target as a finger would: OnPress(true) and OnDragStart on the item, a few
	/// OnDrag moves in screen space from the item's position to the target's, then OnDrop(dragged) on the
	/// target, OnDragEnd on the dragged object and OnPress(false) on the pressed one.
	/// </summary>
	public static void Drag(GameObject item, GameObject target)
	{
		if (item == null || target == null) return;
		UICamera cam = CameraFor(item);
		MouseOrTouch mt = new MouseOrTouch();
		Vector2 from = ToScreen(cam, item.transform.position);
		Vector2 to = ToScreen(cam, target.transform.position);

		mt.pos = mt.lastPos = from;
		SetPointer(mt, cam, item);
		mt.pressed = item;
		Notify(item, "OnPress", true);

		SetPointer(mt, cam, item);
		mt.dragStarted = true;
		mt.dragged = item;
		Notify(mt.dragged, "OnDragStart", null);

		for (int i = 1; i <= DragSteps; i++)
		{
			Vector2 p = Vector2.Lerp(from, to, i / (float)DragSteps);
			mt.lastPos = mt.pos;
			mt.delta = p - mt.pos;
			mt.pos = p;
			mt.totalDelta += mt.delta;
			SetPointer(mt, cam, i == DragSteps ? target : Raycast(cam, p, mt.dragged));
			Notify(mt.dragged, "OnDrag", mt.delta);
		}

		SetPointer(mt, cam, target);
		Finish(mt);
	}

	#endregion

	/// <summary>Release: the drop and drag end when dragging, then OnPress(false), then OnClick when the pointer is still on the pressed object.</summary>
	private static void Finish(MouseOrTouch mt)
	{
		currentTouch = mt;
		if (mt.dragStarted)
		{
			if (mt.current != null) Notify(mt.current, "OnDrop", mt.dragged);
			Notify(mt.dragged, "OnDragEnd", null);
		}
		if (mt.pressed != null)
		{
			GameObject pressed = mt.pressed;
			Notify(pressed, "OnPress", false);
			if (!mt.dragStarted && mt.current == pressed) Notify(pressed, "OnClick", null);
		}
		mt.pressed = null;
		mt.dragged = null;
		mt.dragStarted = false;
		currentTouch = null;
	}

	/// <summary>Makes the pointer current and finds what is under it (ignoring the dragged object).</summary>
	private static void SetPointer(MouseOrTouch mt, GameObject ignore)
	{
		UICamera cam = First();
		SetPointer(mt, cam, Raycast(cam, mt.pos, ignore));
	}

	private static void SetPointer(MouseOrTouch mt, UICamera cam, GameObject under)
	{
		currentTouch = mt;
		currentCamera = cam != null ? cam.cachedCamera : null;
		lastTouchPosition = mt.pos;
		currentRay = ScreenRay(cam, mt.pos);
		mt.current = under;
		hoveredObject = under;
	}

	private static void Notify(GameObject go, string message, object arg)
	{
		if (go == null || !go.activeInHierarchy) return;
		if (arg == null) go.SendMessage(message, SendMessageOptions.DontRequireReceiver);
		else go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
	}

	private static UICamera First()
	{
		list.RemoveAll(c => c == null);
		foreach (UICamera cam in list)
		{
			if (cam.enabled && cam.gameObject.activeInHierarchy) return cam;
		}
		return null;
	}

	/// <summary>The UI camera whose hierarchy holds the object, else the first one.</summary>
	private static UICamera CameraFor(GameObject go)
	{
		list.RemoveAll(c => c == null);
		foreach (UICamera cam in list)
		{
			if (go.transform.IsChildOf(cam.transform.root)) return cam;
		}
		return First();
	}

	private static Vector2 ToScreen(UICamera cam, Vector3 world)
	{
		Camera c = cam != null ? cam.cachedCamera : null;
		if (c == null) return new Vector2(world.x, world.y);
		Vector3 p = c.WorldToScreenPoint(world);
		return new Vector2(p.x, p.y);
	}

	private static Ray ScreenRay(UICamera cam, Vector2 pos)
	{
		Camera c = cam != null ? cam.cachedCamera : null;
		if (c == null) return new Ray(new Vector3(pos.x, pos.y, -10000f), Vector3.forward);
		return c.ScreenPointToRay(new Vector3(pos.x, pos.y, 0f));
	}

	/// <summary>The object whose collider under the camera's root is hit at the screen position, topmost first.</summary>
	private static GameObject Raycast(UICamera cam, Vector2 pos, GameObject ignore)
	{
		if (cam == null) return null;
		Ray ray = ScreenRay(cam, pos);
		GameObject best = null;
		int bestDepth = int.MinValue;
		float bestDistance = float.MaxValue;

		foreach (Collider col in cam.transform.root.GetComponentsInChildren<Collider>())
		{
			if (!col.enabled) continue;
			if (ignore != null && col.transform.IsChildOf(ignore.transform)) continue;
			RaycastHit hit;
			if (!col.Raycast(ray, out hit, float.MaxValue)) continue;

			int depth = RaycastDepth(col.gameObject);
			if (best == null || depth > bestDepth || (depth == bestDepth && hit.distance < bestDistance))
			{
				best = col.gameObject;
				bestDepth = depth;
				bestDistance = hit.distance;
			}
		}
		return best;
	}

	private static int RaycastDepth(GameObject go)
	{
		UIWidget widget = go.GetComponent<UIWidget>();
		if (widget == null) widget = go.GetComponentInChildren<UIWidget>();
		UIPanel panel = NGUITools.FindInParents<UIPanel>(go);
		return (panel != null ? panel.depth * 1000 : 0) + (widget != null ? widget.depth : 0);
	}
}
