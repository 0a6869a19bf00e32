using UnityEngine;
using System.Collections.Generic;
using Teldelix.Jalvavia.Data;

namespace Teldelix.Jalvavia.Managers
{
	public static class PhotoBookManager 
	{ 
		/// <summary>
		/// Splits the license's stickers into locked and unlocked; both are empty when no license
		/// is active.
		/// </summary>
		public static void GetAllStickerUnlockableContentData(out UnlockableContentDataEntry[] lockedStickers, out UnlockableContentDataEntry[] unlockedStickers)
		{
			var license = AppManager.ActiveLicense;
			
			if (license == null)
			{
				lockedStickers = new UnlockableContentDataEntry[0];
				unlockedStickers = new UnlockableContentDataEntry[0];
				return;
			}
			
			// Get all of the unlocked and locked content ids
			var stickers = new List<ContentDataEntry>();
			stickers.AddRange(license.PhotoStickers);
			var unlockedStickersEntries = new List<UnlockableContentDataEntry>();
			var lockedStickersEntries = new List<UnlockableContentDataEntry>();
			
			// Sort them inot their corresponding lists
			for (int i = 0; i < stickers.Count; i++)
			{
				var stickerEntry = stickers[i];
				
				// Check to see if the sticker is unlocked
				UnlockableContentEntry unlockableData;
				// The unlockable data is kept even for locked stickers and is whatever the lookup
				// returned as out.
				bool isUnlocked = AppManager.GetUnlockedContent(stickerEntry.ID, out unlockableData);
				
				// Create the content to store in the list
				UnlockableContentDataEntry unlockedContentData = new UnlockableContentDataEntry()
				{
					contentData = stickerEntry, 
					unlockableData = unlockableData
				};
				
				// Finally store it in the proper lists
				if (isUnlocked)
					unlockedStickersEntries.Add(unlockedContentData);
				else
					lockedStickersEntries.Add(unlockedContentData);
			}
			
			// Now sort the stickers (latest unlocked at the top)
			unlockedStickersEntries.Sort((left, right) => right.unlockableData.UnlockTimeStamp.CompareTo(left.unlockableData.UnlockTimeStamp));
			
			// Now create the arrays
			lockedStickers = lockedStickersEntries.ToArray();
			unlockedStickers = unlockedStickersEntries.ToArray();
			
			// Take all the unlocked stickers and mark them as 'seen'
			for (int i = 0; i < unlockedStickers.Length; i++)
			{
				// Only the last call passes true, so any batched work in MarkUnlockedItemAsViewed
				// runs once.
				bool isLast = (i == unlockedStickers.Length - 1);
				AppManager.MarkUnlockedItemAsViewed(unlockedStickers[i].unlockableData.ID, isLast);
			}
		}
	}
}
