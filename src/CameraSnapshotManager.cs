using UnityEngine;
using System;
using Teldelix.Jalvavia.Managers;

/// <summary>
/// Wraps the Etcetera camera and album choosers and keeps the most recently chosen image as
/// PhotoTexture for subscribers.
/// </summary>
public class CameraSnapshotManager : MonoBehaviour
{
	
//Gallery picture event handlers
public event Action PhotoAvailable;
public event Action PhotoSelectCancelled;

public Texture PhotoTexture
{
    get;
    private set;
}


#region Unity lifecycle

void Start()
{
	// Camera and album results share the same handlers, so a picture from either source arrives
	// through PhotoAvailable.
	EtceteraAndroidManager.photoChooserSucceededEvent += OnImageChosen;
	EtceteraAndroidManager.photoChooserCancelledEvent += OnPhotoSelectCancel;
	EtceteraAndroidManager.albumChooserSucceededEvent += OnImageChosen;
	EtceteraAndroidManager.albumChooserCancelledEvent += OnPhotoSelectCancel;
}

void OnDestroy()
{
    // The Etcetera events are static, so the handlers must be detached here or they would fire on
    // a destroyed object.
    EtceteraAndroidManager.photoChooserSucceededEvent -= OnImageChosen;
    EtceteraAndroidManager.photoChooserCancelledEvent -= OnPhotoSelectCancel;
    EtceteraAndroidManager.albumChooserSucceededEvent -= OnImageChosen;
    EtceteraAndroidManager.albumChooserCancelledEvent -= OnPhotoSelectCancel;
}


#endregion

/// API Methods ====================
/// Camera and Gallery Functions
public void GetCameraOrPhoto()
{
    // We have the option to select the camera or the
    // gallery/album. For our purposes we want the camera.
	EtceteraAndroid.promptToTakePhoto("Test");
}

public void GetCamera()
{
    // This method simply opens the camera to take a picture.
    // The image is then returned to the SnapShotManager as a
    // Texture through the PhotoAvailable event.
	EtceteraAndroid.promptToTakePhoto("Test");
}

public void GetPhotoAlbum()
{
    // This method opens the Gallery/Photo Album to view existing
    // images. When an image is selected by the user, it is returned
    // to the SnapShotManager as a Texture through the PhotoAvailable event.
	EtceteraAndroid.promptForPictureFromAlbum("Test");
}



// Camera and Gallery Images


    private void OnImageChosen(string imagePath)
    {
        // A file that does not load as a picture counts as a cancelled choice.
        Texture2D texture = EtceteraAndroid.textureFromFileAtPath(imagePath);

        if (texture != null)
        {
            LoadedTexture(texture);
        }
        else
        {
            OnPhotoSelectCancel();
        }
    }

private void LoadedTexture(Texture2D texture)
{
    // The previous photo is destroyed before being replaced, so a caller still holding the old
    // PhotoTexture ends up with a destroyed texture.
    if(PhotoTexture != null)
    {
        Destroy(PhotoTexture);
        PhotoTexture = null;
    }
    
    PhotoTexture = texture;
    
    // This is raised only after PhotoTexture is set, so handlers can read the new image straight
    // away.
    if(PhotoAvailable != null)
        PhotoAvailable();
}

// Gallery Cancel
private void OnPhotoSelectCancel()
{
    if (PhotoSelectCancelled != null)
        PhotoSelectCancelled();
}

// Error
private void LoadedTextureError(string msg)
{
}
}
