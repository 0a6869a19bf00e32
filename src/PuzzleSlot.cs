using UnityEngine;

/// <summary>
/// One drop cell of the puzzle grid. CorrectPiece is the faint image of the piece that belongs
/// here (also used for hints); a correct piece is reparented under CorrectSlot.
/// </summary>
public class PuzzleSlot : MonoBehaviour
{
	[SerializeField]
	private UI2DSprite _correctPiece;

	[SerializeField]
	private Transform _correctSlot;

	public UI2DSprite CorrectPiece
	{
		get { return _correctPiece; }
	}

	public Transform CorrectSlot
	{
		get { return _correctSlot; }
	}
}
