/*
 * Keeps the sticker book's saved state in one static StickerBookData, which is loaded through
 * SaveManager on first use or replaced by an empty one when loading fails. TrackActivePage picks
 * the page that the other page methods work on, and UntrackActivePage sets it back to -1, after
 * which those methods return false or empty output. Each change reads the page out of the data,
 * edits it and writes it back with _data.Set, and most changes then save the whole data through
 * SaveManager.Save. The class also splits the active license's characters and props into locked
 * and unlocked lists.
 */
namespace Teldelix.Jalvavia.Managers
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using Data;

	public static class StickerBookManager
	{
		/// <summary>
		/// Filled by the static constructor before any other member of the class runs.
		/// </summary>
		private static StickerBookData _data;
		/// <summary>
		/// -1 means no page is tracked, and each method that works on the active page checks for it
		/// before touching _data.
		/// </summary>
		private static int _activePage;

		static StickerBookManager()
		{
			_activePage = -1;
			// When the load fails, a new StickerBookData starts the book empty.
			if(!SaveManager.Load(StickerBookData.NAME, out _data))
			{
				_data = new StickerBookData();
			}
		}

		public static void TrackActivePage(int pageIndex, Guid backgroundId)
		{
			// Negative indexes are stored as 0 (e.g. -3 becomes 0), which keeps a tracked page
			// from matching the -1 "no page" value.
			_activePage = Mathf.Max(0, pageIndex);
			StickerBookPage page;
			// A page that is not yet in the data is created here, so tracking a new index adds it.
			if(!_data.Get(pageIndex, out page))
			{
				page = new StickerBookPage(pageIndex);
			}
			// The background entry is replaced only when it is missing or points at different
			// content, and each replacement gets a new entry id from Guid.NewGuid.
			if(!page.HasBackground)
			{
				page.Set(new StickerBookEntry(Guid.NewGuid(), backgroundId, ContentDataEntry.EntryType.Background));
			}
			else
			{
				StickerBookEntry entry;
				page.GetBackground(out entry);
				if(!entry.ContentID.Equals(backgroundId))
				{
					page.Set(new StickerBookEntry(Guid.NewGuid(), backgroundId, ContentDataEntry.EntryType.Background));
				}
			}
			// The page is written back to _data, but this method does not call SaveManager.Save.
			_data.Set(page);
		}

		public static void UntrackActivePage()
		{
			_activePage = -1;
		}

		/// <summary>
		/// Returns true without touching the page when count is 0. Otherwise the page must already
		/// exist, CreateBinaryObjects decides the result, and the page is stored in _data only on
		/// success.
		/// </summary>
		public static bool SetBinaryObjectCountForActivePage(int count)
		{
			if(count < 0)
			{
				return false;
			}
			if(_activePage == -1)
			{
				return false;
			}
			if(count == 0)
			{
				return true;
			}
			StickerBookPage page;
			if(!_data.Get(_activePage, out page))
			{
				return false;
			}
			bool result = page.CreateBinaryObjects(count);
			if(result)
			{
				_data.Set(page);
			}
			return result;
		}

		public static bool SetStateForBinaryObjectInActivePage(int index, bool isActive)
		{
			if(_activePage == -1)
			{
				return false;
			}
			StickerBookPage page;
			if(!_data.Get(_activePage, out page))
			{
				return false;
			}
			// The index is checked against BinaryObjectCount before BinaryObjects is read, so an
			// out-of-range index returns false instead of throwing.
			if(index < 0 || index >= page.BinaryObjectCount)
			{
				return false;
			}
			StickerBookBinaryEntry entry = page.BinaryObjects[index];
			entry.IsOpen = isActive;
			page.Set(index, entry);
			_data.Set(page);
			SaveManager.Save(_data);
			return true;
		}

		/// <summary>
		/// On success, binaryObjects is the page's array as returned and stickers holds every
		/// non-background entry sorted by Depth from highest to lowest; e.g. depths 0, 2, 1 come
		/// out as 2, 1, 0. Both outputs are null when it returns false.
		/// </summary>
		public static bool GetSavedEntryDataForActivePage(out StickerBookBinaryEntry[] binaryObjects, out StickerBookEntry[] stickers)
		{
			if(_activePage == -1)
			{
				binaryObjects = null;
				stickers = null;
				return false;
			}
			StickerBookPage page;
			if(!_data.Get(_activePage, out page))
			{
				binaryObjects = null;
				stickers = null;
				return false;
			}
			binaryObjects = page.BinaryObjects;
			StickerBookEntry[] entries = page.Entries;
			List<StickerBookEntry> list = new List<StickerBookEntry>(entries.Length);
			foreach(StickerBookEntry entry in entries)
			{
				if(!entry.IsBackground)
				{
					list.Add(entry);
				}
			}
			list.Sort((StickerBookEntry left, StickerBookEntry right) =>
			{
				return right.Depth.CompareTo(left.Depth);
			});
			stickers = list.ToArray();
			return true;
		}

		public static void GetAllStickerUnlockableContentData(out UnlockableContentDataEntry[] lockedStickers, out UnlockableContentDataEntry[] unlockedStickers)
		{
			ContentLicense license = AppManager.ActiveLicense;
			if(license == null)
			{
				// Both outputs share one empty array when there is no active license.
				lockedStickers = unlockedStickers = new UnlockableContentDataEntry[0];
				return;
			}
			UnlockableContentDataEntry tmpEntry;
			List<ContentDataEntry> contentEntries = new List<ContentDataEntry>();
			contentEntries.AddRange(license.Characters);
			contentEntries.AddRange(license.Props);
			List<UnlockableContentDataEntry> unlockedEntries = new List<UnlockableContentDataEntry>();
			List<UnlockableContentDataEntry> lockedEntries = new List<UnlockableContentDataEntry>();
			// Each character and prop of the license is paired with its unlock record, and the
			// list it joins depends on the result of GetUnlockedContent.
			for(int i = 0; i < contentEntries.Count; i++)
			{
				ContentDataEntry contentEntry = contentEntries[i];
				UnlockableContentEntry unlockEntry;
				bool isUnlocked = AppManager.GetUnlockedContent(contentEntry.ID, out unlockEntry);
				tmpEntry = new UnlockableContentDataEntry { contentData = contentEntry, unlockableData = unlockEntry };
				if(isUnlocked)
				{
					unlockedEntries.Add(tmpEntry);
				}
				else
				{
					lockedEntries.Add(tmpEntry);
				}
			}
			// Sorts by content Type descending, then within one Type by UnlockTimeStamp
			// descending, so newer unlocks come first in each type.
			unlockedEntries.Sort((UnlockableContentDataEntry l, UnlockableContentDataEntry r) =>
			{
				int typeResult = r.contentData.Type.CompareTo(l.contentData.Type);
				if(typeResult == 0)
				{
					return r.unlockableData.UnlockTimeStamp.CompareTo(l.unlockableData.UnlockTimeStamp);
				}
				return typeResult;
			});
			lockedStickers = lockedEntries.ToArray();
			unlockedStickers = unlockedEntries.ToArray();
			// Every unlocked item is passed to MarkUnlockedItemAsViewed, but markAsNew is true
			// only for the last one in sorted order; e.g. with three items only index 2 gets true.
			for(int i = 0; i < unlockedStickers.Length; i++)
			{
				bool markAsNew = i == unlockedStickers.Length - 1;
				AppManager.MarkUnlockedItemAsViewed(unlockedStickers[i].unlockableData.ID, markAsNew);
			}
		}

		/// <summary>
		/// Links the sticker's InstanceId to the binary object at objectIndex and adds a
		/// StickerBookEntry for the sticker when the page has none. If the content lookup fails,
		/// the link is still kept, saved and reported as true.
		/// </summary>
		public static bool AddStickerToBinaryObjectActivePage(int objectIndex, StickerItem sticker)
		{
			if(_activePage == -1)
			{
				return false;
			}
			if(sticker == null)
			{
				return false;
			}
			StickerBookPage page;
			if(!_data.Get(_activePage, out page))
			{
				return false;
			}
			if(objectIndex < 0 || objectIndex >= page.BinaryObjectCount)
			{
				return false;
			}
			StickerBookBinaryEntry entry;
			if(!page.Get(objectIndex, out entry))
			{
				return false;
			}
			entry.Sticker = sticker.InstanceId;
			page.Set(objectIndex, entry);
			StickerBookEntry stickerBookEntry;
			if(!page.Get(sticker.InstanceId, out stickerBookEntry))
			{
				ContentDataEntry contentEntry;
				{
					if(ContentManager.GetContentEntryForLicenseById(AppManager.ActiveLicense.ID, sticker.ContentId, out contentEntry))
					{
						stickerBookEntry = new StickerBookEntry(sticker.InstanceId, sticker.ContentId, contentEntry.Type);
						page.Set(stickerBookEntry);
					}
				}
			}
			_data.Set(page);
			SaveManager.Save(_data);
			return true;
		}

		public static bool RemoveStickerFromBinaryObjectInActivePage(int objectIndex)
		{
			if(_activePage == -1)
			{
				return false;
			}
			StickerBookPage page;
			if(!_data.Get(_activePage, out page))
			{
				return false;
			}
			if(objectIndex < 0 || objectIndex >= page.BinaryObjectCount)
			{
				return false;
			}
			StickerBookBinaryEntry entry = page.BinaryObjects[objectIndex];
			// A slot holding Guid.Empty has no sticker, so the method returns false and nothing is
			// saved.
			if(entry.Sticker.Equals(Guid.Empty))
			{
				return false;
			}
			entry.Sticker = Guid.Empty;
			page.Set(objectIndex, entry);
			_data.Set(page);
			SaveManager.Save(_data);
			return true;
		}

		public static bool GetBackgroundForActivePage(out StickerBookEntry background)
		{
			if(_activePage == -1)
			{
				// Both failure paths hand back a default StickerBookEntry so the out value is
				// always assigned.
				background = new StickerBookEntry();
				return false;
			}
			StickerBookPage page;
			if(!_data.Get(_activePage, out page))
			{
				background = new StickerBookEntry();
				return false;
			}
			return page.GetBackground(out background);
		}

		public static bool RemoveStickerFromActivePage(StickerItem sticker)
		{
			if(_activePage == -1)
			{
				return false;
			}
			if(sticker == null)
			{
				return false;
			}

			StickerBookPage page;
			if(!_data.Get(_activePage, out page))
			{
				return false;
			}
			// The page is stored and saved only when page.Remove succeeds.
			bool result = page.Remove(sticker.InstanceId);
			if(result)
			{
				_data.Set(page);
				SaveManager.Save(_data);
			}
			return result;
		}

		public static bool ApplyDepthsForStickersInActivePage(List<StickerItem> stickers)
		{
			if(_activePage == -1)
			{
				return false;
			}
			if(stickers == null)
			{
				return false;
			}
			StickerBookPage page;
			if(!_data.Get(_activePage, out page))
			{
				return false;
			}
			// Each matching sticker's Depth becomes its position in the list, e.g. the first gets
			// 0. Stickers not on the page are skipped, and the method still saves and returns true
			// when none match.
			for(int i = 0; i < stickers.Count; i++)
			{
				StickerBookEntry entry;
				bool found = page.Get(stickers[i].InstanceId, out entry);
				if(found)
				{
					entry.Depth = i;
					page.Set(entry);
				}
			}
			_data.Set(page);
			SaveManager.Save(_data);
			return true;
		}

		public static bool PlaceStickerOnActivePage(StickerItem sticker)
		{
			if(_activePage == -1)
			{
				return false;
			}
			if(sticker == null)
			{
				return false;
			}

			StickerBookPage page;
			if(!_data.Get(_activePage, out page))
			{
				return false;
			}

			StickerBookEntry entry;
			bool result = page.Get(sticker.InstanceId, out entry);
			// An existing entry gets only its position and localScale.x updated. A new entry is
			// built from the content type found for the active license. In both branches the data
			// is stored and saved only when page.Set succeeds, and a failed content lookup makes
			// the result false.
			if(result)
			{
				entry.Position = sticker.transform.localPosition;
				entry.Scale = sticker.transform.localScale.x;
				result = page.Set(entry);
				if(result)
				{
					_data.Set(page);
					SaveManager.Save(_data);
				}
			}
			else
			{
				ContentDataEntry contentEntry;
				result = ContentManager.GetContentEntryForLicenseById(AppManager.ActiveLicense.ID, sticker.ContentId, out contentEntry);
				if(result)
				{
					entry = new StickerBookEntry(sticker.InstanceId, sticker.ContentId, contentEntry.Type, sticker.transform.localPosition, 0, sticker.transform.localScale.x);
					result = page.Set(entry);
					if(result)
					{
						_data.Set(page);
						SaveManager.Save(_data);
					}
				}
			}
			return result;
		}
	}
}
