/*
 * Scrolls a cloud texture sideways across its widget in an endless loop by tweening the x offset
 * of the texture's UV rect. Start waits one frame plus _startDelay seconds and then calls
 * AnimateCloud. AnimateCloud sets the alpha, works out the UV width and starts a LeanTween that
 * feeds UpdateUV. When the tween completes it calls AnimateCloud again, so every pass restarts
 * from the same edge.
 */
using System.Collections;
using System;
using UnityEngine;

public class CloudAnimator : MonoBehaviour {

	[SerializeField] private UITexture _cloudTexture;
    [SerializeField] private bool _flippedTexture;
    [SerializeField, Range(0, 4096)] private int _originalWidth;

	[Range(0, 120)]
	[SerializeField] private float _startDelay;

	[Range(0, 360)]
	[SerializeField] private float _animationTime;

	[SerializeField, Range(0, 100)] private int _alphaPercent;

	private float _uvWidth;

	private void Awake()
	{
		// Keeps the cloud invisible during the start delay; AnimateCloud sets the real alpha.
		_cloudTexture.alpha = 0;
	}
	
	private void Start () 
	{
		if(_cloudTexture == null)
		{
			Debug.LogError("Your cloud texture is null. Fix it");
			return;
		}

        StartCoroutine(WaitForFrame(_startDelay, AnimateCloud));
    }

    private void AnimateCloud()
    {
        _cloudTexture.alpha = _alphaPercent / 100f;
        // The window is the widget's share of the source width, e.g. a 512 widget over a 2048
        // original gives 0.25, a quarter slice.
        _uvWidth = _cloudTexture.width / (float)_originalWidth;

        // Unflipped, the window starts just left of the texture (-_uvWidth) and ends past its
        // right edge (1); flipped swaps the ends.
        float startX = _flippedTexture ? 1f : -_uvWidth;
        float endX = _flippedTexture ? -_uvWidth : 1f;

        _cloudTexture.uvRect = new Rect(startX, 0f, _uvWidth, 1f);

        LeanTween.value(gameObject, UpdateUV, startX, endX, _animationTime).setOnComplete(AnimateCloud);
    }

	private void UpdateUV(float val)
	{
        _cloudTexture.uvRect = new Rect(val, 0f, _uvWidth, 1f);
	}

	private IEnumerator WaitForFrame(float delay, Action callback)
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(delay);

        if (callback != null)
        {
            callback();
        }
    }
}
