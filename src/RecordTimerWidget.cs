using UnityEngine;

/// <summary>
/// Shows the recording time left as m:ss while a recording runs; hidden otherwise.
/// </summary>
public class RecordTimerWidget : MonoBehaviour
{
	[SerializeField]
	private UILabel _timeLabel;

	private bool _recording;
	private float _recordTimeInSeconds;

	public bool Recording
	{
		get { return _recording; }
	}

	/// <summary>
	/// Whole seconds are rounded up, so 15.2 shows as 0:16.
	/// </summary>
	public float RecordTimeInSeconds
	{
		get { return _recordTimeInSeconds; }
		set
		{
			_recordTimeInSeconds = value;
			int seconds = Mathf.CeilToInt(value);
			_timeLabel.text = string.Format("{0}:{1:00}", seconds / 60, seconds % 60);
		}
	}

	public void SetRecording(bool recording)
	{
		_recording = recording;
		_timeLabel.enabled = recording;
	}
}
