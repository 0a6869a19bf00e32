/*
 * Holds an inspector-assigned list of BinaryObject items and, in Awake, stamps each one with its
 * position in that list.
 */
using UnityEngine;
using System.Collections.Generic;
using Teldelix.Talravex.UI.StickerBook;

public class BookBackground : MonoBehaviour
{
	[SerializeField]
	private List<BinaryObject> _binaryObjects;

	public List<BinaryObject> BinaryObjects
	{
		get
		{
			return _binaryObjects;
		}
	}

	void Awake () 
	{
		for(int i = 0 ; i<_binaryObjects.Count;i++)
		{
			_binaryObjects[i].Index = i;
		}
	}

}
