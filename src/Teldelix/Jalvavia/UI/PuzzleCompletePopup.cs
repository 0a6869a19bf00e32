/*
 * Turns clicks on the home and replay buttons into the OnHome and OnReplay events. It subscribes
 * in OnViewStart and removes the same handlers in OnViewDestroy.
 */
using Teldelix.UI;
using System;
using UnityEngine;

namespace Teldelix.Jalvavia.UI
{
  public class PuzzleCompletePopup : View
  {
    #region Event Handlers
    public event Action OnHome;
    public event Action OnReplay;
    #endregion

    #region Member Variables
    [SerializeField] private UIButton _homeButton;
    [SerializeField] private UIButton _replayButton;
    #endregion

    #region Protected Functions
    protected override void OnViewStart()
    {
      EventDelegate.Add(_homeButton.onClick, new EventDelegate.Callback(OnHomeButtonPressed));
      EventDelegate.Add(_replayButton.onClick, new EventDelegate.Callback(OnReplayButtonPressed));
    }

    protected override void OnViewDestroy()
    {
      EventDelegate.Remove(_homeButton.onClick, new EventDelegate.Callback(OnHomeButtonPressed));
      EventDelegate.Remove(_replayButton.onClick, new EventDelegate.Callback(OnReplayButtonPressed));
    }
    #endregion

    #region Private Functions
    private void OnHomeButtonPressed()
    {
      // The event is raised only when there are subscribers, so a click with no listeners does
      // nothing.
      if (OnHome != null)
      {
        OnHome();
      }
    }

    private void OnReplayButtonPressed()
    {
      if (OnReplay != null)
      {
        OnReplay();
      }
    }
    #endregion
  }
}
