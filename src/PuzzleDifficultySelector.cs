using UnityEngine;
using Teldelix.Jalvavia.Controllers;

/// <summary>
/// Three toggles, one per difficulty; the selection is whichever toggle is on, easy when none is.
/// </summary>
public class PuzzleDifficultySelector : MonoBehaviour
{
	[SerializeField]
	private UIToggle _mediumToggle;

	[SerializeField]
	private UIToggle _hardToggle;

	public PuzzleGameController.PuzzleDifficulty CurrentSelectedDifficulty
	{
		get
		{
			if (_hardToggle.value)
			{
				return PuzzleGameController.PuzzleDifficulty.HARD;
			}
			if (_mediumToggle.value)
			{
				return PuzzleGameController.PuzzleDifficulty.MEDIUM;
			}
			return PuzzleGameController.PuzzleDifficulty.EASY;
		}
	}
}
