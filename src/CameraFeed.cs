using UnityEngine;

public class CameraFeed : MonoBehaviour {

	[SerializeField]
	private UITexture _texture;

	private WebCamTexture _cameraFeedTexture;

	// Use this for initialization
	void Start () 
	{
		// Use the first available camera; with none (or no permission) there is no feed.
		if (WebCamTexture.devices.Length == 0)
			return;
		var deviceName = WebCamTexture.devices[0].name;
		// This asks for 1280x720 at 30 fps, but the device may deliver a different size or rate.
		_cameraFeedTexture = new WebCamTexture( deviceName, 1280, 720, 30 );
		_cameraFeedTexture.Play();

		_texture.material.mainTexture = _cameraFeedTexture;
	}
	
	// Update is called once per frame
	void Update () 
	{	
	}

	void OnDestroy()
	{
		// Stopping the feed releases the camera when this object is destroyed.
		if (_cameraFeedTexture != null)
			_cameraFeedTexture.Stop();
	}
}
