/*
 * Drives the puzzle screen. AddItem builds a hidden target slot in the puzzle grid and a matching
 * draggable piece in the carousel, both sized from the container and the grid dimensions. Drag and
 * release events from the pieces are passed on to subscribers. A PuzzleGameController set through
 * SetController reports progress, completion and carousel locking back, and the view answers
 * progress and completion with flashing alpha tweens. Update runs a hint timer that fades in the
 * image of a random empty slot after a pause without dragging, then fades it out again. LateUpdate
 * fits the reference image to its container's aspect ratio every frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Teldelix.Core;
using Teldelix.UI;

using Teldelix.Jalvavia.Controllers;
using Teldelix.Jalvavia.Managers;

namespace Teldelix.Jalvavia.UI
{
	public class PuzzleGameView : View
	{
	    public event Action PuzzleComplete;

        [SerializeField] private UIGrid carouselGrid;
        [SerializeField] private UIGrid puzzleGrid;
        [SerializeField] private UIWidget puzzleContainer;
        [SerializeField] private UIWidget gridWidget;
        [SerializeField] private BoxCollider scrollViewRegion;
        [SerializeField] private UIScrollView scrollView;
        /// <summary>
        /// Columns and rows of the puzzle; every sizing step divides the container size by these.
        /// </summary>
        [SerializeField] private int puzzleWidth = 3;
        [SerializeField] private int puzzleHeight = 3;

        [SerializeField] private UIWidget puzzleReferenceContainer;
        [SerializeField] private UI2DSprite puzzleReference;
        /// <summary>
        /// Pause before a hint appears, and how long it stays before hiding; each fade in or out
        /// takes a fifth of the duration, 0.3 s with the defaults.
        /// </summary>
        [SerializeField] private float hintIntervalInSeconds = 4.0f;
        [SerializeField] private float hintDurationInSeconds = 1.5f;

        [SerializeField] private UIButton closeButton;

        [SerializeField]
        private MultiTextureBackground _background;

        private PuzzleGameController controller;

        /// <summary>
        /// Time.time after which Update may show the next hint; the hint is hidden
        /// hintDurationInSeconds after this same time.
        /// </summary>
        private float nextHintTime;
        /// <summary>
        /// Slot whose image is shown as a hint, or null when none is up; while it is set,
        /// ResetHintTimer leaves nextHintTime alone, so the hide time stays fixed.
        /// </summary>
        private PuzzleSlot currentHint;        

        /// <summary>
        /// True between a forwarded drag start and the matching stop or release; Update holds back
        /// new hints while it is set.
        /// </summary>
        private bool dragging = false;

        /// <summary>
        /// Re-raised from every carousel piece that AddItem creates.
        /// </summary>
        public event Action<CarouselItem> puzzlePieceDragStarted;
        public event Action<CarouselItem> puzzlePieceDragStopped;
        public event Action<CarouselItem, GameObject> puzzlePieceReleased;

        /// <summary>
        /// Length of each flash sequence started by HighlightPuzzlePiece.
        /// </summary>
        private float puzzleTintTweenDurationInSeconds = 0.7f;

        public int getPuzzleWidth
        {
        	get { return puzzleWidth; }
        }

        public int getPuzzleHeight
        {
        	get { return puzzleHeight; }
        }

        public UIGrid CarouselGrid
        {
            get { return carouselGrid; }
        }

        public UIGrid PuzzleGrid
        {
            get { return puzzleGrid; }
        }

        void HandlePuzzleComplete()
        {
            if(PuzzleComplete != null)
                PuzzleComplete();
        }

        /// <summary>
        /// Handlers are removed from the old controller before being added to the new one, so a
        /// replaced controller no longer calls into this view; passing null just detaches.
        /// </summary>
        public void SetController(PuzzleGameController controller)
        {
            if (this.controller != null)
            {
                this.controller.onPuzzleProgress -= OnPuzzleProgress;
                this.controller.onPuzzleSolved -= OnPuzzleSolved;
                this.controller.onLockCarousel -= OnLockCarousel;
                this.controller.offLockCarousel -= OffLockCarousel;
            }

            this.controller = controller;

            if (this.controller != null)
            {
                this.controller.onPuzzleProgress += OnPuzzleProgress;
                this.controller.onPuzzleSolved += OnPuzzleSolved;
                this.controller.onLockCarousel += OnLockCarousel;
                this.controller.offLockCarousel += OffLockCarousel;
            }
        }

        /// <summary>
        /// Cell width is the container width divided by the column count and rounded up, e.g. 500 /
        /// 3 = 166.67 gives 167. The grid is then moved right by half a cell, so the first column's
        /// center sits half a cell in from the grid parent's origin.
        /// </summary>
        public void SetWidth(int width)
        {
        	puzzleWidth = width;
            puzzleGrid.cellWidth = Mathf.CeilToInt (puzzleContainer.width / (float)puzzleWidth);
            puzzleGrid.maxPerLine = puzzleWidth;
            puzzleGrid.Reposition ();

            Vector3 pos = puzzleGrid.transform.localPosition;
            pos.x = puzzleGrid.cellWidth / 2.0f;
            puzzleGrid.transform.localPosition = pos;
        }

        /// <summary>
        /// Works like SetWidth for rows and moves the grid down by half a cell; maxPerLine stays as
        /// it is, because the grid wraps by columns.
        /// </summary>
        public void SetHeight(int height)
        {
            puzzleHeight = height;
            puzzleGrid.cellHeight = Mathf.CeilToInt(puzzleContainer.height / (float)puzzleHeight);
            puzzleGrid.Reposition ();

            Vector3 pos = puzzleGrid.transform.localPosition;
            pos.y = -puzzleGrid.cellHeight / 2.0f;
            puzzleGrid.transform.localPosition = pos;
        }

        /// <summary>
        /// Lays out the grid from the serialized sizes before any SetWidth or SetHeight call. The
        /// grid offset uses integer division of the widget size, e.g. 600 / 3 / 2 = 100, while the
        /// cell sizes divide as floats and round up.
        /// </summary>
        protected override void OnViewAwake ()
        {
            base.OnViewAwake ();

            puzzleGrid.transform.localPosition = new Vector3 (puzzleContainer.width / puzzleWidth / 2, -puzzleContainer.height / puzzleHeight / 2, 0);

            puzzleGrid.cellWidth = Mathf.CeilToInt(puzzleContainer.width / (float)puzzleWidth);
            puzzleGrid.cellHeight = Mathf.CeilToInt(puzzleContainer.height / (float)puzzleHeight);
            puzzleGrid.maxPerLine = puzzleWidth;
            puzzleGrid.Reposition();

            EventDelegate.Add(closeButton.onClick, OnExitButton);
            // ResetButton is found by name among active scene objects, so it must be active when
            // the view wakes.
            EventDelegate.Add(GameObject.Find("ResetButton").GetComponent<UIButton>().onClick, OnResetButton);

            _background.Color = AppManager.ActiveLicense.LicenseColor;

            // Schedules the first hint hintIntervalInSeconds after wake.
            ResetHintTimer();
        }

		/// <summary>
		/// Adds one piece as a pair: a slot in the puzzle grid and a draggable copy in the
		/// carousel, both showing the same sprite. Cell sizes are read from puzzleGrid, so the
		/// width and height should be set before pieces are added.
		/// </summary>
		public void AddItem(Sprite item)
		{
			var slotGo = Instantiate(Resources.Load("UI/PuzzleGame/PuzzleSlot")) as GameObject;
            puzzleGrid.AddChild(slotGo.transform);
			slotGo.transform.position = Vector3.zero;
			slotGo.transform.localScale = new Vector3(1, 1, 1);

			//-----------------------------------
			// sizing dat thang
			var itemWidth = (int)puzzleGrid.cellWidth;
			var itemHeight = (int)puzzleGrid.cellHeight;

			var widgetItem = slotGo.GetComponent<UIWidget>();
			widgetItem.width = itemWidth;
			widgetItem.height = itemHeight;
		
			var dropCollider = slotGo.GetComponent<BoxCollider>();
			dropCollider.size = new Vector3(itemWidth, itemHeight);
		
			var spriteItem = slotGo.GetComponentInChildren<UI2DSprite>();
			spriteItem.sprite2D = item;
			// The slot's own image starts fully transparent.
			spriteItem.alpha = 0;

            //-----------------------------------
            var carouselGo = Instantiate(Resources.Load("UI/Carousel/PuzzleButton")) as GameObject;

			var carouselSprite = carouselGo.GetComponentInChildren<UI2DSprite>();
			carouselSprite.sprite2D = item;
            // The carousel sprite starts as near-transparent black; 0.01 is also the lowest alpha
            // PuzzleItemTintTweenUpdate sets.
            carouselSprite.color = new Color(0, 0, 0, 0.01f);

            var carouselItem = carouselGo.GetComponent<CarouselItem>();
		    carouselItem.CarouselCollider = scrollViewRegion;
		    carouselItem.CarouselGrid = carouselGrid;
            carouselItem.Initialize(false);
		    carouselItem.SetDepth(10);

			// The piece's drag size uses integer division, e.g. 500 / 3 = 166, one less than the
			// slot cell width of 167 from SetWidth.
			var itemPuzzlePieceWidth = puzzleContainer.width / puzzleWidth;
			var itemPuzzlePieceHeight = puzzleContainer.height / puzzleHeight;
			carouselItem.OverwriteOriginalSize(itemPuzzlePieceWidth, itemPuzzlePieceHeight);
	
			// OnViewDestroy removes these handlers for tagged children of the view.
			carouselItem.dragStarted += OnDragStarted;
			carouselItem.dragStopped += OnDragStopped;
			carouselItem.released += OnReleased;

            // After parenting, the position and scale are set again so the piece starts at unit
            // scale wherever it was created.
            carouselGrid.AddChild(carouselGo.transform);
			carouselGo.transform.position = Vector3.zero;
			carouselGo.transform.localScale = new Vector3(1, 1, 1);
		}

		/// <summary>
		/// Forwards the drag only when someone listens; the dragging flag, which pauses hints, is
		/// set only in that case as well.
		/// </summary>
		private void OnDragStarted(CarouselItem puzzlePiece)
		{
			if(puzzlePieceDragStarted != null)
			{
				puzzlePieceDragStarted(puzzlePiece);

				dragging = true;
			}
		}

		/// <summary>
		/// Clears dragging and restarts the hint countdown, again only when a listener exists; the
		/// countdown does not move while a hint is on screen.
		/// </summary>
		private void OnDragStopped(CarouselItem puzzlePiece)
		{
			if(puzzlePieceDragStopped != null)
			{
				puzzlePieceDragStopped(puzzlePiece);

	            dragging = false;
	            ResetHintTimer();
			}
		}

		/// <summary>
		/// Before forwarding the drop target, the carousel scroll view is eased back inside its
		/// bounds; false means animated rather than instant.
		/// </summary>
		private void OnReleased(CarouselItem puzzlePiece, GameObject surface)
		{
			if(puzzlePieceReleased != null)
			{
	            scrollView.RestrictWithinBounds(false);

				puzzlePieceReleased(puzzlePiece, surface);

				dragging = false;
	            ResetHintTimer();
			}
		}

		/// <summary>
		/// A piece reported by the controller flashes at once, with no delay.
		/// </summary>
		private void OnPuzzleProgress(CarouselItem puzzlePiece)
		{
            HighlightPuzzlePiece(puzzlePiece, 0);
		}

        /// <summary>
        /// While locked, gridWidget's anchors are recalculated every frame; OffLockCarousel returns
        /// them to being computed only at start.
        /// </summary>
        private void OnLockCarousel()
        {
            // We need to lock the widget, but only the one 
            // deeper down the hierarchy.
            gridWidget.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
        }

        private void OffLockCarousel()
        {
            gridWidget.updateAnchors = UIRect.AnchorUpdate.OnStart;
        }

		/// <summary>
		/// Flashes every placed piece in slot order, 0.07 s apart; the delay also grows for empty
		/// slots, so the third slot starts at 0.14 s even when the second is empty.
		/// </summary>
		private void OnPuzzleSolved()
		{
            float delay = 0.0f;
			foreach(var slot in puzzleContainer.GetComponentsInChildren<PuzzleSlot>())
			{
				var puzzlePiece = slot.GetComponentInChildren<CarouselItem>();
                if (puzzlePiece != null)
                {
                    HighlightPuzzlePiece(puzzlePiece, delay);
                }
                delay += 0.07f;
			}
		}

        /// <summary>
        /// Sets the piece to half-transparent white, then, after the delay, tweens 0 to 1 over
        /// puzzleTintTweenDurationInSeconds, passing the sprite to PuzzleItemTintTweenUpdate.
        /// Throws if the carousel item has no UI2DSprite below it.
        /// </summary>
        private void HighlightPuzzlePiece(CarouselItem puzzlePiece, float delay)
        {
            var puzzleImage = puzzlePiece.GetComponentInChildren<UI2DSprite>();
            if (!puzzleImage)
            {
                throw new Exception("Expected an sprite somewhere in carousel item");
            }

            puzzleImage.color = new Color(1, 1, 1, 0.5f);

            LeanTween.value(gameObject,
                            PuzzleItemTintTweenUpdate,
                            0,
                            1.0f,
                            puzzleTintTweenDurationInSeconds)
                    .setEase(LeanTweenType.linear)
                    .setOnUpdateParam(puzzleImage)
                    .setDelay(delay);
        }

        private void PuzzleItemTintTweenUpdate(float value, object obj)
        {
            var pieceImage = (UI2DSprite)obj;

            int numFlashes = 3; // flash 3ish times
            // Alpha is |sin(3πv)| scaled by (1 − v). It peaks near v = 1/6, 1/2 and 5/6 at about
            // 0.83, 0.5 and 0.17 and reaches 0 at v = 1, where the floor below keeps 0.01.
            float newalpha = (float)(Math.Abs(Math.Sin(value * Math.PI * numFlashes)) * (1.0f - value)); 
            if (newalpha < 0.01f)
            {
                newalpha = 0.01f;
            }
                        
            pieceImage.color = new Color(1, 1, 1, newalpha);
        }
	
		/// <summary>
		/// LateUpdate reads this sprite's texture size every frame, so a sprite should be set
		/// before the view first updates.
		/// </summary>
		public void SetPuzzleReferenceImage(Sprite sprite)
		{
			puzzleReference.sprite2D = sprite;


		}

		/// <summary>
		/// Unsubscribes the drag handlers from direct children of the view tagged puzzleButton;
		/// each such child is expected to carry a CarouselItem.
		/// </summary>
		protected override void OnViewDestroy ()
		{
            foreach (Transform child in transform)
            {
                if (child.tag == "puzzleButton")
                {
                    var puzzlePiece = child.GetComponent<CarouselItem>();
                    puzzlePiece.dragStarted -= OnDragStarted;
                    puzzlePiece.dragStopped -= OnDragStopped;
                    puzzlePiece.released -= OnReleased;
                }
            }
        }

        /// <summary>
        /// Restarts the countdown only when no hint is showing, so drags during a hint can't push
        /// back its hide time. Example: a reset at t = 10 with the default 4 s interval puts the
        /// next hint just after t = 14.
        /// </summary>
        void ResetHintTimer()
        {
            if (currentHint == null)
            {
                nextHintTime = Time.time + hintIntervalInSeconds;
            }
        }

        /// <summary>
        /// Picks a random slot with no CarouselItem under it and fades its CorrectPiece alpha from
        /// 0 to 0.5 over a fifth of hintDurationInSeconds. When every slot is filled, it only
        /// reschedules.
        /// </summary>
        void ShowHint()
        {
            currentHint = null;

            PuzzleSlot[] slots = puzzleContainer.GetComponentsInChildren<PuzzleSlot>();

            List<PuzzleSlot> emptySlots = new List<PuzzleSlot>();

            foreach (PuzzleSlot slot in slots)
            {
                CarouselItem puzzlePiece = slot.GetComponentInChildren<CarouselItem>();

                if (puzzlePiece == null)
                {
                    emptySlots.Add(slot);
                }
            }

            if (emptySlots.Count > 0)
            {
                int index = UnityEngine.Random.Range(0, emptySlots.Count);
                currentHint = emptySlots[index];
            }

            if (currentHint != null)
            {
                LeanTween.value(gameObject,
                                HintTweenUpdate,
                                0,
                                0.5f,
                                hintDurationInSeconds * 0.2f)
                        .setEase(LeanTweenType.linear)
                        .setOnUpdateParam(currentHint);
            }
            else
            {
                // No empty slot. Try again later.
                ResetHintTimer();
            }
        }

        /// <summary>
        /// Fades the current hint from 0.5 back to 0 in the same time, clears it, and schedules the
        /// next hint a full interval later.
        /// </summary>
        void HideHint()
        {
            LeanTween.value(gameObject,
                            HintTweenUpdate,
                            0.5f,
                            0,
                            hintDurationInSeconds * 0.2f)
                    .setEase(LeanTweenType.linear)
                    .setOnUpdateParam(currentHint);

            // Cleared after the tween starts, since the tween keeps its own reference through
            // setOnUpdateParam; ResetHintTimer below only reschedules once currentHint is null.
            currentHint = null;

            ResetHintTimer();
        }

        /// <summary>
        /// Shared by the show and hide tweens; the slot arrives as the tween's update parameter.
        /// </summary>
        void HintTweenUpdate(float alpha, object param)
        {
            var puzzleSlot = (PuzzleSlot)param;
            puzzleSlot.CorrectPiece.alpha = alpha;
        }

        /// <summary>
        /// A hint appears once time passes nextHintTime, if none is up and no drag is active, and
        /// hides after hintDurationInSeconds more. With the defaults, a hint shown at t = 14 hides
        /// after t = 15.5. An active drag delays showing a hint but never hiding one.
        /// </summary>
        public void Update()
        {
            bool canShowHint = !dragging;

            if (currentHint == null && canShowHint && Time.time > nextHintTime)
            {
                ShowHint();
            }

            if (currentHint != null && Time.time > nextHintTime + hintDurationInSeconds)
            {
                HideHint();
            }

            return;
        }

        /// <summary>
        /// Fits the reference image each frame by comparing aspect ratios. A 400×400 container
        /// (ratio 1) with an 800×400 texture (ratio 2) takes the first branch: left, right and
        /// bottom follow the container, the top is freed, and the height becomes 400 / 2 = 200. A
        /// relatively taller image takes the other branch: the height fills the container, width =
        /// height × ratio, and the image moves to its parent's origin.
        /// </summary>
        public void LateUpdate()
        {
            float containerRatio = (float)puzzleReferenceContainer.width / (float)puzzleReferenceContainer.height;
            float imageRatio = (float)puzzleReference.sprite2D.texture.width / (float)puzzleReference.sprite2D.texture.height;

            if (containerRatio < imageRatio)
            {
                // Widen the page
                puzzleReference.topAnchor.target = null;
                puzzleReference.bottomAnchor.target = puzzleReferenceContainer.transform;
                puzzleReference.leftAnchor.target = puzzleReferenceContainer.transform;
                puzzleReference.rightAnchor.target = puzzleReferenceContainer.transform;

                puzzleReference.topAnchor.absolute = 0;
                puzzleReference.bottomAnchor.absolute = 0;
                puzzleReference.leftAnchor.absolute = 0;
                puzzleReference.rightAnchor.absolute = 0;

                puzzleReference.height = Mathf.FloorToInt(puzzleReference.width / imageRatio);
            }
            else
            {
                puzzleReference.height = puzzleReferenceContainer.height;

                puzzleReference.topAnchor.target = puzzleReferenceContainer.transform;
                puzzleReference.bottomAnchor.target = puzzleReferenceContainer.transform;
                puzzleReference.leftAnchor.target = null;
                puzzleReference.rightAnchor.target = null;

                puzzleReference.topAnchor.absolute = 0;
                puzzleReference.bottomAnchor.absolute = 0;
                puzzleReference.leftAnchor.absolute = 0;
                puzzleReference.rightAnchor.absolute = 0;

                puzzleReference.width = Mathf.FloorToInt(puzzleReference.height * imageRatio);
                puzzleReference.transform.localPosition = Vector3.zero;
            }
        }

        /// <summary>
        /// Re-lays out the carousel grid, then the puzzle grid.
        /// </summary>
        public void Reposition()
        {
            carouselGrid.Reposition();
            puzzleGrid.Reposition();
        }

        /// <summary>
        /// Exit and reset are ignored until a controller is set.
        /// </summary>
        public void OnExitButton()
        {
            if (controller != null)
                controller.Exit();
        }

        public void OnResetButton()
        {
            if (controller != null)
                controller.Reset();
        }

        /// <summary>
        /// Moving nextHintTime to now lets Update show a hint on the next frame where time has
        /// passed it and no drag is active.
        /// </summary>
        public void OnHintButton()
        {
            // If we're not currently showing a hint, show one now, and reset the timer
            if (currentHint == null)
                nextHintTime = Time.time;
        }
    }
}
