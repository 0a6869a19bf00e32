/*
 * Plays the puzzle activity through the UI helpers of ActivityTestBase: a difficulty is tapped,
 * the game view is read for its slot grid and piece carousel, and pieces are dragged onto slots.
 * Pieces are matched to slots by sprite. The tests check how the picture is cut, that a wrong drop
 * sends a piece back, the idle hint, and the complete popup's two exits.
 */
using System.Collections.Generic;
using System.Linq;
using Teldelix.Jalvavia.UI;
using UnityEngine;
using Xunit;

namespace Jalvavia.Tests
{
	/// <summary>PLAN job 12: the puzzle, from the difficulty screen to the complete popup.</summary>
	public class PuzzleTests : ActivityTestBase
	{
		/// <summary>
		/// Expects the difficulty screen to be showing, and returns the game view that the start
		/// button opens.
		/// </summary>
		private PuzzleGameView StartPuzzle(string difficulty)
		{
			Tap("PuzzleDifficultyUI/Difficulty/" + difficulty);
			Tap("PuzzleDifficultyUI/StartButton");
			return View<PuzzleGameView>();
		}

		/// <summary>Drops pieces from the carousel on their own slots, the slot whose faint image is the piece's.</summary>
		private void PlacePieces(PuzzleGameView game, int count)
		{
			List<Transform> slots = game.PuzzleGrid.GetChildList();
			foreach (Transform piece in game.CarouselGrid.GetChildList().Take(count))
			{
				// Single fails the test if no slot shows this piece's sprite, or if more than one
				// does.
				PuzzleSlot slot = slots.Select(s => s.GetComponent<PuzzleSlot>()).Single(s => s.CorrectPiece.sprite2D == piece.GetComponentInChildren<UI2DSprite>().sprite2D);
				Drag(piece.gameObject, slot.gameObject);
				// A correct drop moves the piece out of the carousel into the slot's CorrectSlot
				// transform.
				Assert.Equal(slot.CorrectSlot, piece.parent);
			}
		}

		[Fact]
		public void PiecesArePlacedOrReturnedUntilTheCompletePopupOffersReplayAndHome()
		{
			StartActivity("Meadow", "Puzzle");
			PuzzleGameView game = StartPuzzle("Easy");
			List<Transform> slots = game.PuzzleGrid.GetChildList();
			Transform first = game.CarouselGrid.GetChildList()[0];

			// The carousel lists pieces in slot order, so slot 1 is not this piece's slot. The
			// drop is refused and all nine Easy pieces stay in the carousel.
			Drag(first.gameObject, slots[1].gameObject);
			Assert.Equal(game.CarouselGrid.transform, first.parent);
			Assert.Equal(9, game.CarouselGrid.GetChildList().Count);

			PlacePieces(game, 9);
			// These frames let the complete popup appear before its buttons are tapped.
			RunFrames(10);
			Tap("PuzzleCompletePopup/ReplayButton");
			Assert.NotNull(Find("PuzzleDifficultyUI"));

			game = StartPuzzle("Easy");
			PlacePieces(game, 9);
			RunFrames(10);
			Tap("PuzzleCompletePopup/HomeButton");
			Assert.NotNull(Find("MainMenuUI"));
		}

		[Theory]
		[InlineData("Easy", 3, 3)]
		[InlineData("Medium", 4, 3)]
		[InlineData("Hard", 4, 4)]
		public void ThePictureIsCutIntoAPieceForEachSlotTopRowFirst(string difficulty, int columns, int rows)
		{
			StartActivity("Harbor", "Puzzle");
			PuzzleGameView game = StartPuzzle(difficulty);

			List<Transform> slots = game.PuzzleGrid.GetChildList();
			Assert.Equal(columns * rows, slots.Count);
			Assert.Equal(columns * rows, game.CarouselGrid.GetChildList().Count);
			// The picture is scaled to 1368x1032; slot k holds the piece of column k % columns, row k / columns from the top.
			for (int k = 0; k < slots.Count; k++)
			{
				Rect rect = slots[k].GetComponent<PuzzleSlot>().CorrectPiece.sprite2D.rect;
				// Rect y counts from the bottom, so the top row has the largest y. For Medium
				// (4x3), slot 5 is column 1, row 1: x = 342, y = (3 - 1 - 1) * 344 = 344, size
				// 342x344.
				Assert.Equal(new Rect(k % columns * (1368 / columns), (rows - 1 - k / columns) * (1032 / rows), 1368 / columns, 1032 / rows), rect);
				Assert.Same(slots[k].GetComponent<PuzzleSlot>().CorrectPiece.sprite2D, game.CarouselGrid.GetChildList()[k].GetComponentInChildren<UI2DSprite>().sprite2D);
			}
		}

		[Fact]
		public void AHintFadesInAnEmptySlotAfterFourIdleSecondsOrOnTheHintButton()
		{
			StartActivity("Meadow", "Puzzle");
			PuzzleGameView game = StartPuzzle("Easy");
			PlacePieces(game, 8);
			// This is the one slot with no placed piece; its CorrectPiece is the faint image that
			// the hint fades.
			UI2DSprite empty = game.PuzzleGrid.GetChildList().Select(s => s.GetComponent<PuzzleSlot>()).Single(s => s.GetComponentInChildren<CarouselItem>() == null).CorrectPiece;

			// After 60 frames the hint has not begun; 20 frames later it is at half alpha, and 30
			// more fade it out again.
			RunFrames(60);
			Assert.Equal(0f, empty.alpha);
			RunFrames(20);
			Assert.Equal(0.5f, empty.alpha, 3);
			RunFrames(30);
			Assert.Equal(0f, empty.alpha, 3);

			// The button shows the hint at once, without waiting for idle time.
			Tap("PuzzleGameUI/HintButton");
			Assert.Equal(0.5f, empty.alpha, 3);
		}
	}
}
