/*
 * Records video from the scene object named RecordingCamera, using iVidCapPro components on iOS
 * and MediaForMobileVideoCapture on Android, and only logging a warning on other platforms.
 * StartRecording enables capture, starts a countdown routine and a cooldown. StopRecording, called
 * directly or when the countdown runs out, ends the session. Session completion or error rearms
 * the cooldown, and only when it ends does _changingRecordingState clear and
 * RecordingAvailabilityChanged report true, so start and stop requests in between are dropped. The
 * constructor wires the components first; Dispose detaches them and clears every event.
 */
using System;
using Teldelix.Core;
using UnityEngine;

public class VideoRecordingController
{
    //      Recording video teardown is async - we want to wait till it's finished before re-enabling the camera and starting the preview again and opening back the buttons

    private const float STATE_DELAY = 3.0f;

    private iVidCapProAudio _audioComponent;
    private iVidCapProVideo _videoComponent;
    private MediaForMobileVideoCapture _androidVideoComponent;

    /// <summary>
    /// Set only if the RecordingCamera object exists; its clear flags are switched to Skybox here
    /// and back to Depth in Dispose.
    /// </summary>
    private Camera _videoRecordCamera;

    /// <summary>
    /// Capture size used on iOS, recomputed at each start from the screen resolution capped to
    /// 1920x1080.
    /// </summary>
    private Resolution _maxVideoSize = new Resolution();

    private iVidCapPro _videoRecorder;

    /// <summary>
    /// Time limit passed to the last StartRecording; subtracting _currentRecordingCountdown from it
    /// gives the seconds recorded.
    /// </summary>
    private float _recordingCountdown;

    private float _currentRecordingCountdown;

    /// <summary>
    /// Set by each accepted start or stop and cleared only when the cooldown ends, so while it is
    /// true both StartRecording and StopRecording return at once.
    /// </summary>
    private bool _changingRecordingState;

    /// <summary>
    /// Seconds left in the cooldown, counted down by RecordingStateChangeDelay.
    /// </summary>
    private float _currentStateDelay;

    /// <summary>
    /// Raised with false on start, session end and session error, and with true only when a
    /// cooldown finishes.
    /// </summary>
    public event Action<bool> RecordingAvailabilityChanged;

    public event Action RecordingStarted;

    /// <summary>
    /// Carries the seconds recorded, computed as the limit minus the time left.
    /// </summary>
    public event Action<float> RecordingFinished;

    public event Action<string> RecordingFailed;

    public bool IsRecording { get; private set; }

    public float RecordingCountdown { get { return _currentRecordingCountdown; } }

    public VideoRecordingController()
    {
        GameObject videoRecordCameraObject = GameObject.Find("RecordingCamera");
        if (videoRecordCameraObject != null)
        {
            _videoRecordCamera = videoRecordCameraObject.GetComponent<Camera>();
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (videoRecordCameraObject != null)
            {
                // Components already on the camera are reused; missing ones are added.
                _audioComponent = videoRecordCameraObject.GetComponent<iVidCapProAudio>() ?? videoRecordCameraObject.AddComponent<iVidCapProAudio>();

                _videoComponent = videoRecordCameraObject.GetComponent<iVidCapProVideo>() ?? videoRecordCameraObject.AddComponent<iVidCapProVideo>();

                // An iVidCapPro already in the scene is reused; otherwise a new object is created
                // to hold one.
                _videoRecorder = UnityEngine.Object.FindObjectOfType<iVidCapPro>();

                if (_videoRecorder == null)
                {
                    GameObject videoRecorderObject = new GameObject("_videoRecorder");
                    _videoRecorder = videoRecorderObject.AddComponent<iVidCapPro>();
                }

                _videoRecorder.videoCameras = new iVidCapProVideo[] { _videoComponent };

                _videoRecorder.saveAudio = _audioComponent;

                _maxVideoSize = ResizeKeepAspectRatio(Screen.currentResolution, 1920, 1080);
	      
                _videoRecorder.PreInitVidCapProRenderTexture(_maxVideoSize.width, _maxVideoSize.height);

                _videoRecorder.RegisterSessionCompleteDelegate(OnSessionComplete);
                _videoRecorder.RegisterSessionErrorDelegate(OnSessionError);

                // Everything stays disabled until StartRecording enables it.
                _audioComponent.enabled = false;
                _videoComponent.enabled = false;
                _videoRecorder.enabled = false;
            }
            else
            {
                Debug.LogWarning("Can't find camera to attached Video Recorder script");
            }
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            if (videoRecordCameraObject != null)
            {
                _androidVideoComponent = videoRecordCameraObject.GetComponent<MediaForMobileVideoCapture>() ??
                            videoRecordCameraObject.AddComponent<MediaForMobileVideoCapture>();
                if(_androidVideoComponent != null)
				{
                    _androidVideoComponent.enabled = true;
                    // Android capture uses the raw screen size, without the 1920x1080 cap applied
                    // on iOS.
                    _androidVideoComponent.videoWidth = Screen.width;
                    _androidVideoComponent.videoHeight = Screen.height;
                    _androidVideoComponent.videoFrameRate = 30;
                    _androidVideoComponent.videoBitRate = 30000;

                    _androidVideoComponent.fileName = "JalvaviaDTR";
                }
            }
            else
            {
                Debug.LogWarning("Can't find camera to attached Video Recorder script");
            }
        }
        else
        {
            Debug.LogWarning("Video recording is not supported on this device!");
        }

        if (_videoRecordCamera != null)
        {
            _videoRecordCamera.clearFlags = CameraClearFlags.Skybox;
            _videoRecordCamera.backgroundColor = Color.black;
        }
    }

    /// <summary>
    /// On iOS the recorder is released only if setup found the camera; without it the recorder
    /// fields are null.
    /// </summary>
    public void Dispose()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer && _videoRecorder != null)
        {
            _videoRecorder.UnregisterSessionCompleteDelegate(OnSessionComplete);
            _videoRecorder.UnregisterSessionErrorDelegate(OnSessionError);

            // A session still running when its screen goes is thrown away.
            if (IsRecording)
            {
                int framesRecorded;
                _videoRecorder.EndRecordingSession(iVidCapPro.VideoDisposition.Discard_Video, out framesRecorded);
                IsRecording = false;
            }

            // These are non-null here because _videoRecorder is set only in the constructor branch
            // that also sets both components.
            _audioComponent.enabled = false;
            _videoComponent.enabled = false;
            _videoRecorder.enabled = false;
        }

        if(_androidVideoComponent != null)
		{
			_androidVideoComponent.enabled = false;
		}

        if (_videoRecordCamera != null)
        {
            _videoRecordCamera.clearFlags = CameraClearFlags.Depth;
        }

        // With subscribers dropped, any callback that still arrives raises nothing.
        RecordingAvailabilityChanged = null;
        RecordingStarted = null;
        RecordingFinished = null;
        RecordingFailed = null;
    }

    public void StartRecording(float maxRecordTime)
    {
        if (_changingRecordingState)
        {
            return;
        }

        if (IsRecording)
        {
            return;
        }

        // Both flags are set before the platform branch, so even with no recorder the countdown
        // runs and availability reports false.
        IsRecording = true;
        _changingRecordingState = true;

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (_videoRecorder != null)
            {
                _audioComponent.enabled = true;
                _videoComponent.enabled = true;
                _videoRecorder.enabled = true;

                // Recomputed from the current resolution at each start rather than reusing the
                // constructor's value.
                _maxVideoSize = ResizeKeepAspectRatio(Screen.currentResolution, 1920, 1080);

                _videoRecorder.BeginRecordingSession("JalvaviaDTR_Music", _maxVideoSize.width, _maxVideoSize.height, 30f, iVidCapPro.CaptureAudio.Audio, iVidCapPro.CaptureFramerateLock.Unlocked);
            }
            else
            {
                Debug.LogWarning("Could not find iVidCapPro component to record video");
            }
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            if (_androidVideoComponent != null)
            {
                _androidVideoComponent.StartCapturing();
            }
            else
            {
                Debug.LogWarning("Could not find MediaForMobileVideoCapture component to stop video");
            }
        }
        else
        {
            Debug.LogWarning("Video recording is not supported on this platform.");
        }

        _recordingCountdown = maxRecordTime;
        _currentRecordingCountdown = _recordingCountdown;
        CoroutineHelper.instance.StartNonBehaviour(VideoRecordingCountdown);

        // Starting the cooldown here means a stop within STATE_DELAY (3 s) of the start is ignored
        // until the cooldown ends.
        TriggerStateChangeDelay();

        if (RecordingStarted != null)
        {
            RecordingStarted.Invoke();
        }

        if (RecordingAvailabilityChanged != null)
        {
            RecordingAvailabilityChanged.Invoke(false);
        }
    }

    public void StopRecording()
    {
        // During the cooldown a stop is ignored; a countdown expiring then keeps calling until
        // the stop is taken.
        if (_changingRecordingState)
        {
            return;
        }

        if (!IsRecording)
        {
            return;
        }

        IsRecording = false;
        _changingRecordingState = true;

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (_videoRecorder != null)
            {
                int framesRecorded;
                // The end of this saved session is reported through the OnSessionComplete delegate
                // registered in the constructor, which rearms the cooldown.
                _videoRecorder.EndRecordingSession(iVidCapPro.VideoDisposition.Save_Video_To_Album, out framesRecorded);

                _audioComponent.enabled = false;
                _videoComponent.enabled = false;
                _videoRecorder.enabled = false;
            }
            else
            {
                Debug.LogWarning("Could not find iVidCapPro component to stop video");
            }
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            if (_androidVideoComponent != null)
            {
                // Android capture ends at once, with no session callback, so it completes here.
                _androidVideoComponent.StopCapturing();
                OnSessionComplete();
            }
            else
            {
                Debug.LogWarning("Could not find MediaForMobileVideoCapture component to stop video");
            }
        }
    }

    private void OnSessionComplete()
    {
        // Only a session this controller ended is its own: one thrown away by an earlier
        // controller on the same recorder ends while this one is idle.
        if (!_changingRecordingState)
        {
            return;
        }

        TriggerStateChangeDelay();

        if (RecordingFinished != null)
        {
            // Example: with a 10 s limit, a stop after 4 s leaves 6 s in
            // _currentRecordingCountdown, so 10 - 6 = 4 is reported; on expiry the countdown is
            // clamped to 0 and 10 is reported.
            RecordingFinished.Invoke(_recordingCountdown - _currentRecordingCountdown);
        }

        if (RecordingAvailabilityChanged != null)
        {
            RecordingAvailabilityChanged.Invoke(false);
        }
    }

    private void OnSessionError(iVidCapPro.SessionStatusCode statusCode)
    {
        // Rearms the cooldown only while a start or stop is pending; the failure text passed on is
        // the status code's enum name.
        TriggerStateChangeDelay();

        if (RecordingFailed != null)
        {
            RecordingFailed.Invoke(statusCode.ToString());
        }

        if (RecordingAvailabilityChanged != null)
        {
            RecordingAvailabilityChanged.Invoke(false);
        }
    }

    private void TriggerStateChangeDelay()
    {
        if (!_changingRecordingState)
        {
            return;
        }

        // Each call resets the remaining time to the full STATE_DELAY and starts a new delay
        // routine.
        _currentStateDelay = STATE_DELAY;
        CoroutineHelper.instance.StartNonBehaviour(RecordingStateChangeDelay);
    }

    private bool RecordingStateChangeDelay(float deltaTime)
    {
        // Returns true while time remains; once it runs out, it clears the flag, reports
        // availability true and returns false.
        _currentStateDelay = _currentStateDelay - deltaTime;

        if (_currentStateDelay > 0)
        {
            return true;
        }

        _currentStateDelay = 0f;
        _changingRecordingState = false;

        if (RecordingAvailabilityChanged != null)
        {
            RecordingAvailabilityChanged.Invoke(true);
        }
        return false;
    }

    private bool VideoRecordingCountdown(float deltaTime)
    {
        // Ends when recording stops elsewhere or time runs out, calling StopRecording either way.
        // A manual stop keeps the time left, so the finished event reports the time recorded.
        if (IsRecording && _currentRecordingCountdown > 0)
        {
            _currentRecordingCountdown = _currentRecordingCountdown - deltaTime;
            return true;
        }
        else
        {
            // Clamping stops an overshoot below zero, such as -0.02, from making the reported time
            // exceed the limit.
            _currentRecordingCountdown = Mathf.Max(_currentRecordingCountdown, 0f);
            StopRecording();
            return IsRecording;
        }
    }

    /// <summary>
    /// Shrinks a size to fit within maxWidth by maxHeight while keeping its aspect ratio; a limit
    /// of zero or less is skipped, and sizes already inside both limits pass through unchanged.
    /// </summary>
    private Resolution ResizeKeepAspectRatio(Resolution currentSize, int maxWidth, int maxHeight)
    {
        int height = currentSize.height;
        int width = currentSize.width;

        if (maxWidth > 0 && width > maxWidth)
        {
            // Decimal division keeps the fractional factor. Example: 2560x1440 gives a factor of
            // 2560/1920 = 1.333..., width 1920 and height 1440/1.333... = 1080, which then passes
            // the height check.
            decimal scalingFactor = Math.Abs(width / (decimal)maxWidth);
            width = maxWidth;
            // Math.Round on a decimal rounds halves to the nearest even integer.
            height = (int)Math.Round((height/scalingFactor));
        }

        if (maxHeight > 0 && height > maxHeight)
        {
            // Example: 1536x2048 passes the width check, then gets a factor of 2048/1080, height
            // 1080 and width 1536*1080/2048 = 810.
            decimal scalingFactor = Math.Abs(height / (decimal)maxHeight);
            height = maxHeight;
            width = (int)Math.Round((width/scalingFactor));
        }

        // Only width and height are set; the other Resolution fields keep their defaults.
        return new Resolution()
        {
            width = width,
            height = height,
        };
    }
}
