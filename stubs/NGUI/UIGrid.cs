// Stand-in for the UI library's UIGrid: lays its children out in cells of cellWidth x cellHeight,
// maxPerLine to a line (0 = one line), rows going down from the grid's origin, on Reposition, at start
// and on the frame after repositionNow is set. Hidden children are skipped when hideInactive is set;
// the children are taken in sibling order, or sorted by name or position when sorting says so.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public enum Sorting
	{
		None,
		Alphabetic,
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;
	public bool repositionNow = false;

	protected virtual void Start()
	{
		Reposition();
	}

	protected virtual void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	/// <summary>The children the grid lays out, in layout order.</summary>
	public List<Transform> GetChildList()
	{
		List<Transform> children = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (!hideInactive || child.gameObject.activeSelf) children.Add(child);
		}

		switch (sorting)
		{
			case Sorting.Alphabetic:
				SortStable(children, (a, b) => string.CompareOrdinal(a.name, b.name));
				break;
			case Sorting.Horizontal:
				SortStable(children, (a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
				break;
			case Sorting.Vertical:
				SortStable(children, (a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
				break;
		}
		return children;
	}

	public int GetIndex(Transform trans)
	{
		return GetChildList().IndexOf(trans);
	}

	/// <summary>Moves the object under the grid and lays the grid out again.</summary>
	public void AddChild(Transform trans)
	{
		if (trans == null) return;
		trans.parent = transform;
		Reposition();
	}

	public virtual void Reposition()
	{
		List<Transform> children = GetChildList();
		for (int i = 0; i < children.Count; i++)
		{
			int along = maxPerLine > 0 ? i % maxPerLine : i;
			int line = maxPerLine > 0 ? i / maxPerLine : 0;
			int column = arrangement == Arrangement.Horizontal ? along : line;
			int row = arrangement == Arrangement.Horizontal ? line : along;

			Transform t = children[i];
			t.localPosition = new Vector3(column * cellWidth, -row * cellHeight, t.localPosition.z);
		}
	}

	private static void SortStable(List<Transform> items, System.Comparison<Transform> comparison)
	{
		List<Transform> copy = new List<Transform>(items);
		items.Sort((a, b) =>
		{
			int c = comparison(a, b);
			return c != 0 ? c : copy.IndexOf(a).CompareTo(copy.IndexOf(b));
		});
	}
}
