/*
 * Plays ranges of a KeyframeAnimator's keyframes picked by index into a serialized list, and can
 * chain a one-shot range into a looping one. The chaining methods hook the animator's completion
 * event and remember which sequence to loop. The handler unhooks itself before starting that loop,
 * so each chain fires once.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimatedObject : MonoBehaviour
{
    [SerializeField]
    private KeyframeAnimator _animation;
    /// <summary>
    /// Each entry's x is the first keyframe and y the last; the int casts drop fractions, so (3.9,
    /// 10.2) plays keyframes 3 to 10.
    /// </summary>
    [SerializeField]
    private List<Vector2> _frames;

    private bool _isListening;
    private int _onCompleteSequence;

    public KeyframeAnimator Animator { get { return _animation; } }

    private void OnDestroy()
    {
        if (_isListening)
        {
            _animation.AnimationComplete -= OnAnimationComplete;
            _isListening = false;
        }
    }

    public void PlayFrames(int sequence, bool loop = false)
    {
        _animation.Play((int)_frames[sequence].x, (int)_frames[sequence].y, loop);
    }

    public void PlaySequences(int startSequence, int endSequence)
    {
        // Takes x from startSequence and y from endSequence: with entries (0, 10) and (11, 20),
        // arguments 0 and 1 play keyframes 0 to 20.
        _animation.Play((int)_frames[startSequence].x, (int)_frames[endSequence].y, false);
    }

    public void PlaySequencesThenLoop(int startSequence, int endSequence, int loopSequence)
    {
        // Unhooking first keeps a repeated call from hooking the handler twice, which would start
        // the loop twice on one completion.
        if (_isListening)
        {
            _animation.AnimationComplete -= OnAnimationComplete;
        }

        _animation.Play((int)_frames[startSequence].x, (int)_frames[endSequence].y, false);
        _animation.AnimationComplete += OnAnimationComplete;
        _isListening = true;
        _onCompleteSequence = loopSequence;
    }

    public void PlayOnceThenLoop(int playSequence, int loopSequence)
    {
        if (_isListening)
        {
            _animation.AnimationComplete -= OnAnimationComplete;
        }

        PlayFrames(playSequence);
        _animation.AnimationComplete += OnAnimationComplete;
        _isListening = true;
        _onCompleteSequence = loopSequence;
    }

    public float GetDuration(int sequence)
    {
        return _animation.GetDuration((int)_frames[sequence].x, (int)_frames[sequence].y);
    }

    public void GotoFrame(int frame)
    {
        _animation.PauseAtKeyframe = frame;
    }

    private void OnAnimationComplete(KeyframeAnimator animator)
    {
        _isListening = false;
        _animation.AnimationComplete -= OnAnimationComplete;

        PlayFrames(_onCompleteSequence, true);
    }
}
