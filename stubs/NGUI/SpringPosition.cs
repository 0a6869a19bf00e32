// Stand-in for the UI library's SpringPosition: moves its object toward target a little each frame
// (faster with a higher strength), then snaps to it, turns itself off and calls onFinished.
using System;
using UnityEngine;

public class SpringPosition : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public bool worldSpace = false;
	[NonSerialized] public OnFinished onFinished;

	/// <summary>Starts (or retargets) the object's spring toward pos, in local space.</summary>
	public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPosition sp = go.GetComponent<SpringPosition>();
		if (sp == null) sp = go.AddComponent<SpringPosition>();
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}

	protected virtual void Update()
	{
		Vector3 from = worldSpace ? transform.position : transform.localPosition;
		Vector3 next = Vector3.Lerp(from, target, 1f - Mathf.Exp(-strength * Time.deltaTime));
		bool arrived = (next - target).sqrMagnitude < 0.01f;
		if (arrived) next = target;

		if (worldSpace) transform.position = next;
		else transform.localPosition = next;

		if (arrived)
		{
			enabled = false;
			if (onFinished != null) onFinished();
		}
	}
}
