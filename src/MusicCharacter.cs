using UnityEngine;

/// <summary>
/// A music stage character prefab: its widget (a UIAnimationWidget sizing the animation below it),
/// the keyframe animation danced to the music, the pose shown in the carousel, the name of its
/// track clips (AudioName_top, _middle, _bottom and, with a vocal, AudioName_top_vocal) and how far
/// above the stage it is drawn.
/// </summary>
public class MusicCharacter : MonoBehaviour
{
    [SerializeField]
    private string _audioName;
    [SerializeField]
    private bool _hasVocal;
    [SerializeField]
    private float _verticalOffset;
    [SerializeField]
    private int _carouselPauseKeyframe;

    private KeyframeAnimator _animator;
    private UIWidget _widget;

    public KeyframeAnimator Animator { get { return _animator; } }

    public UIWidget Widget { get { return _widget; } }

    public string AudioName { get { return _audioName; } }

    public bool HasVocal { get { return _hasVocal; } }

    public float VerticalOffset { get { return _verticalOffset; } }

    public int CarouselPauseKeyframe { get { return _carouselPauseKeyframe; } }

    private void Awake()
    {
        SetupComponents();
    }

    /// <summary>
    /// Finds the widget and the animation and shows the carousel pose, so the animation container
    /// measures the size of that pose.
    /// </summary>
    public void SetupComponents()
    {
        _widget = GetComponent<UIWidget>();
        _animator = GetComponentInChildren<KeyframeAnimator>();
        _animator.GoToKeyframe(_carouselPauseKeyframe);

        UIAnimationWidget animationWidget = _widget as UIAnimationWidget;
        if (animationWidget != null)
        {
            animationWidget.UpdateAnimationSize();
        }
    }
}
