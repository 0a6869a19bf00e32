/*
 * Drives the potty chart screen: a grid of toggles with one row per task, a sticker slot beside
 * each row, a carousel of spare stickers, and a giraffe and a hippo that move or animate with
 * progress. OnViewStart reads the grid shape and then raises started. Initialize must come after
 * that, because it needs the row and column counts; it sets the toggle values and puts each
 * sticker either in a row's slot or in the carousel. At the end of that frame the toggles are
 * hooked up and the characters are shown. After that, toggle clicks, sticker drags, drops and
 * removals come back out as events with row and slot indices.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Teldelix.UI;
using Teldelix.Jalvavia.Data;
using Teldelix.Jalvavia.Defines;

namespace Teldelix.Jalvavia.UI
{
  /// <summary>
  /// Manages the view for the Potty Chart
  /// </summary>
  public class PottyChartView : View
  {
    #region Member Variables

    //------------------------------------------------------------------//
    //  Fields (Exposed in the Editor)
    //------------------------------------------------------------------//
    [SerializeField] private UIButton _closeButton;
    [SerializeField] private UIButton _resetButton; 
    [SerializeField] private UIGrid _chartGrid;
    [SerializeField] private UIGrid _carouselGrid;
    [SerializeField] private UIGrid _stickerGrid;
    [SerializeField] private BoxCollider _carouselCollider;

    [SerializeField] private AnimatedObject progressGiraffe;
    [SerializeField] private AnimatedObject progressHippo;
    [SerializeField] private KeyframeAnimator confetti;

    /// <summary>
    /// One glow widget per row, indexed by row in SetStickerGlowOnRow.
    /// </summary>
    [SerializeField] private UIWidget[] glows = new UIWidget[3];

    /// <summary>
    /// One slot per chart row. Slot i holds the sticker for row i in Initialize, and a slot's list
    /// index is the index reported through stickerRemoved and stickerReleased.
    /// </summary>
    [SerializeField] private List<StickerSlot> _stickerSlots;

    //------------------------------------------------------------------//
    //  Fields
    //------------------------------------------------------------------//

    private int _numRows;
    /// <summary>
    /// _numRows and _numColumns are set in OnViewStart from the chart grid and are used to turn a
    /// flat toggle index into a row and a column.
    /// </summary>
    private int _numColumns;
    private UIToggle[] _chartGridButtons;
    /// <summary>
    /// The position tween currently running, if any; it is cancelled before another one starts so
    /// that two tweens never drive the giraffe at once.
    /// </summary>
    private LTDescr progressGiraffeTween = null;

    #endregion // Member Variables

    #region Events and Callbacks

    //------------------------------------------------------------------//
    //  Events and Callbacks
    //------------------------------------------------------------------//

    public event Action close;
    public event Action reset;
    public event Action<int, int, bool> gridCellChanged;
    public event Action started;
    public event Action ConfettiPlayed;

    public event Action<ChartStickerItem> stickerDragStarted;
    public event Action<ChartStickerItem> stickerDragStopped;
    public event Action<ChartStickerItem, GameObject, int> stickerReleased;
    public event Action<CarouselItem, int> stickerRemoved;

    #endregion // Events and Callbacks

    #region Public Methods

    /// <summary>
    /// Unchecks every toggle and sends each slot's sticker back to the carousel. It relies on
    /// _chartGridButtons, which is only filled in OnViewStart.
    /// </summary>
    public void Reset()
    {
      foreach (UIToggle button in _chartGridButtons)
      {
        button.Set(false);
      }

      foreach (StickerSlot slot in _stickerSlots)
      {
        slot.ReturnStickerToCarousel();
      }
    }

    #endregion // Public Methods

    #region Protected Methods

    protected override void OnViewAwake()
    {
      // The characters' panel stays hidden from awake until PostInitializeAtEndOfFrame turns it
      // back on, once the chart has been laid out.
      progressGiraffe.transform.parent.GetComponent<UIPanel>().enabled = false;
    }

    protected override void OnViewStart()
    {
      EventDelegate.Add(_closeButton.onClick, new EventDelegate.Callback(OnCloseButtonClicked));
      EventDelegate.Add(_resetButton.onClick, new EventDelegate.Callback(OnResetButtonClicked));

      // The order of these toggles defines the flat index row * columns + column that Initialize
      // uses to write cell values.
      _chartGridButtons = _chartGrid.GetComponentsInChildren<UIToggle>();

      _numColumns = _chartGrid.maxPerLine;
      // Rounded up, so a partly filled last row counts as a row. For example, 7 toggles in 3
      // columns gives 2.33, which rounds up to 3 rows.
      _numRows = Mathf.CeilToInt((float)_chartGridButtons.Length / (float)_numColumns);

      // The confetti starts stopped, and each time it finishes the view raises ConfettiPlayed.
      confetti.Stop();
      confetti.AnimationComplete += OnConfettiAnimationPlayed;

      // started is raised only after the grid counts are known, so a listener may call Initialize
      // from here.
      if (started != null)
      {
        started();
      }
    }

    protected override void OnViewDestroy()
    {
      // The toggle array is only filled in OnViewStart, so it is null if the view is destroyed
      // before starting.
      if (_chartGridButtons != null)
      {
        foreach (UIToggle button in _chartGridButtons)
        {
          EventDelegate.Remove(button.onChange, new EventDelegate.Callback(OnCellChanged));
        }
      }

      confetti.AnimationComplete -= OnConfettiAnimationPlayed;

      EventDelegate.Remove(_closeButton.onClick, new EventDelegate.Callback(OnCloseButtonClicked));
      EventDelegate.Remove(_resetButton.onClick, new EventDelegate.Callback(OnResetButtonClicked));

      foreach (StickerSlot slot in _stickerSlots)
      {
        slot.StickerRemoved -= OnStickerRemoved;
      }
    }

    #endregion // Protected Methods

    #region Other Methods

    /// <summary>
    /// Loads the sticker button prefab and indexes the stickers by content ID. For each task row it
    /// writes the completed flags into that row's toggles and, if the row names an available
    /// sticker, puts that sticker in the row's slot. Every sticker left over goes into the
    /// carousel, and the slots are then hooked for removal. A repeated sticker ID or task row makes
    /// Dictionary.Add throw an ArgumentException.
    /// </summary>
    public void Initialize(ChartTaskEntry[] tasks, KeyValuePair<UnlockableContentDataEntry, UI2DSprite>[] stickers)
    {
      ChartStickerItem stickerButtonPrefab = Resources.Load<ChartStickerItem>("UI/Carousel/ChartStickerButton");

      Dictionary<Guid, KeyValuePair<UnlockableContentDataEntry, UI2DSprite>> stickersLeftToPlace = new Dictionary<Guid, KeyValuePair<UnlockableContentDataEntry, UI2DSprite>>(new Teldelix.Core.Utilities.SimpleEqualityComparer<Guid>());
      List<UI2DSprite> stickerList = new List<UI2DSprite>();

      foreach (var sticker in stickers)
      {
        stickersLeftToPlace.Add(sticker.Key.contentData.ID, sticker);
        stickerList.Add(sticker.Value);
      }

      // With no tasks, no toggles are touched and every sticker ends up in the carousel.
      if (tasks.Length > 0)
      {
        Dictionary<int, ChartTaskEntry> taskRows = new Dictionary<int, ChartTaskEntry>(new Teldelix.Core.Utilities.SimpleEqualityComparer<int>());
        foreach (ChartTaskEntry task in tasks)
        {
          taskRows.Add(task.Row, task);
        }

        // Only rows below _numRows are visited, so a task whose Row lies outside the grid is
        // ignored.
        for (int i = 0; i < _numRows; i++)
        {
          if (!taskRows.ContainsKey(i))
          {
            continue; // There could be empty rows so jump to next row
          }

          ChartTaskEntry task = taskRows[i];
          for (int j = 0; j < _numColumns; j++)
          {
            // For example, with 7 columns the cell at row 2, column 3 is toggle 2 * 7 + 3 = 17.
            int index = i * _chartGrid.maxPerLine + j;
            ChartSlotEntry slot;

            // A partly filled last row has fewer toggles than columns.
            if (index < _chartGridButtons.Length && task.Get(j, out slot))
            {
              _chartGridButtons[index].value = slot.Completed;
            }
          }

          // Guid.Empty marks a row with no sticker. Because a placed sticker is removed from the
          // dictionary, a second task naming the same ID finds nothing and gets no sticker.
          if (!task.Sticker.Equals(Guid.Empty) && stickersLeftToPlace.ContainsKey(task.Sticker))
          {
            KeyValuePair<UnlockableContentDataEntry, UI2DSprite> stickerData = stickersLeftToPlace[task.Sticker];
            stickersLeftToPlace.Remove(task.Sticker);

            // The sort ID is the sticker's position in the stickers argument; if it is not found
            // (-1), the item keeps its default SortId.
            int sortId = stickerList.IndexOf(stickerData.Value);

            ChartStickerItem stickerInstance = CreateBasicStickerItem(stickerButtonPrefab, stickerData.Value, UITransformItem.Restriction.None);
            stickerInstance.SetParent(_stickerSlots[i].transform);
            stickerInstance.ContentId = stickerData.Key.contentData.ID;
            stickerInstance.transform.position = Vector3.zero;
            stickerInstance.transform.localScale = Vector3.one;
            stickerInstance.Initialize(true);

            if (sortId != -1)
            {
              stickerInstance.SortId = sortId;
            }

            // The sticker is scaled so its longer side equals the sticker cell width. For example,
            // 200 x 100 in a 100-wide cell gives a scale of 0.5 and a size of 100 x 50; square
            // stickers take the height branch, which gives the same result.
            float stickerScale = 1f;
            if(stickerInstance.ScaledWidth > stickerInstance.ScaledHeight)
            {
              stickerScale = _stickerGrid.cellWidth / stickerInstance.ScaledWidth;
            }
            else
            {
              stickerScale = _stickerGrid.cellWidth / stickerInstance.ScaledHeight;  
            }

            int newWidth = Mathf.RoundToInt(stickerInstance.ScaledWidth * stickerScale);
            int newHeight = Mathf.RoundToInt(stickerInstance.ScaledHeight * stickerScale);

            stickerInstance.OverwriteOriginalSize(newWidth, newHeight);

            // task.Row equals i here, because the tasks are looked up by row.
            _stickerSlots[task.Row].PlaceSticker(stickerInstance);
          }
        }
      }

      // Stickers not placed in any row go to the carousel with vertical-dynamic drag restriction
      // and are initialized as not placed.
      foreach (var stickerData in stickersLeftToPlace.Values)
      {
        int sortId = stickerList.IndexOf(stickerData.Value);

        ChartStickerItem stickerInstance = CreateBasicStickerItem(stickerButtonPrefab, stickerData.Value, UITransformItem.Restriction.VerticalDynamic);
        stickerInstance.transform.parent = _carouselGrid.transform;
        stickerInstance.ContentId = stickerData.Key.contentData.ID;
        stickerInstance.transform.position = Vector3.zero;
        stickerInstance.transform.localScale = Vector3.one;
        stickerInstance.Initialize(false);

        if (sortId != -1)
        {
          stickerInstance.SortId = sortId;
        }

        float stickerScale = 1f;
        if(stickerInstance.ScaledWidth > stickerInstance.ScaledHeight)
        {
          stickerScale = _stickerGrid.cellWidth / stickerInstance.ScaledWidth;
        }
        else
        {
          stickerScale = _stickerGrid.cellWidth / stickerInstance.ScaledHeight;  
        }

        int newWidth = Mathf.RoundToInt(stickerInstance.ScaledWidth * stickerScale);
        int newHeight = Mathf.RoundToInt(stickerInstance.ScaledHeight * stickerScale);

        stickerInstance.OverwriteOriginalSize(newWidth, newHeight);
      }

      foreach (StickerSlot slot in _stickerSlots)
      {
        slot.StickerRemoved += OnStickerRemoved;
      }

      // The carousel is laid out only after all leftover stickers have been parented to it.
      _carouselGrid.Reposition();

      // The rest of the setup waits for the end of this frame.
      StartCoroutine(PostInitializeAtEndOfFrame());
    }

    private IEnumerator PostInitializeAtEndOfFrame()
    {
      yield return new WaitForEndOfFrame();

      // The handlers are added only now, after Initialize has written the stored cell values into
      // the toggles, so OnCellChanged was not listening while those values were set.
      foreach (UIToggle button in _chartGridButtons)
      {
        EventDelegate.Add(button.onChange, new EventDelegate.Callback(OnCellChanged));
      }

      SetBothCharactersToIdleLoop();

      progressGiraffe.transform.parent.GetComponent<UIPanel>().enabled = true;

      confetti.Stop();
    }

    private void OnCellChanged()
    {
      // UIToggle.current is the toggle whose change is being reported.
      UIToggle button = UIToggle.current;

      int index = _chartGrid.GetIndex(button.transform);
      // For example, index 9 in a 7-column grid gives row 1 and column 2.
      int row = Mathf.FloorToInt((float)index / _numColumns);
      int col = index % _numColumns;

      if (gridCellChanged != null)
      {
        gridCellChanged(row, col, button.value);
      }
    }

    /// <summary>
    /// Moves the giraffe along the path and picks character animations for a progress value from 0
    /// to 1. With interpolate it plays the animations and tweens the giraffe; without it, the
    /// giraffe simply jumps to the new position.
    /// </summary>
    public void UpdateChartProgress(float progress, bool interpolate)
    {
      UIWidget giraffeWidget = progressGiraffe.GetComponent<UIWidget>();

      // For example, with 80-wide cells, 7 columns and a 100-wide sticker cell, the path is 80 * 7
      // * 1.05 + 100 = 688. Progress 0.25 then gives desiredX = 516, and the giraffe's target x is
      // -516.
      float pathWidth = (_chartGrid.cellWidth * _chartGrid.maxPerLine * 1.05f) + _stickerGrid.cellWidth;
      float desiredX = pathWidth * (1f - progress);

      MELMAN_ANIMATIONS giraffeAnimation = MELMAN_ANIMATIONS.SAD;
      GLORIA_ANIMATIONS hippoAnimation = GLORIA_ANIMATIONS.IDLE;

      // Only an exact 1 counts as complete. The success sound plays only when interpolating, but
      // the analytics event and the confetti run either way.
      if (progress == 1f)
      {
        if (interpolate)
        {
          Core.SingletonMonoBehaviour<Audio.AudioController>.instance.Play(AudioClips.SFX_POTTY_Success, "SFX", false);
        }

        // The completion event is logged with the stored chart launch count.
        int count = Analytics.GetData(Analytics.DATA_POTTY_CHART_LAUNCH_NUM);
        System.Collections.Generic.Dictionary<string, string> paramDictionary = Analytics.CreateParamDictionary(string.Empty, count.ToString(), string.Empty, string.Empty);
        Managers.FlurryAnalyticsManager.LogEvent(Analytics.POTTY_CHART_COMPLETED, paramDictionary, false);

        giraffeAnimation = MELMAN_ANIMATIONS.KISS;
        hippoAnimation = GLORIA_ANIMATIONS.KISS;
        confetti.GoToKeyframe(0);
        confetti.Play();
      }
      else if (-desiredX < giraffeWidget.transform.localPosition.x) // If the progress went backwards then we should keep the character looking sad
      {
        giraffeAnimation = MELMAN_ANIMATIONS.SAD;
        hippoAnimation = GLORIA_ANIMATIONS.IDLE;
      }
      else
      {
        // Each character picks one of its two happy animations with even odds.
        giraffeAnimation = UnityEngine.Random.value < 0.5f ? MELMAN_ANIMATIONS.HAPPY_DROP : MELMAN_ANIMATIONS.HAPPY_RUN;
        hippoAnimation = UnityEngine.Random.value < 0.5f ? GLORIA_ANIMATIONS.EAT_SUGAR : GLORIA_ANIMATIONS.EAT_FOOD; 
      }

      if(interpolate)
      {
        progressGiraffe.PlayFrames((int)giraffeAnimation, false);
        progressHippo.PlayFrames((int)hippoAnimation, false);
      }

      if(progressGiraffeTween != null)
      {
        progressGiraffeTween.cancel();
        progressGiraffeTween = null;
      }

      if (interpolate)
      {
        // The tween starts from the giraffe's current x, lasts as long as the chosen giraffe
        // animation, eases out, and sets both characters to looping idle when it ends.
        float fromValue = giraffeWidget.transform.localPosition.x;
        float toValue = -desiredX;
        float duration = progressGiraffe.GetDuration((int)giraffeAnimation);

        progressGiraffeTween = LeanTween.value(gameObject, ProgressGiraffePositionUpdate, fromValue, toValue, duration)
                                        .setEase(LeanTweenType.easeOutQuad).setOnUpdateParam(giraffeWidget).setOnComplete(SetBothCharactersToIdleLoop);
      }
      else
      {
        ProgressGiraffePositionUpdate(-desiredX, giraffeWidget);
      }
    }

    void OnConfettiAnimationPlayed(KeyframeAnimator animator)
    {
      if(ConfettiPlayed != null)
      {
        ConfettiPlayed();
      }
    }

    /// <summary>
    /// value is the tweened x, and obj is the giraffe widget passed in through setOnUpdateParam.
    /// </summary>
    private void ProgressGiraffePositionUpdate(float value, object obj)
    {
      UIWidget widget = (UIWidget)obj;
      widget.transform.localPosition = new Vector3(value, 0, 0);
    }

    private void SetBothCharactersToIdleLoop()
    {
      progressGiraffe.PlayFrames((int)MELMAN_ANIMATIONS.IDLE, true);
      progressHippo.PlayFrames((int)GLORIA_ANIMATIONS.IDLE, true);
    }

    /// <summary>
    /// row must be a valid index into glows, which the inspector sizes (three by default).
    /// </summary>
    public void SetStickerGlowOnRow(int row, bool enabled)
    {
      glows[row].enabled = enabled;
    }

    private void OnCloseButtonClicked()
    {
      if (close != null)
      {
        close();
      }
    }

    private void OnResetButtonClicked()
    {
      if (reset != null)
      {
        reset();
      }
    }

    /// <summary>
    /// Instantiates the button prefab and the sticker sprite, nests the sprite at the button's
    /// origin, wires both to the carousel, and routes the drag events back through this view. The
    /// caller sets the parent and the position.
    /// </summary>
    private ChartStickerItem CreateBasicStickerItem(ChartStickerItem prefab, UI2DSprite stickerPrefab, UITransformItem.Restriction restriction)
    {
      ChartStickerItem stickerInstance = UnityEngine.Object.Instantiate(prefab) as ChartStickerItem;      
      UI2DSprite stickerSpriteInstane = UnityEngine.Object.Instantiate(stickerPrefab) as UI2DSprite;
      stickerInstance.Item = stickerSpriteInstane;
      stickerInstance.CarouselGrid = _carouselGrid;
      stickerInstance.CarouselCollider = _carouselCollider;
      stickerInstance.dragStarted += OnDragStarted;
      stickerInstance.dragStopped += OnDragStopped;
      stickerInstance.released += OnReleased;

      // setup sticker sprite
      stickerSpriteInstane.transform.parent = stickerInstance.transform;
      stickerSpriteInstane.transform.localPosition = Vector3.zero;
      stickerSpriteInstane.transform.localScale = Vector3.one;

      stickerInstance.restriction = restriction;
      return stickerInstance;
    }

    private void OnDragStarted(CarouselItem sticker)
    {
      if (stickerDragStarted != null)
      {
        stickerDragStarted(sticker as ChartStickerItem);
      }
    }

    private void OnDragStopped(CarouselItem sticker)
    {
      if (stickerDragStopped != null)
      {
        stickerDragStopped(sticker as ChartStickerItem);
      }
    }

    private void OnStickerRemoved(StickerSlot slot, CarouselItem sticker)
    {
      if (stickerRemoved != null)
      {
        // FindIndex returns -1 if the slot is not in the list.
        int index = _stickerSlots.FindIndex(x => x == slot);
        stickerRemoved(sticker, index);
      }
    }

    private void OnReleased(CarouselItem sticker, GameObject surface)
    {
      if (stickerReleased != null)
      {
        // The drop surface may be the slot itself or one of its children, and in that case its
        // parent is used. A slot is recognised by its GameObject name.
        GameObject slot = surface;

        if (slot.name != "StickerSlot")
        {
          slot = surface.transform.parent.gameObject;
        }

        int index = _stickerSlots.FindIndex(x => x.gameObject == slot);

        // A drop outside every slot gives -1: nothing is placed and nothing is logged.
        if (index != -1)
        {
          _stickerSlots[index].PlaceSticker(sticker);

          // Analytics reports the slot number counting from 1.
          var placement = index + 1;
          
          System.Collections.Generic.Dictionary<string, string> paramDictionary = Analytics.CreateParamDictionary(string.Empty, placement.ToString(), string.Empty, string.Empty);
          Managers.FlurryAnalyticsManager.LogEvent(Analytics.POTTY_CHART_STAR_PLACED, paramDictionary, false);
        }
        
        // stickerReleased is raised for every release, with -1 when the sticker was not dropped on
        // a slot.
        stickerReleased(sticker as ChartStickerItem, surface, index);
      }
    }

    // We have to have make most stickers that were previously in the scroller put back
    // after a slot replaces another sticker sticker 
    private IEnumerator PostOnReleasedAtEndOfFrame(UIDragDropContainer container, ChartStickerItem sticker)
    {
      yield return new WaitForEndOfFrame();

      // At the end of the frame, every child of the container except the dragged sticker goes back
      // to the carousel, and the carousel is then laid out again.
      foreach (Transform child in container.transform)
      {
        if (child == sticker.transform) // We allow this one to not be removed still needs this for the end of the drag to do it's thing
        {
          continue;
        }
        else
        {
          ReturnStickerToScroller(child);
        }
      }

      _carouselGrid.Reposition();
    }

    // Return sticker to the scroller child it originally came from
    private void ReturnStickerToScroller(Transform sticker)
    {
      // After reparenting, each widget is told that its parent changed, so it updates for its new
      // parent.
      sticker.parent = _carouselGrid.gameObject.transform;
      sticker.GetComponent<UIWidget>().ParentHasChanged();
      sticker.GetComponentInChildren<UISprite>().ParentHasChanged();
      sticker.GetComponentInChildren<UI2DSprite>().ParentHasChanged();

    }

    #endregion // Other Methods
  }
}
