/*
 * Extends the carousel item with a background widget that fades out as the item grows and that is
 * hidden when the item is dropped back into a carousel container's grid.
 */
using UnityEngine;
using Teldelix.Jalvavia.Data;
using Teldelix.Jalvavia.Managers;
using Teldelix.Jalvavia.Defines;

public class ChartStickerItem : CarouselItem
{
    // Fields
    [SerializeField]
    private UIWidget _background;
    
    // Functions
    public void SetParent(Transform parent)
    {    	
        // Inside a drag-drop container the item is reset to the origin at unit scale and added to
        // the container's grid. Its background is hidden because it is back at icon size. Any
        // other parent is a plain reparent.
        UIDragDropContainer container = parent.GetComponent<UIDragDropContainer>();

        if (container != null)
        {
            UIGrid grid = container.GetComponentInChildren<UIGrid>();
            transform.position = Vector3.zero;
            transform.localPosition = Vector3.zero;
            transform.localScale = Vector3.one;
            grid.AddChild(transform);
            _background.alpha = 0.0f;
        }
        else
        {
            transform.SetParent(parent);
        }
    }
    
    protected override void TweenUpdate(float newScalar)
    {
        base.TweenUpdate(newScalar);
        
        // The alpha is 1 minus the scalar: fully shown at icon size (0), hidden at full size (1),
        // and 0.75 at 0.25.
        _background.alpha = -(newScalar - 1.0f);
    }
}
