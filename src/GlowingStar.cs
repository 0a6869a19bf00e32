/*
 * Makes a glow widget pulse endlessly by moving its alpha 0.003 per frame between about 0.07 and
 * 0.25, turning at each end. The step is per frame rather than per second, so one sweep takes
 * about 60 frames at any frame rate.
 */
using UnityEngine;

public class GlowingStar : MonoBehaviour
{
    [SerializeField]
    private UIWidget _glowImage;
    
    private const float _glowSpeedStar = 0.003f;
        
    public enum GlowingStateStar
    {
        UP,
        DOWN,
    }

    private GlowingStateStar _glowState;

    // Use this for initialization
    void Start()
    {
        // Starts by fading down, from whatever alpha the widget already has.
        _glowState = GlowingStateStar.DOWN;
    }
    
    void Update()
    {
    	GlowingBackground();
    }
    
    private void GlowingBackground()
    {
        switch (_glowState)
        {
            case GlowingStateStar.DOWN:
            {
                _glowImage.alpha -= _glowSpeedStar;
                if (_glowImage.alpha <= 0.07)
                {
                    _glowState = GlowingStateStar.UP;
                }
                break;
            }
            case GlowingStateStar.UP:
            {
                _glowImage.alpha += _glowSpeedStar;
                if (_glowImage.alpha >= 0.25)
                {
                    _glowState = GlowingStateStar.DOWN;
                }
                break;
            }
        }     
    }
}
