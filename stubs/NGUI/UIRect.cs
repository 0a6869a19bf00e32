// Stand-in for the UI library's UIRect: the base of widgets and panels, holding the four edge anchors
// that tie a rectangle's sides to another object's sides, applied at start or every frame.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public enum AnchorUpdate
	{
		OnEnable,
		OnUpdate,
		OnStart,
	}

	/// <summary>
	/// One side's anchor: the side sits at <see cref="relative"/> of the target's span (0 = its left or
	/// bottom side, 1 = its right or top side) plus <see cref="absolute"/> units.
	/// </summary>
	[Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		public AnchorPoint() { }

		public AnchorPoint(float relative)
		{
			this.relative = relative;
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint(0f);
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint(0f);
	public AnchorPoint topAnchor = new AnchorPoint(1f);
	public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;

	[NonSerialized] private bool mAnchorsApplied;

	public abstract float alpha { get; set; }

	/// <summary>Corners in world space: bottom-left, top-left, top-right, bottom-right.</summary>
	public abstract Vector3[] worldCorners { get; }

	public bool isAnchored
	{
		get { return leftAnchor.target != null || rightAnchor.target != null || bottomAnchor.target != null || topAnchor.target != null; }
	}

	/// <summary>Moves and sizes the rectangle after its anchors at once.</summary>
	public void UpdateAnchors()
	{
		if (isAnchored) OnAnchor();
	}

	/// <summary>Called after a reparent so the rectangle finds its new panel.</summary>
	public virtual void ParentHasChanged() { }

	protected virtual void OnAnchor() { }

	protected virtual void OnEnable()
	{
		if (updateAnchors == AnchorUpdate.OnEnable) mAnchorsApplied = false;
	}

	protected virtual void Update()
	{
		if (updateAnchors == AnchorUpdate.OnUpdate || !mAnchorsApplied)
		{
			mAnchorsApplied = true;
			UpdateAnchors();
		}
	}

	/// <summary>
	/// The anchored side values in the parent's space: x = left, y = bottom, z = right, w = top; NaN for
	/// a side without a target.
	/// </summary>
	protected Vector4 GetAnchoredSides()
	{
		Transform parent = transform.parent;
		return new Vector4(
			AnchorSide(leftAnchor, parent, true),
			AnchorSide(bottomAnchor, parent, false),
			AnchorSide(rightAnchor, parent, true),
			AnchorSide(topAnchor, parent, false));
	}

	private static float AnchorSide(AnchorPoint anchor, Transform parent, bool horizontal)
	{
		if (anchor.target == null) return float.NaN;

		Vector3[] corners = TargetCorners(anchor.target);
		float min = float.MaxValue;
		float max = float.MinValue;
		for (int i = 0; i < 4; i++)
		{
			Vector3 local = parent != null ? parent.InverseTransformPoint(corners[i]) : corners[i];
			float v = horizontal ? local.x : local.y;
			if (v < min) min = v;
			if (v > max) max = v;
		}
		return min + (max - min) * anchor.relative + anchor.absolute;
	}

	private static Vector3[] TargetCorners(Transform target)
	{
		UIRect rect = target.GetComponent<UIRect>();
		if (rect != null) return rect.worldCorners;
		Vector3 p = target.position;
		return new Vector3[] { p, p, p, p };
	}
}
