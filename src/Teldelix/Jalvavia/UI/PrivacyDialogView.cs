/*
 * Shows a scrollable dialog with a settable title and message and a close button. When the button
 * is clicked, it plays a click sound and then raises CloseDialog. On start the scroll panel is
 * given a fixed depth.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Teldelix.UI;

namespace Teldelix.Jalvavia.UI
{
  public class PrivacyDialogView : View
  {
    #region Member Fields
    [SerializeField] private UIButton _closeButton;
    [SerializeField] private UILabel _title;
    [SerializeField] private UILabel _message;
    [SerializeField] private UIPanel _scroller;
    #endregion

    #region Events

    public event Action CloseDialog;

    #endregion
    
    protected override void OnViewStart()
    {
      // NGUI draws panels with higher depth on top, so the scroller is always given depth 16 when
      // the view starts.
      _scroller.depth = 16;
      EventDelegate.Add(_closeButton.onClick, new EventDelegate.Callback(OnCloseButtonClicked));
    }

    protected override void OnViewDestroy()
    {
      EventDelegate.Remove(_closeButton.onClick, new EventDelegate.Callback(OnCloseButtonClicked));
    }

    public string TitleLabel
    {
      get { return _title.text; }
      set
      {
        // Setting a value is ignored when the label is not assigned in the inspector.
        if(_title != null) _title.text = value;
      }
    }

    public string MessageLabel
    {
      get { return _message.text; }
      set
      {
        if(_message != null) _message.text = value;
      }
    }

    #region Private Methods

    void OnCloseButtonClicked()
    {
      // The click sound plays before the event is raised, even when nobody is subscribed.
      Teldelix.Core.SingletonMonoBehaviour<Audio.AudioController>.instance.Play(Defines.AudioClips.GENERAL_BUTTON_CLICK, "SFX", false);
      if(CloseDialog != null) CloseDialog();
    }

    #endregion
  }
}
