// Stand-in for the UI library's UIPanel: groups the widgets below it, with its own depth and alpha and
// an optional clip region (baseClipRegion: centre x, y and size z, w in the panel's space, moved by
// clipOffset when a scroll view scrolls). Without a clip region the panel spans the screen.
using UnityEngine;

public class UIPanel : UIRect
{
	[SerializeField] private int mDepth = 0;
	[SerializeField] private float mAlpha = 1f;
	/// <summary>Clip region: centre (x, y) and size (z, w); a zero size means no clipping.</summary>
	public Vector4 baseClipRegion = Vector4.zero;
	public Vector2 clipOffset = Vector2.zero;

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public bool hasClipping
	{
		get { return baseClipRegion.z > 0f && baseClipRegion.w > 0f; }
	}

	/// <summary>The screen's size in the UI's virtual units (as the UIRoot above scales it).</summary>
	public Vector2 GetWindowSize()
	{
		Vector2 size = new Vector2(Screen.width, Screen.height);
		UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
		if (root != null) size *= root.GetPixelSizeAdjustment(Screen.height);
		return size;
	}

	/// <summary>The visible area in the panel's space: x = left, y = bottom, z = right, w = top.</summary>
	public Vector4 GetViewArea()
	{
		if (hasClipping)
		{
			float cx = baseClipRegion.x + clipOffset.x;
			float cy = baseClipRegion.y + clipOffset.y;
			return new Vector4(cx - baseClipRegion.z * 0.5f, cy - baseClipRegion.w * 0.5f, cx + baseClipRegion.z * 0.5f, cy + baseClipRegion.w * 0.5f);
		}

		// The screen, centred on the UI root (where the UI camera looks).
		Vector2 size = GetWindowSize();
		UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
		Vector3 centre = root != null ? root.transform.position : Vector3.zero;
		Vector3 a = root != null ? root.transform.TransformPoint(new Vector3(-size.x * 0.5f, -size.y * 0.5f, 0f)) : centre - new Vector3(size.x, size.y, 0f) * 0.5f;
		Vector3 b = root != null ? root.transform.TransformPoint(new Vector3(size.x * 0.5f, size.y * 0.5f, 0f)) : centre + new Vector3(size.x, size.y, 0f) * 0.5f;
		a = transform.InverseTransformPoint(a);
		b = transform.InverseTransformPoint(b);
		return new Vector4(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));
	}

	public override Vector3[] worldCorners
	{
		get
		{
			Vector4 area = GetViewArea();
			return new Vector3[]
			{
				transform.TransformPoint(new Vector3(area.x, area.y, 0f)),
				transform.TransformPoint(new Vector3(area.x, area.w, 0f)),
				transform.TransformPoint(new Vector3(area.z, area.w, 0f)),
				transform.TransformPoint(new Vector3(area.z, area.y, 0f)),
			};
		}
	}

	/// <summary>
	/// Moves the target so that its widgets lie inside the panel's visible area: at once when
	/// immediate, otherwise springing there over the next frames.
	/// </summary>
	public void ConstrainTargetToBounds(Transform target, bool immediate)
	{
		Vector4 bounds = NGUIMath.CalculateRelativeWidgetBounds(transform, target);
		if (float.IsNaN(bounds.x)) return;

		Vector2 offset = NGUIMath.ConstrainRect(bounds, GetViewArea());
		if (offset.sqrMagnitude < 0.0001f) return;

		Vector3 worldOffset = transform.TransformPoint(new Vector3(offset.x, offset.y, 0f)) - transform.TransformPoint(Vector3.zero);
		Vector3 goal = target.parent != null
			? target.parent.InverseTransformPoint(target.position + worldOffset)
			: target.position + worldOffset;

		if (immediate) target.localPosition = goal;
		else SpringPosition.Begin(target.gameObject, goal, 13f);
	}
}
