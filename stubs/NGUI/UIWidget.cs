// Stand-in for the UI library's UIWidget: a rectangle of width x height units around its transform's
// position (placed by the pivot), with a colour and alpha, a draw depth inside its panel, an optional
// kept aspect ratio and the edge anchors of UIRect. Nothing is drawn.
using System;
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	public enum AspectRatioSource
	{
		Free,
		BasedOnWidth,
		BasedOnHeight,
	}

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;

	public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;
	/// <summary>Width over height, kept when <see cref="keepAspectRatio"/> is not Free.</summary>
	public float aspectRatio = 1f;

	[NonSerialized] private UIPanel mPanel;

	protected virtual void Awake() { }

	public virtual int width
	{
		get { return mWidth; }
		set
		{
			mWidth = Mathf.Max(value, 2);
			if (keepAspectRatio == AspectRatioSource.BasedOnWidth && aspectRatio > 0f)
			{
				mHeight = Mathf.Max(Mathf.RoundToInt(mWidth / aspectRatio), 2);
			}
		}
	}

	public virtual int height
	{
		get { return mHeight; }
		set
		{
			mHeight = Mathf.Max(value, 2);
			if (keepAspectRatio == AspectRatioSource.BasedOnHeight)
			{
				mWidth = Mathf.Max(Mathf.RoundToInt(mHeight * aspectRatio), 2);
			}
		}
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	/// <summary>Setting the pivot keeps the rectangle where it is by moving the transform.</summary>
	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot == value) return;
			Vector2 before = pivotOffset;
			mPivot = value;
			Vector2 after = pivotOffset;
			Vector3 pos = transform.localPosition;
			Vector3 scale = transform.localScale;
			pos.x += (after.x - before.x) * mWidth * scale.x;
			pos.y += (after.y - before.y) * mHeight * scale.y;
			transform.localPosition = pos;
		}
	}

	/// <summary>Where the transform's position lies in the rectangle: (0,0) bottom-left, (1,1) top-right.</summary>
	public Vector2 pivotOffset
	{
		get
		{
			int column = (int)mPivot % 3;
			int row = (int)mPivot / 3;
			return new Vector2(column * 0.5f, 1f - row * 0.5f);
		}
	}

	/// <summary>Corners in the widget's own space: bottom-left, top-left, top-right, bottom-right.</summary>
	public Vector3[] localCorners
	{
		get
		{
			Vector2 offset = pivotOffset;
			float x0 = -offset.x * mWidth;
			float y0 = -offset.y * mHeight;
			float x1 = x0 + mWidth;
			float y1 = y0 + mHeight;
			return new Vector3[] { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) };
		}
	}

	public override Vector3[] worldCorners
	{
		get
		{
			Vector3[] corners = localCorners;
			for (int i = 0; i < 4; i++) corners[i] = transform.TransformPoint(corners[i]);
			return corners;
		}
	}

	/// <summary>The panel above this widget, found again after <see cref="ParentHasChanged"/>.</summary>
	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
			return mPanel;
		}
	}

	public override void ParentHasChanged()
	{
		mPanel = null;
	}

	/// <summary>Ties all four sides to the target's sides, so the widget covers the target.</summary>
	public void SetAnchor(GameObject go)
	{
		Transform target = go != null ? go.transform : null;
		leftAnchor.target = target;
		rightAnchor.target = target;
		bottomAnchor.target = target;
		topAnchor.target = target;
		leftAnchor.relative = 0f;
		rightAnchor.relative = 1f;
		bottomAnchor.relative = 0f;
		topAnchor.relative = 1f;
		leftAnchor.absolute = rightAnchor.absolute = bottomAnchor.absolute = topAnchor.absolute = 0;
		UpdateAnchors();
	}

	protected override void OnAnchor()
	{
		Vector4 sides = GetAnchoredSides();
		Vector3 pos = transform.localPosition;
		Vector3 scale = transform.localScale;
		Vector2 offset = pivotOffset;
		float sx = scale.x != 0f ? scale.x : 1f;
		float sy = scale.y != 0f ? scale.y : 1f;

		// Current sides in the parent's space.
		float left = pos.x - offset.x * mWidth * sx;
		float right = left + mWidth * sx;
		float bottom = pos.y - offset.y * mHeight * sy;
		float top = bottom + mHeight * sy;

		bool hasLeft = !float.IsNaN(sides.x), hasRight = !float.IsNaN(sides.z);
		bool hasBottom = !float.IsNaN(sides.y), hasTop = !float.IsNaN(sides.w);

		if (hasLeft && hasRight) { left = sides.x; right = sides.z; }
		else if (hasLeft) { right = sides.x + (right - left); left = sides.x; }
		else if (hasRight) { left = sides.z - (right - left); right = sides.z; }

		if (hasBottom && hasTop) { bottom = sides.y; top = sides.w; }
		else if (hasBottom) { top = sides.y + (top - bottom); bottom = sides.y; }
		else if (hasTop) { bottom = sides.w - (top - bottom); top = sides.w; }

		mWidth = Mathf.Max(Mathf.RoundToInt((right - left) / sx), 2);
		mHeight = Mathf.Max(Mathf.RoundToInt((top - bottom) / sy), 2);
		pos.x = left + offset.x * (right - left);
		pos.y = bottom + offset.y * (top - bottom);
		transform.localPosition = pos;
	}
}
