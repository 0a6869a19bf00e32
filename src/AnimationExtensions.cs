/*
 * Poses an Animation at a given time of a named clip by playing it almost frozen, sampling once,
 * then restoring speed and stopping.
 */
using UnityEngine;

public static class AnimationExtensions {
	public static void SampleClipAtTime (this Animation animation, string clipName, float time) {
		AnimationState animState = animation[clipName];
		if ( animState != null ) {
			animState.time = time;
			animState.speed = 0.0001f;
			animation.Play( clipName );
			animation.Sample();
			animState.speed = 1.0f;
			animation.Stop();
		}
	}

	public static void SampleEndOfClip (this Animation animation, string clipName) {
		AnimationState animState = animation[clipName];
		if ( animState ) {
			// Samples 0.0001 seconds before the clip's length, and a missing clip does nothing.
			SampleClipAtTime (animation, clipName, animState.length - 0.0001f);
		}
	}
}
