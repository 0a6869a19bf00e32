// Stand-in for the UI library's UIButton: a click on its object (OnClick from UICamera) runs the
// onClick list, with UIButton.current set, when the button is enabled and its collider too.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIWidgetContainer
{
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	/// <summary>Enabled with an enabled collider; setting it turns the collider on or off (or the button when it has none).</summary>
	public bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider col = GetComponent<Collider>();
			return col == null || col.enabled;
		}
		set
		{
			if (isEnabled == value) return;
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
			else enabled = value;
		}
	}

	protected virtual void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = null; }
	}
}
