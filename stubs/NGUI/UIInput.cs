// Stand-in for the UI library's UIInput: a text field. Setting value (what typing does) shows the text
// on its label and runs the onChange list with UIInput.current set.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public static UIInput current;

	public UILabel label;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] private string mValue = "";

	public string value
	{
		get { return mValue; }
		set
		{
			string text = value ?? "";
			if (text == mValue) return;
			mValue = text;
			if (label != null) label.text = text;

			UIInput before = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = before; }
		}
	}
}
