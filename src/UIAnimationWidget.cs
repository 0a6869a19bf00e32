/*
 * An NGUI widget that sizes a child UIAnimationWidgetContainer. Setting width or height scales the
 * child's transform so its measured size matches the value. It also moves the child so its left
 * and top edges line up with the widget's edges. The container is found in Awake, and the setters
 * look it up again if none was found yet. UpdateAnimationSize asks the container to measure itself
 * again.
 */
using UnityEngine;

public class UIAnimationWidget : UIWidget {
    protected UIAnimationWidgetContainer _animation;

    public UIAnimationWidget()
    {

    }

    protected override void Awake()
    {
        base.Awake();

        _animation = gameObject.GetComponentInChildren<UIAnimationWidgetContainer>();
    }

    public override int width
    {
        get
        {
            return base.width;           
        }
        set
        {
            if(!_animation)
            {
                _animation = gameObject.GetComponentInChildren<UIAnimationWidgetContainer>();
            }

            if (_animation)
            {
                // The container measures in its own local space, so this ratio does not compound:
                // 200 requested over 100 measured gives scale 2.
                float scale = value / (float)_animation.width;
                Vector3 newScale = _animation.gameObject.transform.localScale;
                newScale.x = scale;
                _animation.gameObject.transform.localScale = newScale;

                Vector3 position = _animation.gameObject.transform.localPosition;
                // The two localPosition terms cancel, leaving -value/2 - offsetX*scale. With value
                // 200, offsetX -50 and scale 2, x is 0, and the left edge lands at -100 =
                // -value/2.
                position.x = gameObject.transform.localPosition.x - value / 2 - _animation.offsetX * scale - transform.localPosition.x;
                _animation.gameObject.transform.localPosition = position;
                
            }

            base.width = value;
        }
    }

    public override int height
    {
        get
        {
            return base.height;
        }
        set
        {
            if(!_animation)
            {
                _animation = gameObject.GetComponentInChildren<UIAnimationWidgetContainer>();
            }

            if (_animation)
            {
                float scale = value / (float)_animation.height;
                Vector3 newScale = _animation.gameObject.transform.localScale;
                newScale.y = scale;
                _animation.gameObject.transform.localScale = newScale;

                Vector3 position = _animation.gameObject.transform.localPosition;
                // Same as width but from the top: y = value/2 - offsetY*scale, so the container's
                // top edge sits at +value/2.
                position.y = gameObject.transform.localPosition.y + value / 2 - _animation.offsetY * scale - transform.localPosition.y;
                _animation.gameObject.transform.localPosition = position;
            }

            base.height = value;
        }
    }


    /// <summary>
    /// Measures the container's bounds again, for example after its children change.
    /// </summary>
    public void UpdateAnimationSize()
    {
        if (_animation)
        {
            _animation.UpdateSize();
        }
    }
}
