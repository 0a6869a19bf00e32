/*
 * Shows a two-button confirmation dialog and turns the close and confirm clicks into the close and
 * confirm events. OnViewStart runs the base start first and then hooks both buttons. OnViewDestroy
 * removes the same handlers before running the base teardown, so the base view's setup wraps this
 * view's subscriptions on both ends. Each relay raises its event only when something is
 * subscribed.
 */
using UnityEngine;
using System;
using Teldelix.UI;
using Teldelix.Core;
using Teldelix.Jalvavia.Defines;

namespace Teldelix.Jalvavia.UI
{
  /// <summary>
  /// Manages the confirm dialog for the Potty Chart
  /// </summary>
  public class PottyConfirmDialogView : View
  {
    #region Member Variables

    //------------------------------------------------------------------//
    //  Fields (Exposed in the Editor)
    //------------------------------------------------------------------//
    [SerializeField] private UIButton _closeButton;
    [SerializeField] private UIButton _confirmButton;

    #endregion // Member Variables

    #region Events and Callbacks

    //------------------------------------------------------------------//
    //  Events and Callbacks
    //------------------------------------------------------------------//

    public event Action close;
    public event Action confirm;

    #endregion // Events and Callbacks

    #region Protected Methods

    protected override void OnViewStart()
    {
      // The base start runs before the buttons are hooked, so whatever it sets up is in place
      // before a click can arrive.
      base.OnViewStart();

      EventDelegate.Add(_closeButton.onClick, new EventDelegate.Callback(OnCloseButtonClicked));
      EventDelegate.Add(_confirmButton.onClick, new EventDelegate.Callback(OnConfirmButtonClicked));
    }

    protected override void OnViewDestroy()
    {
      EventDelegate.Remove(_closeButton.onClick, new EventDelegate.Callback(OnCloseButtonClicked));
      EventDelegate.Remove(_confirmButton.onClick, new EventDelegate.Callback(OnConfirmButtonClicked));

      // Base teardown runs last, after this view has dropped its button handlers.
      base.OnViewDestroy();
    }

    #endregion // Protected Methods

    #region Private Methods

    /// <summary>
    /// The null check avoids a NullReferenceException when nothing is subscribed.
    /// </summary>
    private void OnCloseButtonClicked()
    {
      if (close != null)
      {
        close();
      }
    }

    private void OnConfirmButtonClicked()
    {
      if (confirm != null)
      {
        confirm();
      }
    }

    #endregion // Private Methods
  }
}
