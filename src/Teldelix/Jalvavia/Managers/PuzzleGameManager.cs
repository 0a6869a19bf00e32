using System.Collections.Generic;
using Teldelix.Jalvavia.Data;

namespace Teldelix.Jalvavia.Managers
{
	public class PuzzleGameManager
	{
		public PuzzleGameManager()
		{

		}

		/// <summary>
		/// Returns false with a null array when nothing is unlocked, unlike the music list, which
		/// returns an empty array.
		/// </summary>
		public bool GetUnlockedPuzzles(out ContentDataEntry[] puzzles)
		{ 
			// Get the unlocked puzzles for the active license
			var unlockedContent = AppManager.GetUnlockedContentForActiveLicense(ContentDataEntry.EntryType.Puzzle);
			
			if (unlockedContent == null || unlockedContent.Count == 0)
			{
				puzzles = null;
				return false;
			}
			
			var license = AppManager.ActiveLicense;
			var entries = new List<ContentDataEntry>(unlockedContent.Count);
			
			// Get content entries from the unlocked puzzle ids
			foreach (var unlockedPuzzle in unlockedContent)
			{
				ContentDataEntry contentEntry;
				
				// Grab the puzzle content entries
				if (ContentManager.GetContentEntryForLicenseById(license.ID, unlockedPuzzle.ID, out contentEntry))
					entries.Add(contentEntry);
			}
			
			// Now create the array
			puzzles = entries.ToArray();

			return true;
		}
	}
}
