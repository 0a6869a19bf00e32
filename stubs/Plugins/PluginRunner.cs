// Stand-in plumbing shared by the plug-in stand-ins (not a plug-in's API): a hidden object, kept across
// scene loads and made again when gone, whose behaviour is driven by the engine's frame loop. It
// advances the tweens and runs the calls that a device would answer later (after a delay in game time).
using System;
using System.Collections.Generic;
using UnityEngine;

internal class PluginRunner : MonoBehaviour
{
	private static PluginRunner mInstance;

	internal readonly List<LTDescr> tweens = new List<LTDescr>();
	private readonly List<KeyValuePair<float, Action>> mLater = new List<KeyValuePair<float, Action>>();

	internal static PluginRunner instance
	{
		get
		{
			if (mInstance == null)
			{
				GameObject go = new GameObject("_PluginRunner");
				DontDestroyOnLoad(go);
				mInstance = go.AddComponent<PluginRunner>();
			}
			return mInstance;
		}
	}

	/// <summary>The runner if it exists, without making one.</summary>
	internal static PluginRunner existing
	{
		get { return mInstance != null ? mInstance : null; }
	}

	/// <summary>Runs the action once the given game time has passed (on a later frame).</summary>
	internal static void Later(float seconds, Action action)
	{
		instance.mLater.Add(new KeyValuePair<float, Action>(Time.time + seconds, action));
	}

	private void Update()
	{
		float dt = Time.deltaTime;
		foreach (LTDescr tween in tweens.ToArray())
		{
			if (tweens.Contains(tween)) tween.Advance(dt);
		}

		for (int i = 0; i < mLater.Count; i++)
		{
			if (mLater[i].Key > Time.time) continue;
			Action action = mLater[i].Value;
			mLater.RemoveAt(i--);
			action();
		}
	}
}
