// Stand-in for the tweening plug-in: LeanTween.value tweens a number from one value to another over a
// time, after an optional delay, easing it, calling the update callback every frame and the complete
// callback at the end. Tweens advance every frame on a hidden object (see PluginRunner) and end with
// the object they belong to.
using System;
using UnityEngine;

public enum LeanTweenType
{
	linear,
	easeOutQuad,
	easeOutElastic,
}

public static class LeanTween
{
	public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
	{
		LTDescr tween = new LTDescr(gameObject, from, to, time);
		tween.onUpdate = callOnUpdate;
		return Add(tween);
	}

	public static LTDescr value(GameObject gameObject, Action<float, object> callOnUpdate, float from, float to, float time)
	{
		LTDescr tween = new LTDescr(gameObject, from, to, time);
		tween.onUpdateParam = callOnUpdate;
		return Add(tween);
	}

	/// <summary>Stops every tween of the object, without their complete callbacks.</summary>
	public static void cancel(GameObject gameObject)
	{
		PluginRunner runner = PluginRunner.existing;
		if (runner != null) runner.tweens.RemoveAll(t => t.gameObject == gameObject);
	}

	private static LTDescr Add(LTDescr tween)
	{
		PluginRunner.instance.tweens.Add(tween);
		return tween;
	}
}

/// <summary>One tween; the set* calls configure it and return it for chaining.</summary>
public class LTDescr
{
	internal readonly GameObject gameObject;
	internal Action<float> onUpdate;
	internal Action<float, object> onUpdateParam;
	private readonly float mFrom;
	private readonly float mTo;
	private readonly float mTime;
	private float mDelay;
	private float mPassed;
	private LeanTweenType mEase = LeanTweenType.linear;
	private object mUpdateParam;
	private Action mOnComplete;
	private Action<object> mOnCompleteParam;
	private object mCompleteParam;

	internal LTDescr(GameObject gameObject, float from, float to, float time)
	{
		this.gameObject = gameObject;
		mFrom = from;
		mTo = to;
		mTime = time;
	}

	public LTDescr setEase(LeanTweenType ease)
	{
		mEase = ease;
		return this;
	}

	public LTDescr setDelay(float delay)
	{
		mDelay = delay;
		return this;
	}

	public LTDescr setOnUpdateParam(object param)
	{
		mUpdateParam = param;
		return this;
	}

	public LTDescr setOnComplete(Action onComplete)
	{
		mOnComplete = onComplete;
		return this;
	}

	public LTDescr setOnComplete(Action<object> onComplete)
	{
		mOnCompleteParam = onComplete;
		return this;
	}

	public LTDescr setOnCompleteParam(object param)
	{
		mCompleteParam = param;
		return this;
	}

	/// <summary>Stops this tween without its complete callback.</summary>
	public void cancel()
	{
		PluginRunner runner = PluginRunner.existing;
		if (runner != null) runner.tweens.Remove(this);
	}

	internal void Advance(float deltaTime)
	{
		if (gameObject == null)
		{
			cancel();
			return;
		}

		if (mDelay > 0f)
		{
			mDelay -= deltaTime;
			if (mDelay > 0f) return;
			deltaTime = -mDelay;
			mDelay = 0f;
		}

		mPassed += deltaTime;
		float ratio = mTime > 0f ? Mathf.Clamp01(mPassed / mTime) : 1f;
		float value = mFrom + (mTo - mFrom) * Ease(mEase, ratio);

		if (onUpdate != null) onUpdate(value);
		if (onUpdateParam != null) onUpdateParam(value, mUpdateParam);

		if (ratio >= 1f)
		{
			cancel();
			if (mOnComplete != null) mOnComplete();
			if (mOnCompleteParam != null) mOnCompleteParam(mCompleteParam);
		}
	}

	/// <summary>The eased share (0..1, the elastic one overshooting) of the way at the given share of the time.</summary>
	private static float Ease(LeanTweenType ease, float t)
	{
		switch (ease)
		{
			case LeanTweenType.easeOutQuad:
				return t * (2f - t);
			case LeanTweenType.easeOutElastic:
				if (t <= 0f || t >= 1f) return t;
				const float period = 0.3f;
				return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - period / 4f) * (2f * Mathf.PI) / period) + 1f;
			default:
				return t;
		}
	}
}
