/*
 * Shows a weekly chart of four task rows by seven day columns, with one toggle per cell, an
 * editable name and a sticker slot per row, a title field, a sticker carousel and a stage-based
 * progress animation. Initialize fills the chart from saved tasks and owned stickers and then
 * attaches the cell and slot handlers, so those edits are reported only after it has run. User
 * actions leave the view as events, and the caller pushes state back through SetTitleText,
 * SetTaskText, UpdateChartProgress, ResetAnimation and the reset helpers. _currentChartProgress is
 * the one piece of progress state, and UpdateChartProgress compares against it to choose an
 * animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Teldelix.Core;
using Teldelix.Core.Utilities;
using Teldelix.UI;
using Teldelix.Jalvavia.Data;
using UnityEngine;

namespace Teldelix.Jalvavia.UI
{
	public class DailyChartView : View
	{
		private const int _numRows = 4;
		/// <summary>
		/// _toggles is read row by row, so the cell at row 2, column 3 is index 2 * 7 + 3 = 17.
		/// </summary>
		private const int _numColumns = 7;
		/// <summary>
		/// Scales a 0 to 1 progress value into a stage number, so a progress of 1.0 gives stage 5.
		/// </summary>
		private const int _numAnimationStages = 5;

		public event Action ViewStarted;
		public event Action Close;
		public event Action Reset;
		/// <summary>
		/// Arguments are row, column and the toggle's new checked value.
		/// </summary>
		public event Action<int, int, bool> GridCellChanged;
		public event Action<CarouselItem> stickerDragStarted;
		public event Action<CarouselItem> stickerDragStopped;
		public event Action<CarouselItem, int> stickerRemoved;
		public event Action<CarouselItem, GameObject, int> stickerReleased;
		/// <summary>
		/// Carries the new stage and the step taken: +1 or -1 from UpdateChartProgress, and always
		/// -1 while ResetAnimation plays.
		/// </summary>
		public event Action<DAILY_CHART_PROGRESS, int> animationChanged;
		public event Action completedAnimationPlayed;
		public event Action<string> TitleTextChanged;
		public event Action<string, int> TaskTextChanged;

		[SerializeField]
		private List<UIToggle> _toggles;
		[SerializeField]
		private List<StickerSlot> _stickerSlots;
		[SerializeField]
		private List<GameObject> _stickerGlows;
		[SerializeField]
		private List<UIInput> _taskTitles;
		[SerializeField]
		private List<UILabel> _dayTitles;
		[SerializeField]
		private UIInput _titleInput;
		[SerializeField]
		private UIButton _closeButton;
		[SerializeField]
		private UIButton _resetButton;
		[SerializeField]
		private UIGrid _carouselGrid;
		[SerializeField]
		private BoxCollider _carouselCollider;

		[SerializeField]
		private AnimatedObject _progressAnimation;
		[SerializeField]
		private KeyframeAnimator _confettiAnimation;
		[SerializeField]
		private WidgetScaleToFit _chartFit;

		/// <summary>
		/// Starts at the enum's zero value and is changed only by UpdateChartProgress.
		/// </summary>
		private DAILY_CHART_PROGRESS _currentChartProgress;

		protected override void OnViewStart()
		{
			EventDelegate.Add(_closeButton.onClick, OnCloseButtonClicked);
			EventDelegate.Add(_resetButton.onClick, OnResetButtonClicked);
			EventDelegate.Add(_titleInput.onChange, OnTitleTextChanged);

			foreach (var task in _taskTitles)
			{
				EventDelegate.Add(task.onChange, OnTaskTextChanged);
			}

			// Parks the confetti animator at a fixed keyframe; UpdateChartProgress rewinds it to
			// keyframe 0 when the chart completes.
			_confettiAnimation.GoToKeyframe(59);
			_confettiAnimation.AnimationComplete += OnConfettiAnimationDone;

			// Raised last, so listeners see the button and text handlers already in place.
			if (ViewStarted != null)
				ViewStarted();
		}

		protected override void OnViewDestroy()
		{
			EventDelegate.Remove(this._closeButton.onClick, OnCloseButtonClicked);
			EventDelegate.Remove(this._resetButton.onClick, OnResetButtonClicked);
			EventDelegate.Remove(this._titleInput.onChange, OnTitleTextChanged);

			_confettiAnimation.AnimationComplete -= OnConfettiAnimationDone;

			foreach (var task in _taskTitles)
			{
				EventDelegate.Remove(task.onChange, OnTaskTextChanged);
			}

			foreach (var stickerSlot in _stickerSlots)
			{
				stickerSlot.StickerRemoved -= OnStickerRemoved;
			}
		}


		public void Initialize(ChartTaskEntry[] tasks, KeyValuePair<UnlockableContentDataEntry, UI2DSprite>[] stickers)
		{
			// Runs first so that CalculatedScale is current for the sticker sizing below.
			_chartFit.Adjust();

			// Create a list of the unassigned  stickers
			var prefab = Resources.Load<CarouselItem>("UI/Carousel/ChartStickerButton");

			// Keyed by content ID, so a duplicate ID makes Add throw; rows remove the stickers
			// they claim and whatever is left goes to the carousel.
			var unassignedStickers = new Dictionary<Guid, KeyValuePair<UnlockableContentDataEntry, UI2DSprite>>(new SimpleEqualityComparer<Guid>());
			// Keeps the input order, and a sprite's index here becomes its item's SortId.
			var stickerSorting = new List<UI2DSprite>();
			
			foreach (var stickerDef in stickers)
			{
				unassignedStickers.Add(stickerDef.Key.contentData.ID, stickerDef);
				stickerSorting.Add(stickerDef.Value);
			}

			// With no tasks, no row claims a sticker and all of them go to the carousel.
			if (tasks.Length > 0)
			{
				// populate the text boxes
				var taskLookup = new Dictionary<int, ChartTaskEntry>(new SimpleEqualityComparer<int>());
				// Add throws if two tasks share a Row; rows outside 0 to 3 are stored but never
				// read by the loop below.
				foreach (var task in tasks)
					taskLookup.Add(task.Row, task);

				for (int i = 0; i < _numRows; ++i)
				{
					if (!taskLookup.ContainsKey(i))
						continue;

					ChartTaskEntry task = taskLookup[i];

					if(!string.IsNullOrEmpty(task.Name))
						_taskTitles[i].value = task.Name;

					for (int j = 0; j < _numColumns; ++j)
					{
						int k = i * _numColumns + j;

						ChartSlotEntry slotEntry;
						// Days with no entry leave their toggle at its existing value.
						if (task.Get(j, out slotEntry))
							_toggles[k].value = slotEntry.Completed;
					}

					// A sticker goes to the first row that names it, since it is then removed; IDs
					// that are empty or not among the given stickers are ignored.
					if (!task.Sticker.Equals(Guid.Empty) && unassignedStickers.ContainsKey(task.Sticker))
					{
						var sticker = unassignedStickers[task.Sticker];
						unassignedStickers.Remove(task.Sticker);
						int stickerSortValue = stickerSorting.IndexOf(sticker.Value);
							
						// assign sticker to the row
						var stickerItem = CreateBasicStickerItem(prefab, sticker.Value, UITransformItem.Restriction.None);

						(stickerItem as ChartStickerItem).SetParent(_stickerSlots[i].transform);

						stickerItem.ContentId = sticker.Key.contentData.ID;
						stickerItem.transform.position = Vector3.zero;

						// The scale at which the chart was designed at
						float designedScale = 1.0f / _chartFit.CalculatedScale;
						// Cancels the chart's fitted scale, e.g. a CalculatedScale of 0.8 gives a
						// local scale of 1.25.
						stickerItem.transform.localScale = new Vector3(designedScale, designedScale, designedScale);

						stickerItem.Initialize(true);

						if (stickerSortValue != -1)
							stickerItem.SortId = stickerSortValue;

						// The stored size is the scaled size times the chart scale, e.g. a
						// ScaledWidth of 100 at scale 0.8 gives 80.
						int width = Mathf.RoundToInt(stickerItem.ScaledWidth * _chartFit.CalculatedScale);
						int height = Mathf.RoundToInt(stickerItem.ScaledHeight * _chartFit.CalculatedScale);

						stickerItem.OverwriteOriginalSize(width, height);

						// task.Row equals i here, as the task was looked up by i.
						_stickerSlots[task.Row].PlaceSticker(stickerItem);
					}
				}
			}


			// create the rest of the stickers
			foreach (var kvp in unassignedStickers.Values)
			{
				int stickerSortValue = stickerSorting.IndexOf(kvp.Value);

				// Carousel stickers use the VerticalDynamic restriction and Initialize(false),
				// unlike placed stickers, which use no restriction and Initialize(true).
				var itm = CreateBasicStickerItem(prefab, kvp.Value, UITransformItem.Restriction.VerticalDynamic);

				itm.transform.parent = _carouselGrid.transform;
				itm.ContentId = kvp.Key.contentData.ID;
				itm.transform.position = Vector3.zero;
				itm.transform.localScale = Vector3.one;

				itm.Initialize(false);

				if (stickerSortValue != -1)
					itm.SortId = stickerSortValue;

				int width = Mathf.RoundToInt(itm.ScaledWidth * _chartFit.CalculatedScale);
				int height = Mathf.RoundToInt(itm.ScaledHeight * _chartFit.CalculatedScale);

				itm.OverwriteOriginalSize(width, height);
			}

			// Adjust carousel to spread out stickers
			// It seems this adjust needs to be made after the sticker is assigned sorting value
			this._carouselGrid.Reposition();

			// Attached after the saved values were applied above, so that loading them does not
			// raise GridCellChanged.
			foreach (var toggle in _toggles)
				EventDelegate.Add(toggle.onChange, OnCellChanged);

			foreach (var slot in _stickerSlots)
				slot.StickerRemoved += OnStickerRemoved;
		}

		public void ResetChart()
		{
			foreach (var toggle in _toggles)
				toggle.Set(false);
		}

		public void ReturnAllStickersToCarousel()
		{
			foreach (var slot in _stickerSlots)
			{
				slot.ReturnStickerToCarousel();
			}
		}

		/// <summary>
		/// Does nothing at no progress; otherwise it plays the regression for the current stage,
		/// with STAGE_4 and COMPLETE sharing REGRESS_4, followed by the empty loop, and a coroutine
		/// reports each stage as the animation passes it. _currentChartProgress is left unchanged.
		/// </summary>
		public void ResetAnimation()
		{
			if (_currentChartProgress != DAILY_CHART_PROGRESS.NO_PROGRESS)
			{
				DAILYCHART_ANIMATIONS animationIdx = DAILYCHART_ANIMATIONS.REGRESS_1;

				switch (_currentChartProgress)
				{
					case DAILY_CHART_PROGRESS.STAGE_1:
						animationIdx = DAILYCHART_ANIMATIONS.REGRESS_1;
						break;
					case DAILY_CHART_PROGRESS.STAGE_2:
						animationIdx = DAILYCHART_ANIMATIONS.REGRESS_2;
						break;
					case DAILY_CHART_PROGRESS.STAGE_3:
						animationIdx = DAILYCHART_ANIMATIONS.REGRESS_3;
						break;
					case DAILY_CHART_PROGRESS.STAGE_4:
					case DAILY_CHART_PROGRESS.COMPLETE:
						animationIdx = DAILYCHART_ANIMATIONS.REGRESS_4;
						break;
				}

				_progressAnimation.PlaySequences((int) animationIdx, (int)DAILYCHART_ANIMATIONS.EMPTY_LOOP);
				StartCoroutine(ResetAnimationProgress ());
			}
		}

		public void SetTitleText(string title)
		{
			this._titleInput.value = title;
		}

		public void SetTaskText(int row, string text)
		{
			this._taskTitles[row].value = text;
		}

		public void EnableStickerGlow(int row, bool enable)
		{
			// Rows outside the glow list are ignored rather than throwing.
			if (row < this._stickerGlows.Count && row >= 0)
			{
				this._stickerGlows[row].SetActive(enable);
			}
		}

		private IEnumerator ResetAnimationProgress()
		{
			// The poll runs every frame and can see the same keyframe on several frames, so each
			// flag keeps its stage from being reported twice.
			bool step1_done = false, step2_done = false, step3_done = false, step4_done = false;

			// Runs until the animator stops, reporting four fixed keyframes as STAGE_3, STAGE_2,
			// STAGE_1 and NO_PROGRESS in turn.
			while (_progressAnimation.Animator.State != KeyframeAnimatorState.Stopped)
			{
				var currentFrame = _progressAnimation.Animator.CurrentKeyframe;

				switch (currentFrame)
				{
					case 237:
						if (!step1_done)
						{
							step1_done = true;
							if (this.animationChanged != null)
								this.animationChanged(DAILY_CHART_PROGRESS.STAGE_3, -1);
						}
						break;
					case 258:
						if (!step2_done)
						{
							step2_done = true;
							if (this.animationChanged != null)
								this.animationChanged(DAILY_CHART_PROGRESS.STAGE_2, -1);
						}
						break;
					case 280:
						if (!step3_done)
						{
							step3_done = true;
							if (this.animationChanged != null)
								this.animationChanged(DAILY_CHART_PROGRESS.STAGE_1, -1);
						}
						break;
					case 301:
						if (!step4_done)
						{
							step4_done = true;
							
							if (this.animationChanged != null)
								this.animationChanged(DAILY_CHART_PROGRESS.NO_PROGRESS, -1);
						}
						break;
				}

				yield return new WaitForEndOfFrame();
			}
		}

		/// <summary>
		/// The new stage is always the truncated 5 × progress; the delta only skips unchanged calls
		/// and picks a direction. E.g. progress 0.45 gives stage 2.25, which truncates to 2, so if
		/// the current stage casts to 1 the delta is +1 and the chart plays one forward step.
		/// Progress 1.0 gives 5 and 0.99 gives 4.
		/// </summary>
		public void UpdateChartProgress(float progress, bool interpolate)
		{
			float stage = _numAnimationStages * progress;

			var deltaProgress = (int)stage - (int) _currentChartProgress;

			// Same stage: no animation, no event and no state change.
			if (deltaProgress == 0)
				return;

			var newProgress = (DAILY_CHART_PROGRESS)((int) _currentChartProgress + deltaProgress);

			// Backward animating by more than one stage not supported
			if (deltaProgress > 1 || deltaProgress < -1)
				interpolate = false;

			if (interpolate)
			{
				// Forward: a one-shot transition, then that stage's loop; COMPLETE reuses
				// STAGE4_LOOP and also starts the confetti.
				if (deltaProgress > 0)
				{
					switch (newProgress)
					{
						case DAILY_CHART_PROGRESS.STAGE_1:
							_progressAnimation.PlayOnceThenLoop((int) DAILYCHART_ANIMATIONS.PROGRESS_1, (int) DAILYCHART_ANIMATIONS.STAGE1_LOOP);
							break;
						case DAILY_CHART_PROGRESS.STAGE_2:
							_progressAnimation.PlayOnceThenLoop((int) DAILYCHART_ANIMATIONS.FORWARD_STAGE_1,
								(int) DAILYCHART_ANIMATIONS.STAGE2_LOOP);
							break;
						case DAILY_CHART_PROGRESS.STAGE_3:
							_progressAnimation.PlayOnceThenLoop((int) DAILYCHART_ANIMATIONS.FORWARD_STAGE_2,
								(int) DAILYCHART_ANIMATIONS.STAGE3_LOOP);
							break;
						case DAILY_CHART_PROGRESS.STAGE_4:
							_progressAnimation.PlayOnceThenLoop((int) DAILYCHART_ANIMATIONS.FORWARD_STAGE_3,
								(int) DAILYCHART_ANIMATIONS.STAGE4_LOOP);
							break;
						case DAILY_CHART_PROGRESS.COMPLETE:
							_progressAnimation.PlayOnceThenLoop((int) DAILYCHART_ANIMATIONS.FORWARD_STAGE_4,
								(int) DAILYCHART_ANIMATIONS.STAGE4_LOOP);

							// Trigger the confetti animation
							_confettiAnimation.GoToKeyframe(0);
							_confettiAnimation.Play();

							break;
					}
				}
				else
				{
					switch (newProgress)
					{
						case DAILY_CHART_PROGRESS.NO_PROGRESS:
							_progressAnimation.PlayFrames((int) DAILYCHART_ANIMATIONS.EMPTY_LOOP, false);
							break;
						case DAILY_CHART_PROGRESS.STAGE_1:
							_progressAnimation.PlayOnceThenLoop((int) DAILYCHART_ANIMATIONS.REGRESS_1,
								(int) DAILYCHART_ANIMATIONS.STAGE1_LOOP);
							break;
						case DAILY_CHART_PROGRESS.STAGE_2:
							_progressAnimation.PlayOnceThenLoop((int) DAILYCHART_ANIMATIONS.REGRESS_2,
								(int) DAILYCHART_ANIMATIONS.STAGE2_LOOP);
							break;
						case DAILY_CHART_PROGRESS.STAGE_3:
							_progressAnimation.PlayOnceThenLoop((int) DAILYCHART_ANIMATIONS.REGRESS_3,
								(int) DAILYCHART_ANIMATIONS.STAGE3_LOOP);
							break;
					}
				}

				// Raised only for single-step interpolated changes.
				if (this.animationChanged != null)
					this.animationChanged(newProgress, deltaProgress);
			}
			else
			{
				// Snaps to the target: NO_PROGRESS jumps to frame 0, and the other stages start
				// their loop.
				switch (newProgress)
				{
					case DAILY_CHART_PROGRESS.NO_PROGRESS:
						_progressAnimation.GotoFrame(0);
						break;
					case DAILY_CHART_PROGRESS.STAGE_1:
						_progressAnimation.PlayFrames((int) DAILYCHART_ANIMATIONS.STAGE1_LOOP, true);
						break;
					case DAILY_CHART_PROGRESS.STAGE_2:
						_progressAnimation.PlayFrames((int) DAILYCHART_ANIMATIONS.STAGE2_LOOP, true);
						break;
					case DAILY_CHART_PROGRESS.STAGE_3:
						_progressAnimation.PlayFrames((int) DAILYCHART_ANIMATIONS.STAGE3_LOOP, true);
						break;
					case DAILY_CHART_PROGRESS.STAGE_4:
					case DAILY_CHART_PROGRESS.COMPLETE:
						_progressAnimation.PlayFrames((int) DAILYCHART_ANIMATIONS.STAGE4_LOOP, true);
						break;
				}	
			}
		
			// Stored on both the interpolated and the snapped path.
			_currentChartProgress = newProgress;
		}

		private void OnConfettiAnimationDone(KeyframeAnimator animator)
		{
			if (completedAnimationPlayed != null)
				completedAnimationPlayed();
		}

		/// <summary>
		/// Builds a carousel item that holds a fresh copy of the sticker sprite at its origin with
		/// unit scale, tied to this view's grid, collider and drag relays; the caller sets its
		/// parent, ContentId, scale and size.
		/// </summary>
		private CarouselItem CreateBasicStickerItem(CarouselItem prefab, UI2DSprite stickerPrefab, UITransformItem.Restriction restriction)
		{
			CarouselItem item = Instantiate(prefab) as CarouselItem;
			UI2DSprite sticker = Instantiate(stickerPrefab) as UI2DSprite;

			item.Item = sticker;
			item.CarouselGrid = _carouselGrid;
			item.CarouselCollider = _carouselCollider;

			item.dragStarted += OnDragStarted;
			item.dragStopped += OnDragStopped;
			item.released += OnReleased;

			// Put data inside the carousel item
			sticker.transform.parent = item.transform;
			sticker.transform.localPosition = Vector3.zero;
			sticker.transform.localScale = Vector3.one;

			item.restriction = restriction;

			return item;
		}

		private void OnCloseButtonClicked()
		{
			if (this.Close != null)
				this.Close();
		}

		private void OnResetButtonClicked()
		{
			if (this.Reset != null)
				this.Reset();
		}

		private void OnDragStarted(CarouselItem sticker)
		{
			if(stickerDragStarted != null)
				stickerDragStarted(sticker);
		}

		private void OnDragStopped(CarouselItem sticker)
		{
			if(stickerDragStopped != null)
				stickerDragStopped(sticker);
		}

		/// <summary>
		/// The index is -1 if the slot is not in _stickerSlots, and it is computed only when
		/// someone is listening.
		/// </summary>
		private void OnStickerRemoved (StickerSlot slot, CarouselItem sticker)
		{
			if(this.stickerRemoved != null)
			{
				var index = _stickerSlots.FindIndex((x) => { return x == slot; });

				this.stickerRemoved(sticker, index);
			}
		}

		private void OnReleased(CarouselItem sticker, GameObject surface)
        {
			if (this.stickerReleased != null)
			{
				// All slots are children of the parent GameObject, so if it isn't a direct child of the script
				// it is a child of something
				var surfaceObj = surface;
				// A surface not named "StickerSlot" is taken to be a child of a slot, so its
				// parent is matched instead.
				if (surfaceObj.name != "StickerSlot")
				{
					surfaceObj = surfaceObj.transform.parent.gameObject;
				}

				// Detect which slot index the surface is pertaining to
				var index = _stickerSlots.FindIndex((x) => { return x.gameObject == surfaceObj; });

				// With no matching slot nothing is placed, but the event is still raised with
				// index -1 and the surface as it was hit.
				if (index != -1)
				{
					_stickerSlots[index].PlaceSticker(sticker);
				}

                this.stickerReleased(sticker, surface, index);
			}
        }
		
		private void OnCellChanged()
		{
			// UIToggle.current is the toggle whose change is being dispatched.
			var obj = UIToggle.current;

			var index = _toggles.FindIndex((x) => { return x == obj; });

			if (index != -1)
			{
				// E.g. index 17 gives row floor(17 / 7) = 2 and column 17 % 7 = 3.
				int row = Mathf.FloorToInt(index / (float) _numColumns);
				int column = index % _numColumns;

				if (GridCellChanged != null)
					GridCellChanged(row, column, obj.value);
			}
			else
				Debug.Log("Could not find toggle.");
		}

		private void OnTitleTextChanged()
		{
			// Reports the label's displayed text rather than the input's value.
			if (this.TitleTextChanged != null)
				this.TitleTextChanged(this._titleInput.label.text);
		}
	
		private void OnTaskTextChanged()
		{
			if (this.TaskTextChanged != null)
			{
				// UIInput.current finds the row; changes from inputs outside _taskTitles are not
				// reported.
				var index = _taskTitles.FindIndex((x) => { return x == UIInput.current; });
				if(index != -1)
					this.TaskTextChanged(UIInput.current.label.text, index);
			}
		}
	}
}
