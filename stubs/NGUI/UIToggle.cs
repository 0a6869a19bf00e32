// Stand-in for the UI library's UIToggle: a check box, or a radio button when group is not 0. A click
// flips value (a radio button only turns on); turning a radio button on turns the others of its group
// off. Each change of value runs the onChange list with UIToggle.current set. Until value is first
// set, it is startsActive.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : UIWidgetContainer
{
	public static UIToggle current;

	private static readonly List<UIToggle> mList = new List<UIToggle>();

	public int group = 0;
	public bool startsActive = false;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[NonSerialized] private bool mIsActive;
	[NonSerialized] private bool mValueSet;

	public bool value
	{
		get { return mValueSet ? mIsActive : startsActive; }
		set { Set(value); }
	}

	public void Set(bool state)
	{
		bool previous = value;
		mIsActive = state;
		mValueSet = true;
		if (previous == state) return;

		if (state && group != 0)
		{
			mList.RemoveAll(t => t == null);
			foreach (UIToggle other in mList.ToArray())
			{
				if (other != this && other.group == group) other.Set(false);
			}
		}

		UIToggle before = current;
		current = this;
		try { EventDelegate.Execute(onChange); }
		finally { current = before; }
	}

	protected virtual void OnEnable()
	{
		if (!mList.Contains(this)) mList.Add(this);
	}

	protected virtual void OnDisable()
	{
		mList.Remove(this);
	}

	protected virtual void OnClick()
	{
		if (!enabled) return;
		if (group != 0) value = true;
		else value = !value;
	}
}
