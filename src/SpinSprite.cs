/*
 * Pulses a widget's alpha every frame, starting in DOWN. It lowers alpha by 0.01 until it reaches
 * 0.1 or less, then raises it by 0.01 until it reaches 1 or more, and repeats. The step is per
 * frame, so pulse speed follows the frame rate.
 */
using UnityEngine;

public class SpinSprite: MonoBehaviour
{
	public enum GlowingState
	{
		UP,
		DOWN,
		
	}
	
	[SerializeField]
	private UIWidget _glowImage;
	
	private GlowingState _glowState;
	
	
	// Use this for initialization
	void Start () {
		_glowState = GlowingState.DOWN;
	}
	
	// Update is called once per frame
	void Update ()
	{
		GlowingBackground();
	}

	// Invoked in Update
	private void GlowingBackground()
	{
		switch(_glowState)
		{
		case GlowingState.DOWN:
			_glowImage.alpha -= 0.01f;
			
			if(_glowImage.alpha <= 0.1)
			{
				_glowState = GlowingState.UP;
			}
			
			break;
		
		case GlowingState.UP:
			_glowImage.alpha += 0.01f;
			
			if(_glowImage.alpha >= 1)
			{
				_glowState = GlowingState.DOWN;
			}
			
			break;
		}
	}
	

}
