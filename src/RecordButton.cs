using UnityEngine;

/// <summary>
/// Video record button: shows the record sprite while idle and the stop sprite while recording,
/// and can be made unavailable.
/// </summary>
public class RecordButton : MonoBehaviour
{
	[SerializeField]
	private UIButton _button;

	[SerializeField]
	private UISprite _recordSprite;

	[SerializeField]
	private UISprite _stopSprite;

	public UIButton Button
	{
		get { return _button; }
	}

	public void SetRecording(bool recording)
	{
		_recordSprite.enabled = !recording;
		_stopSprite.enabled = recording;
	}

	public void SetAvailability(bool available)
	{
		_button.isEnabled = available;
	}
}
