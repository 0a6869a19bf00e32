using System;
using UnityEngine;

/// <summary>
/// Plays a timeline of TotalFrames keyframes at FPS keyframes a second. Play runs from the current
/// keyframe to LoopToKeyframe (inclusive, held within the timeline); at the end it wraps to
/// LoopFromKeyframe when LoopAnimation is set, otherwise it stops there. AnimationComplete is raised
/// each time the end is reached.
/// </summary>
public class KeyframeAnimator : MonoBehaviour
{
    public event Action<KeyframeAnimator> AnimationComplete;

    [SerializeField]
    private int _totalFrames = 1;
    [SerializeField]
    private int _fps = 24;
    [SerializeField]
    private bool _loopAnimation;
    [SerializeField]
    private int _loopFromKeyframe;
    [SerializeField]
    private int _loopToKeyframe = int.MaxValue;

    private int _currentKeyframe = KeyframeAnimatorConstants.DEFAULT_KEYFRAME_INDEX;
    private KeyframeAnimatorState _state = KeyframeAnimatorState.Stopped;
    // Time played since the current keyframe was reached.
    private float _frameTime;

    public int TotalFrames { get { return _totalFrames; } }

    public int FPS
    {
        get { return _fps; }
        set { _fps = value; }
    }

    public bool LoopAnimation { set { _loopAnimation = value; } }

    public int LoopFromKeyframe { set { _loopFromKeyframe = value; } }

    public int LoopToKeyframe { set { _loopToKeyframe = value; } }

    public KeyframeAnimatorState State { get { return _state; } }

    public int CurrentKeyframe { get { return _currentKeyframe; } }

    /// <summary>
    /// Moves to the keyframe and pauses there; Play carries on from it.
    /// </summary>
    public int PauseAtKeyframe
    {
        set
        {
            GoToKeyframe(value);
            _state = KeyframeAnimatorState.Paused;
        }
    }

    public void Play()
    {
        _frameTime = 0f;
        _state = KeyframeAnimatorState.Playing;
    }

    public void Play(int from, int to, bool loop)
    {
        _loopFromKeyframe = from;
        _loopToKeyframe = to;
        _loopAnimation = loop;
        GoToKeyframe(from);
        Play();
    }

    public void Stop()
    {
        _state = KeyframeAnimatorState.Stopped;
    }

    public void Stop(int keyframe)
    {
        Stop();
        GoToKeyframe(keyframe);
    }

    /// <summary>
    /// Shows the keyframe without changing the play state.
    /// </summary>
    public void GoToKeyframe(int keyframe)
    {
        _currentKeyframe = ClampKeyframe(keyframe);
        _frameTime = 0f;
    }

    /// <summary>
    /// Seconds from showing keyframe from until the end of keyframe to, e.g. 0 to 47 at 24 fps is 2.
    /// </summary>
    public float GetDuration(int from, int to)
    {
        return (ClampKeyframe(to) - ClampKeyframe(from) + 1) / (float)_fps;
    }

    private int ClampKeyframe(int keyframe)
    {
        return Mathf.Clamp(keyframe, 0, Mathf.Max(0, _totalFrames - 1));
    }

    private void Update()
    {
        if (_state != KeyframeAnimatorState.Playing || _fps <= 0)
        {
            return;
        }

        _frameTime += Time.deltaTime;
        float frameLength = 1f / _fps;

        while (_frameTime >= frameLength && _state == KeyframeAnimatorState.Playing)
        {
            _frameTime -= frameLength;

            if (_currentKeyframe < ClampKeyframe(_loopToKeyframe))
            {
                _currentKeyframe++;
                continue;
            }

            if (_loopAnimation)
            {
                _currentKeyframe = ClampKeyframe(_loopFromKeyframe);
            }
            else
            {
                _state = KeyframeAnimatorState.Stopped;
            }

            // A handler may start another range, which then runs from the next frame on.
            if (AnimationComplete != null)
            {
                AnimationComplete(this);
            }
            break;
        }
    }
}
