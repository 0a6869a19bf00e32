// Stand-ins for the two video-recording plug-ins. iVidCapPro (iOS; with its iVidCapProVideo camera and
// iVidCapProAudio listener components) and MediaForMobileVideoCapture (Android) each record a session:
// it starts, counts the frames that pass while it runs, and when ended writes a file into the gallery
// folder (Application.persistentDataPath/Gallery) describing the recording (no picture is captured).
// iVidCapPro reports the end a frame later through the complete or error callbacks registered with it.
using System;
using System.IO;
using UnityEngine;

public class iVidCapPro : MonoBehaviour
{
	public enum CaptureAudio
	{
		No_Audio,
		Audio,
	}

	public enum CaptureFramerateLock
	{
		Unlocked,
		Locked,
	}

	public enum VideoDisposition
	{
		Save_Video_To_Album,
		Save_Video_To_Documents,
		Discard_Video,
	}

	public enum SessionStatusCode
	{
		OK,
		Failed_SessionNotRecording,
		Failed_SessionAlreadyRecording,
	}

	public delegate void SessionCompleteDelegate();
	public delegate void SessionErrorDelegate(SessionStatusCode status);

	public iVidCapProVideo[] videoCameras;
	public iVidCapProAudio saveAudio;

	[NonSerialized] private SessionCompleteDelegate mComplete;
	[NonSerialized] private SessionErrorDelegate mError;
	[NonSerialized] private bool mRecording;
	[NonSerialized] private string mSessionName;
	[NonSerialized] private int mWidth, mHeight, mFrames;
	[NonSerialized] private float mFrameRate;
	[NonSerialized] private CaptureAudio mAudio;

	public void PreInitVidCapProRenderTexture(int width, int height)
	{
		mWidth = width;
		mHeight = height;
	}

	public void RegisterSessionCompleteDelegate(SessionCompleteDelegate del) { mComplete += del; }
	public void UnregisterSessionCompleteDelegate(SessionCompleteDelegate del) { mComplete -= del; }
	public void RegisterSessionErrorDelegate(SessionErrorDelegate del) { mError += del; }
	public void UnregisterSessionErrorDelegate(SessionErrorDelegate del) { mError -= del; }

	public SessionStatusCode BeginRecordingSession(string videoName, int frameWidth, int frameHeight, float frameRate, CaptureAudio captureAudio, CaptureFramerateLock captureFramerateLock)
	{
		if (mRecording)
		{
			Report(SessionStatusCode.Failed_SessionAlreadyRecording);
			return SessionStatusCode.Failed_SessionAlreadyRecording;
		}
		mRecording = true;
		mSessionName = videoName;
		mWidth = frameWidth;
		mHeight = frameHeight;
		mFrameRate = frameRate;
		mAudio = captureAudio;
		mFrames = 0;
		return SessionStatusCode.OK;
	}

	/// <summary>Ends the session; framesRecorded is the number of frames it ran. The file is written unless discarded.</summary>
	public SessionStatusCode EndRecordingSession(VideoDisposition action, out int framesRecorded)
	{
		framesRecorded = mFrames;
		if (!mRecording)
		{
			Report(SessionStatusCode.Failed_SessionNotRecording);
			return SessionStatusCode.Failed_SessionNotRecording;
		}
		mRecording = false;
		if (action != VideoDisposition.Discard_Video)
		{
			VideoFile.Write(mSessionName + ".mov", mWidth, mHeight, mFrameRate, mFrames, mAudio == CaptureAudio.Audio);
		}
		Report(SessionStatusCode.OK);
		return SessionStatusCode.OK;
	}

	private void Update()
	{
		if (mRecording) mFrames++;
	}

	/// <summary>Calls the registered callbacks on a later frame, as the native teardown does.</summary>
	private void Report(SessionStatusCode status)
	{
		PluginRunner.Later(0f, () =>
		{
			if (status == SessionStatusCode.OK) { if (mComplete != null) mComplete(); }
			else if (mError != null) mError(status);
		});
	}
}

/// <summary>The camera whose picture iVidCapPro records.</summary>
public class iVidCapProVideo : MonoBehaviour
{
}

/// <summary>The audio listener whose sound iVidCapPro records.</summary>
public class iVidCapProAudio : MonoBehaviour
{
}

public class MediaForMobileVideoCapture : MonoBehaviour
{
	public int videoWidth = 640;
	public int videoHeight = 480;
	public int videoFrameRate = 30;
	public int videoBitRate = 4000;
	public string fileName = "video";

	[NonSerialized] private bool mCapturing;
	[NonSerialized] private int mFrames;

	public void StartCapturing()
	{
		if (mCapturing) return;
		mCapturing = true;
		mFrames = 0;
	}

	public void StopCapturing()
	{
		if (!mCapturing) return;
		mCapturing = false;
		VideoFile.Write(fileName + ".mp4", videoWidth, videoHeight, videoFrameRate, mFrames, true);
	}

	private void Update()
	{
		if (mCapturing) mFrames++;
	}
}

internal static class VideoFile
{
	/// <summary>Writes the recording's description into the gallery folder.</summary>
	internal static void Write(string name, int width, int height, float frameRate, int frames, bool audio)
	{
		string path = DeviceGallery.NewFilePath(name);
		File.WriteAllText(path, string.Format("video {0}x{1} at {2} fps, {3} frames, audio {4}\n", width, height, frameRate, frames, audio ? "on" : "off"));
		Debug.Log(string.Format("[Video] saved {0} ({1} frames)", path, frames));
	}
}
