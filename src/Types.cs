/*
 * Keyframe animator constants and the animator's play states, plus the three music stage tiers
 * from Top to Bottom.
 */
using UnityEngine;

public static class KeyframeAnimatorConstants
{



    public const int DEFAULT_KEYFRAME_INDEX = 0;

	public static class TweenTypes
	{
		public const string MOTION = "motion";
	}

}

public enum KeyframeAnimatorState
{
    Playing,
    Paused,
    Stopped
};



public enum MusicStageTier
{
    Top, Middle, Bottom
};
