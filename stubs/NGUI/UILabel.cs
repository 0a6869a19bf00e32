// Stand-in for the UI library's UILabel: a text widget; it holds its text (nothing is drawn).
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField] private string mText = "";

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}
}
