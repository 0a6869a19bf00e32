/*
 * Plays an intro keyframe range once when the object starts, then plays a looping idle range once
 * the animator reports the intro complete.
 */
using UnityEngine;

public class RewardAnimationController : MonoBehaviour
{
    private KeyframeAnimator _animation;

    [SerializeField]
    private int introStartKeyFrame;
    [SerializeField]
    private int introEndKeyFrame;

    [SerializeField]
    private int idleStartKeyFrame;
    [SerializeField]
    private int idleEndKeyFrame;

    void Start()
    {
        _animation = gameObject.GetComponent<KeyframeAnimator>();
        PlayIntroAnimation();

        // The handler stays hooked until destroy, so any later completion the animator raises also
        // restarts the idle loop.
        _animation.AnimationComplete += HandleIntroAnimationComplete;
    }

    void OnDestroy()
    {
        _animation.AnimationComplete -= HandleIntroAnimationComplete;
    }

    void HandleIntroAnimationComplete(KeyframeAnimator obj)
    {
        PlayIdleAnimation();
    }

    private void PlayIntroAnimation()
    {
        _animation.Play(introStartKeyFrame, introEndKeyFrame, false);
    }

    private void PlayIdleAnimation()
    {
        _animation.Play(idleStartKeyFrame, idleEndKeyFrame, true);
    }
}
