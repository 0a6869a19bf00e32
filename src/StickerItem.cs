/*
 * A carousel sticker that can hold a stack. Count sets cloneOnDrag and shows a tinted copy behind
 * the item while more than one is stacked. OnClone sets up each dragged copy and raises `cloned`,
 * and StartDragging takes one off the stack. Merging waits for SpringPosition.onFinished: one
 * sticker of a pair is destroyed when its spring ends and the other gains one Count. TweenUpdate
 * fades the background, stack copy and new badge as the item scales.
 */
using System;
using UnityEngine;

public class StickerItem : CarouselItem
{
    [SerializeField]
    private UISprite _background;
    [SerializeField]
    private UISprite _new;
    [SerializeField]
    private UIWidget _multipleTexture;

	[SerializeField]
	private SpringPosition _springPosition;

	[SerializeField]
    private Color _multipleColor = new Color(1f, 1f, 1f, 1f);

	
    private int _count;
    private Guid _instanceId;
    /// <summary>
    /// True while the item counts as in the carousel; dragging, dropping elsewhere, cloning and
    /// original-scale init set it false.
    /// </summary>
    private bool _inCarousel = true;

	public event Action<StickerItem> cloned;

	public UIWidget MultipleWidget
    {
        get
        {
            return _multipleTexture;
        }
    }
	public SpringPosition Spring
	{
		get
		{
			return _springPosition;
		}
	}
    public Guid InstanceId
    {
        get { return _instanceId; }
        set { _instanceId = value; }
    }
	
	public bool IsTransitioning 
	{
		get
		{
			return _springPosition.enabled;
		}
	}

	public bool IsNew 
    {
        get { return _new.gameObject.activeSelf; }
        set { _new.gameObject.SetActive(value); }
    }
	
	public bool InCarousel
	{
		get
		{
			return _inCarousel;
		}
		set
		{
			_inCarousel = value;
		}
	}
	
	public int Count
	{
		get
		{
			return _count;
		}

		// Above 1, dragging clones and the stack copy shows; 1 or less turns both off, e.g. going
		// from 2 to 1 hides the copy.
		set
        {
            _count = value;
            if (_count > 1)
            {
                cloneOnDrag = true;
                _multipleTexture.gameObject.SetActive(true);
            }
            else
            {
                cloneOnDrag = false;
                _multipleTexture.gameObject.SetActive(false);
            }
		}
	}
	
	public override void Initialize(bool originalScale = true)
	{
		base.Initialize(originalScale);
		
		// Original scale means outside the carousel, so the background is hidden; otherwise the
		// carousel look with a full background is used.
		if(originalScale)
		{
			_inCarousel = false;
			_background.alpha = 0f;
		}
		else
		{
			_inCarousel = true;
			_background.alpha = 1f;
		}
		
		// The stack copy is built once: the first call clones Item under _multipleTexture, and
		// later calls only resize that copy to ScaledWidth and ScaledHeight.
		if(_multipleTexture.transform.childCount == 0)
		{
			var multTex = NGUITools.AddChild(_multipleTexture.gameObject, Item.gameObject);
			if(IsAnimation)
			{
				InitializeMultipleAnimation();

				var multWidget = multTex.GetComponentInChildren<UIAnimationWidgetContainer>();
				multWidget.Color = _multipleColor;

				var multAnimWidg = multTex.GetComponent<UIAnimationWidget>();
                multAnimWidg.width = ScaledWidth;
                multAnimWidg.height = ScaledHeight;

				var itemPanel = Item.GetComponentInChildren<UIPanel>();
				var multPanel = multTex.GetComponentInChildren<UIPanel>();
				// One panel depth below the item's panel, so the copy draws behind it; the sprite
				// branch does the same with widget depth.
				multPanel.depth = itemPanel.depth - 1;
			}
			else
			{
				var multSprite = multTex.GetComponent<UI2DSprite>();
				multSprite.depth = _sprite.depth - 1;
				multSprite.color = _multipleColor;
				multSprite.width = ScaledWidth;
				multSprite.height = ScaledHeight;
			}
		}
		else
		{
			if(IsAnimation)
			{
				InitializeMultipleAnimation();
				var multAnimWidg = _multipleTexture.GetComponentInChildren<UIAnimationWidget>();
                multAnimWidg.width = ScaledWidth;
                multAnimWidg.height = ScaledHeight;
			}
			else
			{
				var multSprite = _multipleTexture.GetComponentInChildren<UI2DSprite>();
				multSprite.width = ScaledWidth;
				multSprite.height = ScaledHeight;
			}
		}
	}

	/// <summary>
	/// Subclass hook run before an animated stack copy is configured; it does nothing here.
	/// </summary>
	protected virtual void InitializeMultipleAnimation()
    {
    }
	
	/// <summary>
	/// Once this sticker's spring finishes it destroys itself.
	/// </summary>
	public void DestroyOnMerge()
	{
		_springPosition.onFinished += OnMergeDestroy;
		_inCarousel = true;
	}

	public void HandleMerge()
	{
		_springPosition.onFinished += OnStickerMerge;
	}

	/// <summary>
	/// Whichever sticker of the pair is outside the carousel is the one destroyed. Its spring
	/// carries both handlers, so when it finishes the carousel sticker's OnStickerMerge adds one to
	/// that sticker's Count.
	/// </summary>
	public void MergeSticker(StickerItem otherSticker)
	{
		if(_inCarousel) //// current sticker has been merged_into current sticker is in the Carousel
		{
			otherSticker.Spring.onFinished += OnStickerMerge;
			otherSticker.DestroyOnMerge();
		}
		else //// current sticker is in touch and collided with the carousel
		{
			Spring.onFinished += otherSticker.OnStickerMerge;
			DestroyOnMerge();
		}
	}
	
	/// <summary>
	/// A copy let go over the carousel springs onto the carousel item of the same sticker and merges
	/// into it.
	/// </summary>
	public void MergeIntoCarousel()
	{
		// IsOverCarousel is checked before each child. The loop stops at the first other
		// StickerItem with the same ContentId, then springs this object toward that item's
		// position at strength 15, and the spring's end runs the merge.
		for(int i = 0; IsOverCarousel && i < CarouselGrid.transform.childCount; i++)
		{
			StickerItem stack = CarouselGrid.transform.GetChild(i).GetComponent<StickerItem>();
			if(stack != this && stack.ContentId.Equals(ContentId))
			{
				MergeSticker(stack);
				SpringPosition.Begin(gameObject, stack.transform.localPosition, 15f);
				break;
			}
		}
	}
	
	private void OnMergeDestroy()
	{
		Destroy(gameObject);
	}

	/// <summary>
	/// Adds one to the stack; the Count setter shows the stack copy once the count passes 1.
	/// </summary>
	public void OnStickerMerge()
	{
		Spring.onFinished -= OnStickerMerge;
		Count++;
	}

	protected override void OnDragDropEnd()
	{
		base.OnDragDropEnd();
		// A drop away from the carousel takes the item out and clears its new badge.
		if(!_isOverCarousel)
		{
			_inCarousel = false;
			if(IsNew) IsNew = false;
		}
	}

	protected override void OnDragDropStart()
	{
		// Setting Count to 1 also clears cloneOnDrag and hides the stack copy before the base drag
		// logic runs.
		if(cloneOnDrag)
		{
			Count = 1;
		}

		_inCarousel = false;
		base.OnDragDropStart();
	}

	protected override void StartDragging()
	{
		base.StartDragging();

		// Only stacks above 1 are reduced, so this step never takes Count below 1.
		if(_count > 1) 
		{
			Count--;
		}
	}

	/// <summary>
	/// The copy gets carousel-style init, this item's sizes and ids, and a fresh InstanceId, and is
	/// marked outside the carousel before `cloned` is raised.
	/// </summary>
	protected override void OnClone(UITransformItem item)
	{
		(item as StickerItem).Initialize(false);
		(item as StickerItem).CarouselGrid = CarouselGrid;
		(item as StickerItem).OriginalWidth = OriginalWidth;
		(item as StickerItem).OriginalHeight = OriginalHeight;
		(item as StickerItem).ScaledWidth = ScaledWidth;
		(item as StickerItem).ScaledHeight = ScaledHeight;
		(item as StickerItem).SortId = SortId;
		(item as StickerItem).InstanceId = Guid.NewGuid();
		(item as StickerItem).ContentId = ContentId;
		(item as StickerItem).InCarousel = false;
		
		if(IsNew) IsNew = false;

		if(cloned != null)
			cloned(item as StickerItem);
	}
	
	protected override void TweenUpdate(float newScalar)
	{
		base.TweenUpdate(newScalar);
		if(Count > 1)
		{
			// Alpha is 1 - newScalar: at 0 fully visible, at 1 fully hidden; the stack copy fades
			// only when more than one is stacked.
			_multipleTexture.alpha = -(newScalar - 1f);
		}
		_background.alpha = -(newScalar - 1f);
		if(IsNew)
		{
			_new.alpha = -(newScalar - 1f);
		}
	}

	private void OnDestroy()
    {
        // Clearing the event drops all handlers together with this object.
        cloned = null;
	}
}
