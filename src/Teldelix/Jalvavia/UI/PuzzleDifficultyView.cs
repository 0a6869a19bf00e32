/*
 * Lets the player start a puzzle at a chosen difficulty or close the screen. On start, it tints
 * the background with the active license's color and hooks both buttons. On destroy, it unhooks
 * them and clears both events.
 */
using Teldelix.UI;
using Teldelix.Jalvavia.Controllers;
using Teldelix.Jalvavia.Managers;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Teldelix.Jalvavia.UI
{
  public class PuzzleDifficultyView : View
  {
    #region Event Handlers
    public event Action<PuzzleGameController.PuzzleDifficulty> DifficultyRequested;
    public event Action Close;
    #endregion

    #region Member Variables
    [SerializeField] PuzzleDifficultySelector _difficultySelector;
    [SerializeField] private UIButton _startButton;
    [SerializeField] private UIButton _closeButton;
    [SerializeField] private MultiTextureBackground _background;
    #endregion

    #region Protected Functions
    protected override void OnViewStart()
    {
      // The tint is applied once on start, so it reflects whichever license is active at that
      // moment.
      _background.Color = AppManager.ActiveLicense.LicenseColor;
      EventDelegate.Add(_startButton.onClick, new EventDelegate.Callback(OnStartClicked));
      EventDelegate.Add(_closeButton.onClick, new EventDelegate.Callback(OnCloseClicked));
    }

    protected override void OnViewDestroy()
    {
      EventDelegate.Remove(_startButton.onClick, new EventDelegate.Callback(OnStartClicked));
      EventDelegate.Remove(_closeButton.onClick, new EventDelegate.Callback(OnCloseClicked));

      // Clearing both events drops every subscriber, so the view keeps no references to its
      // listeners after destruction.
      Close = null;
      DifficultyRequested = null;
    }
    #endregion

    #region Private Functions

    private void OnStartClicked()
    {
      if (DifficultyRequested != null)
      {
        // The difficulty sent is whatever the selector holds at the moment Start is pressed.
        DifficultyRequested(_difficultySelector.CurrentSelectedDifficulty);
      }
    }

    private void OnCloseClicked()
    {
      if (Close != null)
      {
        Close();
      }
    }
    #endregion

  }
}
