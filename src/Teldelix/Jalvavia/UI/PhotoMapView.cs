/*
 * Turns clicks on three photo-related buttons into C# events that the owner of the view subscribes
 * to. OnViewStart hooks the close, take-photo and choose-from-camera-roll buttons to private relay
 * methods, and OnViewDestroy removes the same handlers. Each relay raises its matching event only
 * when something is subscribed. The view also exposes its inspector-assigned snapshot manager, and
 * it declares a backgroundSelected event that carries a page index and a background Guid.
 */
using Teldelix.UI;
using System;
using UnityEngine;

namespace Teldelix.Jalvavia.UI
{
  public class PhotoMapView : View
  {
    #region Member Variables

    //------------------------------------------------------------------//
    //  Fields
    //------------------------------------------------------------------//
    [SerializeField] private UIButton _closeButton;
    [SerializeField] private UIButton _selectFromCameraRoll;
    [SerializeField] private UIButton _takePhoto;
    [SerializeField] private CameraSnapshotManager _snapshotManager;

    #endregion // Member Variables

    #region Events and Callbacks

    public event Action<int, Guid> backgroundSelected;
    public event Action closePressed;
    public event Action takePhotoPressed;
    public event Action choosePhotoPressed;

    /// <summary>
    /// Read-only access to the snapshot manager assigned in the inspector, so code outside the view
    /// can use it without a second reference.
    /// </summary>
    public CameraSnapshotManager SnapshotManager
    {
      get
      {
        return _snapshotManager;
      }
    }

    /// <summary>
    /// Nothing calls this handler or subscribes it.
    /// </summary>
    private void OnBackgroundSelected(int pageIndex, Guid backgroundId)
    {
      if (backgroundSelected != null)
      {
        backgroundSelected(pageIndex, backgroundId);
      }
    }

    #endregion // Events and Callbacks

    #region Protected Methods

    protected override void OnViewStart()
    {
      EventDelegate.Add(_closeButton.onClick, new EventDelegate.Callback(OnClosePressed));
      EventDelegate.Add(_takePhoto.onClick, new EventDelegate.Callback(OnTakePhotoPressed));
      EventDelegate.Add(_selectFromCameraRoll.onClick, new EventDelegate.Callback(OnChoosePhotoPressed));
    }

    /// <summary>
    /// Removing the handlers added in OnViewStart means a click arriving after destruction does not
    /// call into this view.
    /// </summary>
    protected override void OnViewDestroy()
    {
      EventDelegate.Remove(_closeButton.onClick, new EventDelegate.Callback(OnClosePressed));
      EventDelegate.Remove(_takePhoto.onClick, new EventDelegate.Callback(OnTakePhotoPressed));
      EventDelegate.Remove(_selectFromCameraRoll.onClick, new EventDelegate.Callback(OnChoosePhotoPressed));
    }

    #endregion // Protected Methods

    #region Private Methods

    /// <summary>
    /// Each relay checks for subscribers first, because raising an event that has no handlers would
    /// throw a NullReferenceException.
    /// </summary>
    private void OnClosePressed()
    {
      if (closePressed != null)
      {
        closePressed();
      }
    }

    private void OnTakePhotoPressed()
    {
      if (takePhotoPressed != null)
      {
        takePhotoPressed();
      }
    }

    private void OnChoosePhotoPressed()
    {
      if (choosePhotoPressed != null)
      {
        choosePhotoPressed();
      }
    }

    #endregion // Private Methods
  }

}
