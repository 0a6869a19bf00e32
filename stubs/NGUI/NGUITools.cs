// Stand-in for the UI library's helper classes NGUITools (adding children, finding components above,
// telling widgets their parent changed) and NGUIMath (widget bounds and keeping a rectangle inside
// another).
using UnityEngine;

public static class NGUITools
{
	/// <summary>Makes a copy of the prefab as a child of parent, at the parent's origin, unrotated, unscaled and on the parent's layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>The first component of type T on the object or above it.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		return go != null ? FindInParents<T>(go.transform) : null;
	}

	public static T FindInParents<T>(Transform trans) where T : Component
	{
		for (Transform t = trans; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	/// <summary>Tells every widget and panel at and below the object that its parent changed.</summary>
	public static void MarkParentAsChanged(GameObject go)
	{
		foreach (UIRect rect in go.GetComponentsInChildren<UIRect>(true)) rect.ParentHasChanged();
	}
}

public static class NGUIMath
{
	/// <summary>
	/// The rectangle covering the active widgets at and below content, in relativeTo's space:
	/// x = left, y = bottom, z = right, w = top; all NaN when there is none.
	/// </summary>
	public static Vector4 CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
	{
		Vector4 b = new Vector4(float.MaxValue, float.MaxValue, float.MinValue, float.MinValue);
		bool any = false;
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>())
		{
			if (!w.enabled) continue;
			foreach (Vector3 corner in w.worldCorners)
			{
				Vector3 p = relativeTo.InverseTransformPoint(corner);
				b.x = Mathf.Min(b.x, p.x);
				b.y = Mathf.Min(b.y, p.y);
				b.z = Mathf.Max(b.z, p.x);
				b.w = Mathf.Max(b.w, p.y);
				any = true;
			}
		}
		return any ? b : new Vector4(float.NaN, float.NaN, float.NaN, float.NaN);
	}

	/// <summary>
	/// The move that brings rect inside area (both given as left, bottom, right, top). A rect larger
	/// than the area is moved only until it covers the area.
	/// </summary>
	public static Vector2 ConstrainRect(Vector4 rect, Vector4 area)
	{
		return new Vector2(ConstrainAxis(rect.x, rect.z, area.x, area.z), ConstrainAxis(rect.y, rect.w, area.y, area.w));
	}

	private static float ConstrainAxis(float min, float max, float areaMin, float areaMax)
	{
		if (max - min > areaMax - areaMin)
		{
			if (min > areaMin) return areaMin - min;
			if (max < areaMax) return areaMax - max;
			return 0f;
		}
		if (min < areaMin) return areaMin - min;
		if (max > areaMax) return areaMax - max;
		return 0f;
	}
}
