// Stand-in for the UI library's scroll view: UIScrollView moves its content (its own transform, with its
// panel's clip offset moving the other way so the visible area stays put) along its movement axis when
// dragged through a UIDragScrollView, and pulls the content back inside the panel's area on release.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
	}

	public Movement movement = Movement.Horizontal;
	public bool restrictWithinPanel = true;

	public UIPanel panel
	{
		get { return GetComponent<UIPanel>(); }
	}

	public void Press(bool pressed)
	{
		if (!pressed && restrictWithinPanel) RestrictWithinBounds(false);
	}

	/// <summary>Follows the current pointer's last move (UICamera.currentTouch), converted to the content's space.</summary>
	public void Drag()
	{
		UICamera.MouseOrTouch touch = UICamera.currentTouch;
		if (touch == null || touch.delta == Vector2.zero) return;

		Vector3 now = ScreenToParent(touch.pos);
		Vector3 before = ScreenToParent(touch.pos - touch.delta);
		Vector3 move = now - before;
		if (movement == Movement.Horizontal) move.y = 0f;
		else if (movement == Movement.Vertical) move.x = 0f;
		move.z = 0f;
		MoveRelative(move);
	}

	/// <summary>Moves the content by the given amount in its parent's space.</summary>
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel p = panel;
		Vector3 scale = transform.localScale;
		if (p != null && scale.x != 0f && scale.y != 0f) p.clipOffset -= new Vector2(relative.x / scale.x, relative.y / scale.y);
	}

	/// <summary>Moves the content back so that it covers (or lies within) the panel's area; returns whether it moved.</summary>
	public bool RestrictWithinBounds(bool instant)
	{
		UIPanel p = panel;
		if (p == null) return false;
		Vector4 bounds = NGUIMath.CalculateRelativeWidgetBounds(transform, transform);
		if (float.IsNaN(bounds.x)) return false;

		Vector2 offset = NGUIMath.ConstrainRect(bounds, p.GetViewArea());
		if (movement == Movement.Horizontal) offset.y = 0f;
		else if (movement == Movement.Vertical) offset.x = 0f;
		if (offset.sqrMagnitude < 0.0001f) return false;

		Vector3 scale = transform.localScale;
		MoveRelative(new Vector3(offset.x * scale.x, offset.y * scale.y, 0f));
		return true;
	}

	private Vector3 ScreenToParent(Vector2 screen)
	{
		Camera cam = UICamera.currentCamera;
		Vector3 world = cam != null ? cam.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0f)) : new Vector3(screen.x, screen.y, 0f);
		return transform.parent != null ? transform.parent.InverseTransformPoint(world) : world;
	}
}

/// <summary>Forwards presses and drags on its object to a scroll view, while enabled.</summary>
public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	protected virtual void Start()
	{
		if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
	}

	protected virtual void OnPress(bool pressed)
	{
		if (enabled && scrollView != null) scrollView.Press(pressed);
	}

	protected virtual void OnDrag(Vector2 delta)
	{
		if (enabled && scrollView != null) scrollView.Drag();
	}
}
