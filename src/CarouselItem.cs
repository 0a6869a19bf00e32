/*
 * Builds a draggable item that sits in a carousel grid at icon size, grows to its full original
 * size when dragged off the carousel, and shrinks back when dragged over it again. Initialize
 * measures the content from a sprite or an animation container and stores both sizes and the
 * aspect ratio. The drag callbacks track whether the pointer is over the carousel collider and
 * call ScaleUp or ScaleDown. Those tween _transitionScalar between 0 and 1, and TweenUpdate
 * resizes the widget and box collider from it. Initialize must run before any drag, because the
 * tween interpolates between the sizes it stores.
 */
using UnityEngine;
using System;
using Teldelix.Jalvavia.Defines;

public class CarouselItem : UITransformItem
{
    /// <summary>
    /// Raised before the base drag start runs; released carries the surface the item was dropped
    /// on, and dragStopped fires at the end of OnDragDropEnd.
    /// </summary>
    public event Action<CarouselItem> dragStarted;
    public event Action<CarouselItem, GameObject> released;
    public event Action<CarouselItem> dragStopped;

    [SerializeField]
    private UIWidget _item;
    [SerializeField]
    private BoxCollider _carouselCollider;
    [SerializeField]
    private BoxCollider _boxCollider;
    [SerializeField]
    private bool _scaleItem;
    [SerializeField]
    private int _iconSize;
    [SerializeField]
    private UIGrid _carouselGrid;
    [SerializeField]
    private float _targetScale = 1.0f;
    [SerializeField]
    private float _transitionLength = 0.5f;
    [SerializeField]
    private int _minColliderSize = 10;    

    /// <summary>
    /// Full-size dimensions the item grows to. Initialize reads them from the content unless
    /// OverwriteOriginalSize has set them and raised _originalSizeOverwritten.
    /// </summary>
    private int _originalWidth;
    private int _originalHeight;
    private bool _originalSizeOverwritten;
    /// <summary>
    /// Icon-size dimensions used in the carousel; the longer side always equals _iconSize and the
    /// other follows the aspect ratio.
    /// </summary>
    protected int _scaledWidth;
    protected int _scaledHeight;
    /// <summary>
    /// Collider size pushed to _boxCollider; the full-size and OnScale paths raise each side to at
    /// least _minColliderSize.
    /// </summary>
    private int _scaledColliderWidth;
    private int _scaledColliderHeight;
    
    private int _sortId;
    private Guid _contentId;

    private bool _isAnimation;
    private bool _isScaledUp;
    /// <summary>
    /// Starts true, so an item counts as on the carousel until Initialize(true) or a drop clears
    /// it.
    /// </summary>
    protected bool _isOverCarousel = true;
    protected bool _constrainItemToPanel = true;

    protected KeyframeAnimator _animation;
    protected UI2DSprite _sprite;
    
    /// <summary>
    /// 0 gives icon size and 1 gives original size; each tween starts from the current value, so
    /// reversing mid-transition continues smoothly.
    /// </summary>
    private float _transitionScalar;

    public UIWidget Item 
    {
        get { return _item; }
        set { _item = value; }
    }

    public BoxCollider BoxCollider 
    {
        get { return _boxCollider; }
    }

    public int SortId 
    {
        get { return _sortId; }
        set { _sortId = value; }
    }
        
    public BoxCollider CarouselCollider 
    {
        set { _carouselCollider = value; }
    }
    
    public UI2DSprite getSprite
    {
    	get {return _sprite;}
    }
    
    public bool IsOverCarousel
    {
        get { return _isOverCarousel; }
    }

    public UIGrid CarouselGrid
    {
        get { return _carouselGrid; }
        set { _carouselGrid = value; }
    }
    
    public int OriginalWidth {
        get {
            return this._originalWidth;
        }
        set {
            _originalWidth = value;
        }
    }

    public int OriginalHeight {
        get {
            return _originalHeight;
        }
        set {
            _originalHeight = value;
        }
    }

    public int ScaledWidth {
        get {
            return _scaledWidth;
        }
        set {
            _scaledWidth = value;
        }
    }
    
    public int ScaledHeight {
        get {
            return _scaledHeight;
        }
        set {
            _scaledHeight = value;
        }
    }
    
    public Guid ContentId {
        get {
            return this._contentId;
        }
        set {
            _contentId = value;
        }
    }

    public bool IsAnimation {
        get {
            return this._isAnimation;
        }
        set {
            _isAnimation = value;
        }
    }

    /// <summary>
    /// The item's own widget always gets the depth; an animated item also has a panel inside Item,
    /// which is given the same depth so the animation layers with it.
    /// </summary>
    public void SetDepth(int depth)
    {
        UIWidget widg = gameObject.GetComponent<UIWidget>();
        if (widg)
        {
            widg.depth = depth;
        }
        if (_isAnimation) 
        {
            UIPanel panel = Item.GetComponentInChildren<UIPanel>();
            if (panel) 
            {
                panel.depth = depth;
            }
        }
    }

    public void PlayAnimation()
    {
        if (_isAnimation) {
            _animation.Play();
        }
    }

    /// <summary>
    /// Stopping also rewinds to the first keyframe, so a stopped animation always shows its opening
    /// pose.
    /// </summary>
    public void StopAnimation()
    {
        if (_isAnimation) {
            _animation.Stop();
            _animation.GoToKeyframe(0);
        }
    }
    
    /// <summary>
    /// The overwritten size is later used as given, without _targetScale. If the item is already
    /// full size it is re-initialized at once so the new size shows.
    /// </summary>
    public void OverwriteOriginalSize(int width, int height)
    {
        _originalSizeOverwritten = true;
        _originalWidth = width;
        _originalHeight = height;
        
        if(_isScaledUp){
        	Initialize(true);
        }
    }

    /// <summary>
    /// With originalScale true the item ends full size and off the carousel; with false it is sized
    /// as an icon. Both paths recompute the icon size and the aspect ratio.
    /// </summary>
    public virtual void Initialize(bool originalScale = true)
    {
    	_item.width = _iconSize;	
    	_item.height = _iconSize;	

		_sprite = _item.GetComponent<UI2DSprite>();
        if (_sprite) 
        {
        	if (!_originalSizeOverwritten) 
        	{
	            _originalWidth = (int)_sprite.sprite2D.rect.width;
	            _originalHeight = (int)_sprite.sprite2D.rect.height;
            }
        }
        else 
        {
            // Without a sprite the item is treated as an animation: its size comes from the
            // animation container and _isAnimation is set for the play, stop and depth methods.
            _animation = _item.GetComponentInChildren<KeyframeAnimator>();
        	if (!_originalSizeOverwritten) 
        	{
	            UIAnimationWidgetContainer container = _item.GetComponentInChildren<UIAnimationWidgetContainer>();
                _originalWidth = container.width;
                _originalHeight = container.height;
            }
            _isAnimation = true;
        }
        
        
        // _targetScale applies to both sides of a size read here, rounded up: 300x150 at 0.5 gives
        // 150x75. An overwritten size is kept as given.
        if (!_originalSizeOverwritten) 
        {
            _originalWidth = Mathf.CeilToInt(_originalWidth * _targetScale);
            _originalHeight = Mathf.CeilToInt(_originalHeight * _targetScale);
        }
        
        // Example: an original size of 300x150 gives a ratio of 2, so with _iconSize 64 the icon
        // size is 64x32. A square size takes the second branch, giving 64x64.
        float aspectRatio = (float)_originalWidth / (float)_originalHeight;
        
        if (_originalWidth > _originalHeight) 
        {
            _scaledWidth = _iconSize;
            _scaledHeight = Mathf.CeilToInt(_iconSize / aspectRatio);
        } 
        else 
        {
            _scaledHeight = _iconSize;
            _scaledWidth = Mathf.CeilToInt(_iconSize * aspectRatio);
        }
                
        _scaledColliderWidth = _item.width;
        _scaledColliderHeight = _item.height;

        // Icon-size path: the widget takes the icon size and the collider matches it exactly, with
        // no minimum applied.
        if (!originalScale)
        {
            if (_originalWidth > _originalHeight) 
            {
                _item.height = _scaledHeight;
                _item.width = _iconSize;
            } 
            else 
            {
                _item.height = _iconSize;
                _item.width = _scaledWidth;
            }

            _scaledColliderWidth = _item.width;
            _scaledColliderHeight = _item.height;
        } 
        else 
        {
            _item.width = _originalWidth;
            _item.height = _originalHeight;
 
            // Full-size path: the state matches a finished ScaleUp, so later drags tween down from
            // 1.
            _isOverCarousel = false;
            _isScaledUp = true;        
            _transitionScalar = 1.0f;
            restriction = Restriction.None;

            _scaledColliderWidth = _item.width;
            _scaledColliderHeight = _item.height;

            if (_scaledColliderWidth < _minColliderSize)
            {
                _scaledColliderWidth =_minColliderSize;
            }

            if (_scaledColliderHeight < _minColliderSize)
            {
                _scaledColliderHeight =_minColliderSize;
            }
        }

        _boxCollider.size = new Vector3(_scaledColliderWidth, _scaledColliderHeight, 0);
        
        // NGUI then derives the height from the width, so later width changes keep the content's
        // proportions.
        _item.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
        _item.aspectRatio = aspectRatio;
    }
    
    /// <summary>
    /// Re-reads the animation container size and reapplies it. The icon-size branch reuses
    /// _scaledWidth and _scaledHeight from the last Initialize and does not recompute them from the
    /// new size. Items that are not animations are left untouched.
    /// </summary>
    public void UpdateAnimationSize(bool originalScale = true)
    {
    	if (_isAnimation) 
    	{
    		UIAnimationWidgetContainer container = _item.GetComponentInChildren<UIAnimationWidgetContainer>();
	        _animation = _item.GetComponentInChildren<KeyframeAnimator>();
	        _originalWidth = container.width;
	        _originalHeight = container.height;
	        
	        _originalWidth = Mathf.CeilToInt(_originalWidth * _targetScale);
        	_originalHeight = Mathf.CeilToInt(_originalHeight * _targetScale);
        	
        	if (!originalScale)
	        {
	            if (_originalWidth > _originalHeight) 
	            {
	                _item.height = _scaledHeight;
	                _item.width = _iconSize;
	            } 
	            else 
	            {
	                _item.height = _iconSize;
	                _item.width = _scaledWidth;
	            }
	
	            _scaledColliderWidth = _item.width;
	            _scaledColliderHeight = _item.height;
	        } 
	        else 
	        {
	            _item.width = _originalWidth;
	            _item.height = _originalHeight;
	            
	            _scaledColliderWidth = _item.width;
	            _scaledColliderHeight = _item.height;
	
	            if (_scaledColliderWidth < _minColliderSize)
	            {
	                _scaledColliderWidth =_minColliderSize;
	            }
	
	            if (_scaledColliderHeight < _minColliderSize)
	            {
	                _scaledColliderHeight =_minColliderSize;
	            }
	        }

	        _boxCollider.size = new Vector3(_scaledColliderWidth, _scaledColliderHeight, 0);
    	}
    }

    protected override void OnDragDropRelease(GameObject surface)
    {
        base.OnDragDropRelease(surface);
        // An item dropped while on the carousel leaves it only if the surface is not the carousel
        // collider, not a scroll-view drag surface, and the item is not parented to the grid.
        // Otherwise it stays with vertical-only movement.
        if (_isOverCarousel) 
        {
            if (surface != _carouselCollider.gameObject && surface.GetComponent<UIDragScrollView>() == null && mParent != _carouselGrid.gameObject.transform) 
            {            	
                restriction = Restriction.None;
                _isOverCarousel = false;
                ScaleUp();
            } 
            else 
            {
                restriction = Restriction.VerticalDynamic;
            }
        } 
        else
        {
            restriction = Restriction.None;
        }

        if (released != null)
        {
            released(this, surface);
        }
    }

    protected override void OnDragDropEnd()
    {
        // Keeps the dropped item within the bounds of its parent panel, when that parent has a
        // UIPanel.
        if (_constrainItemToPanel) 
        {
            UIPanel panel = mParent.GetComponent<UIPanel>();

            if (panel != null)
            {
                panel.ConstrainTargetToBounds(transform, true);
            }
        }

        // An item that ends up under the grid while still full size is turned back into a carousel
        // item.
        if (mParent == _carouselGrid.gameObject.transform && _isScaledUp) 
        {
            _isOverCarousel = true;
            ScaleDown();
            restriction = Restriction.VerticalDynamic;
        }
                
        if (dragStopped != null)
        {           
            dragStopped(this);
        }
    }

    public virtual void ReturnToCarousel()
    {  
        // mParent and the transform parent are both set to the grid. The item's UIDragScrollView
        // must exist; pointing it at the carousel's scroll view lets drags on the item scroll the
        // carousel. The grid is then marked changed and repositioned to lay the item out.
        mParent = _carouselGrid.gameObject.transform;
        gameObject.transform.parent = _carouselGrid.gameObject.transform;
        _isOverCarousel = true;
        ScaleDown();
        restriction = Restriction.VerticalDynamic;

        UIDragScrollView dragDrop = GetComponent<UIDragScrollView>();
        dragDrop.scrollView = _carouselCollider.GetComponentInChildren<UIScrollView>();

        NGUITools.MarkParentAsChanged(this.gameObject);
        _carouselGrid.Reposition();
    }

    protected override void OnDragDropStart()
    {        
        if (dragStarted != null)
        {
            dragStarted(this);
        }
        
        base.OnDragDropStart();
    }

    /// <summary>
    /// On every move a ray test against the carousel collider decides where the pointer is. A tween
    /// starts only when that differs from the stored state, so no tween restarts on every move.
    /// </summary>
    protected override void OnDragDropMove(Vector2 delta)
    {
        float distance;
        bool isOverCarousel = _carouselCollider.bounds.IntersectRay(UICamera.currentRay, out distance);

        if (_isScaledUp && _isOverCarousel == false && isOverCarousel == true) 
        {
            _isOverCarousel = true;
            ScaleDown();
        } 
        else if (_isScaledUp == false && _isOverCarousel == true && isOverCarousel == false) 
        {
            _isOverCarousel = false;
            ScaleUp();
        }

        base.OnDragDropMove(delta);
    }

    protected override void OnScale(float scaleScalar)
    {
        // The scalar is relative: width 100 with 0.1 becomes 110, and with -0.1 becomes 90,
        // because CeilToInt(-10) is -10.
        _item.width += Mathf.CeilToInt(_item.width * scaleScalar);
        _item.height += Mathf.CeilToInt(_item.height * scaleScalar);
        _scaledColliderWidth = _item.width;
        _scaledColliderHeight = _item.height;

        if (_scaledColliderWidth < _minColliderSize)
        {
            _scaledColliderWidth =_minColliderSize;
        }

        if (_scaledColliderHeight < _minColliderSize)
        {
            _scaledColliderHeight =_minColliderSize;
        }

        _boxCollider.size = new Vector3(_scaledColliderWidth, _scaledColliderHeight, 0);
    }

    public virtual void ScaleDown()
    {
        _isScaledUp = false;
        // Any running size tween on this object is cancelled first, so an up and a down tween
        // never run together.
        LeanTween.cancel(gameObject);
        LeanTween.value(gameObject, TweenUpdate, _transitionScalar, 0.0f, _transitionLength).setEase(LeanTweenType.easeOutElastic);
    }
    public virtual void ScaleUp()
    {
        _isScaledUp = true;
        LeanTween.cancel(gameObject);
        // easeOutElastic overshoots, so the scalar, and with it the size, briefly passes 1 before
        // settling.
        LeanTween.value(gameObject, TweenUpdate, _transitionScalar, 1.0f, _transitionLength).setEase(LeanTweenType.easeOutElastic);
    }

    protected virtual void TweenUpdate(float newScalar)
    {
        _transitionScalar = newScalar;
        
        if (_scaleItem) 
        {            
            // Linear interpolation: original 300, icon 100 and scalar 0.5 give 200. Nothing
            // changes unless _scaleItem is set.
            _item.width = Mathf.CeilToInt((_originalWidth - _scaledWidth) * _transitionScalar + _scaledWidth);
            _item.height = Mathf.CeilToInt((_originalHeight - _scaledHeight) * _transitionScalar + _scaledHeight);
            _scaledColliderWidth = _item.width;
            _scaledColliderHeight = _item.height;

            // When the original side is below the minimum, the collider grows toward
            // _minColliderSize instead of the widget size, so at full size it is never smaller
            // than that minimum.
            if (_originalWidth < _minColliderSize)
            {
                _scaledColliderWidth = Mathf.CeilToInt((_minColliderSize - _scaledWidth) * _transitionScalar + _scaledWidth);        
            }

            if (_originalHeight < _minColliderSize)
            {
                _scaledColliderHeight = Mathf.CeilToInt((_minColliderSize - _scaledHeight) * _transitionScalar + _scaledHeight);        
            }

            _boxCollider.size = new Vector3(_scaledColliderWidth, _scaledColliderHeight, 0);
        }
    }
    
    /// <summary>
    /// Clearing the events drops all subscribers together with the destroyed item.
    /// </summary>
    void OnDestroy()
    {
    	// Remove event handlers
    	dragStarted = null;
        released = null;
        dragStopped = null;
    }
}
