using UnityEngine;

/// <summary>
/// Drag-drop item driven by the OnDragStart, OnDrag and OnDragEnd messages that UICamera sends to
/// the pressed object. While dragged it sits under the enabled UIDragDropRoot above it, follows the
/// pointer, scales with a two-finger pinch and, with enableRotation, turns with it. When released
/// it goes into the UIDragDropContainer under the pointer, or back to its parent, and reports the
/// surface it was released on. With cloneOnDrag a copy is dragged and this item stays.
/// </summary>
public class UITransformItem : MonoBehaviour
{
    /// <summary>
    /// VerticalDynamic only lifts the item out by a mostly vertical drag; a sideways drag is left
    /// to the UIDragScrollView of a carousel.
    /// </summary>
    public enum Restriction
    {
        None,
        VerticalDynamic
    }

    public Restriction restriction = Restriction.None;
    public bool cloneOnDrag;
    public bool enableRotation;

    /// <summary>
    /// The parent the item was taken from while dragged, and the one it was put into once released.
    /// </summary>
    protected Transform mParent;

    // The drag waits for its first move to see whether it is mostly vertical.
    private bool mDirectionPending;
    // On the pressed item: the item that follows the pointer (this one or its copy).
    private UITransformItem mDragTarget;
    private bool mDragging;
    private bool mPinching;
    private float mPinchDistance;
    private float mPinchAngle;

    #region UICamera messages

    private void OnDragStart()
    {
        if (!enabled || mDragging)
        {
            return;
        }

        mDirectionPending = restriction == Restriction.VerticalDynamic;
        if (!mDirectionPending)
        {
            StartDragging();
        }
    }

    private void OnDrag(Vector2 delta)
    {
        if (mDirectionPending)
        {
            mDirectionPending = false;
            if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
            {
                return;
            }

            StartDragging();
            if (mDragTarget != this)
            {
                mDragTarget.OnDrag(delta);
                return;
            }
        }

        // A pinch moves nothing, so the two fingers' drags do not pull the item back and forth.
        if (mDragging && !mPinching)
        {
            OnDragDropMove(delta);
        }
    }

    private void OnDragEnd()
    {
        mDirectionPending = false;
        if (!mDragging)
        {
            return;
        }

        mDragging = false;
        mPinching = false;

        Collider itemCollider = GetComponent<Collider>();
        if (itemCollider != null)
        {
            itemCollider.enabled = true;
        }

        OnDragDropRelease(UICamera.hoveredObject);
        OnDragDropEnd();
    }

    #endregion

    #region Overridables

    /// <summary>
    /// Makes the item (or, with cloneOnDrag, a copy handed to OnClone) the one that is dragged.
    /// </summary>
    protected virtual void StartDragging()
    {
        UITransformItem item = this;
        if (cloneOnDrag)
        {
            GameObject copy = (GameObject)Instantiate(gameObject);
            copy.transform.parent = transform.parent;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            copy.transform.localScale = transform.localScale;
            item = copy.GetComponent<UITransformItem>();
            OnClone(item);

            // The copy takes over the pointer, so it gets the rest of the drag.
            if (UICamera.currentTouch != null)
            {
                UICamera.currentTouch.dragged = copy;
            }
        }

        mDragTarget = item;
        item.OnDragDropStart();
    }

    protected virtual void OnClone(UITransformItem item)
    {
    }

    /// <summary>
    /// Lifts the item out of its parent into the drag root and takes it off the input.
    /// </summary>
    protected virtual void OnDragDropStart()
    {
        mDragging = true;
        mParent = transform.parent;
        LinkScrollView(false);

        Collider itemCollider = GetComponent<Collider>();
        if (itemCollider != null)
        {
            itemCollider.enabled = false;
        }

        UIDragDropRoot root = NGUITools.FindInParents<UIDragDropRoot>(transform);
        if (root != null && root.enabled)
        {
            transform.parent = root.transform;
            NGUITools.MarkParentAsChanged(gameObject);
        }
    }

    /// <summary>
    /// Moves the item with the pointer: delta is the pointer's move on screen.
    /// </summary>
    protected virtual void OnDragDropMove(Vector2 delta)
    {
        Vector3 move = delta;
        Camera uiCamera = UICamera.currentCamera;
        if (uiCamera != null)
        {
            move = uiCamera.ScreenToWorldPoint(move) - uiCamera.ScreenToWorldPoint(Vector3.zero);
            move.z = 0f;
        }
        transform.position += move;
    }

    /// <summary>
    /// Puts the item into the drop container of the surface, or back where it came from.
    /// </summary>
    protected virtual void OnDragDropRelease(GameObject surface)
    {
        UIDragDropContainer container = surface != null ? NGUITools.FindInParents<UIDragDropContainer>(surface.transform) : null;
        if (container != null)
        {
            transform.parent = container.reparentTarget != null ? container.reparentTarget : container.transform;
        }
        else
        {
            transform.parent = mParent;
        }

        mParent = transform.parent;
        NGUITools.MarkParentAsChanged(gameObject);

        UIGrid grid = mParent != null ? mParent.GetComponent<UIGrid>() : null;
        if (grid != null)
        {
            grid.Reposition();
        }

        LinkScrollView(true);
    }

    protected virtual void OnDragDropEnd()
    {
    }

    /// <summary>
    /// Relative change of size: 0.1 grows by a tenth.
    /// </summary>
    protected virtual void OnScale(float scaleScalar)
    {
        transform.localScale *= 1f + scaleScalar;
    }

    #endregion

    /// <summary>
    /// Drags on an item scroll the scroll view it sits in, and nothing when it sits elsewhere.
    /// </summary>
    private void LinkScrollView(bool link)
    {
        UIDragScrollView dragScrollView = GetComponent<UIDragScrollView>();
        if (dragScrollView != null)
        {
            dragScrollView.scrollView = link ? NGUITools.FindInParents<UIScrollView>(transform) : null;
        }
    }

    /// <summary>
    /// Two touches while dragged: the change of their distance scales the item and the change of
    /// their angle turns it.
    /// </summary>
    private void Update()
    {
        if (!mDragging || Input.touchCount < 2)
        {
            mPinching = false;
            return;
        }

        Vector2 between = Input.touches[1].position - Input.touches[0].position;
        float distance = between.magnitude;
        float angle = Mathf.Atan2(between.y, between.x) * Mathf.Rad2Deg;

        if (mPinching && mPinchDistance > 0f)
        {
            OnScale((distance - mPinchDistance) / mPinchDistance);

            if (enableRotation)
            {
                Vector3 euler = transform.localRotation.eulerAngles;
                euler.z += Mathf.DeltaAngle(mPinchAngle, angle);
                transform.localRotation = Quaternion.Euler(euler);
            }
        }

        mPinching = true;
        mPinchDistance = distance;
        mPinchAngle = angle;
    }
}
