/*
 * Holds the content catalogue in static state: one common content set and a registry of licenses
 * keyed by Guid. LoadContentEntries fills both from a JSON asset through AssetManager, so the
 * lookups find nothing until its callback has run. GetCommonContentEntryById and
 * GetCommonContentEntriesByType read _commonContent directly. Lookups by license id turn down
 * Guid.Empty before they touch the registry. LoadUnlockTree reads a separate JSON file from
 * Resources and keeps no state.
 */
using Teldelix.Core.AssetBundles;
using Teldelix.Core.Utilities;
using Teldelix.Jalvavia.Data;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Teldelix.Jalvavia.Managers
{
	public static class ContentManager
	{
		/// <summary>
		/// Replaced as a whole each time a content asset is read.
		/// </summary>
		static CommonContent _commonContent;

		/// <summary>
		/// Licenses build up across loads, and the first license registered for an id is the one
		/// kept.
		/// </summary>
		static readonly Dictionary<Guid, ContentLicense> _licenses = new Dictionary<Guid, ContentLicense>(new SimpleEqualityComparer<Guid>());
		public static ContentLicense[] Licenses
		{
			// Copies the values into a new array on each call, so changing or resizing the result
			// cannot change the registry.
			get
			{
				ContentLicense[] licenses = new ContentLicense[_licenses.Count];
				_licenses.Values.CopyTo(licenses, 0);
				return licenses;
			}
		}

		public static bool LicenseExists(Guid id)
		{
			if (Guid.Empty.Equals(id))
			{
				return false;
			}

			if (!_licenses.ContainsKey(id))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Guid.Empty and unknown ids both give false with a null license.
		/// </summary>
		public static bool GetLicense(Guid id, out ContentLicense license)
		{
			if (Guid.Empty.Equals(id))
			{
				license = null;
				return false;
			}

			if (!_licenses.ContainsKey(id))
			{
				license = null;
				return false;
			}

			return _licenses.TryGetValue(id, out license);
		}

		public static bool ContentExistsForActivity(ContentLicense license, Teldelix.Jalvavia.Defines.ActivityType activity)
		{
			bool success = false;

			// Each activity asks for content of its own kind; an activity not listed here gives
			// false.
			switch (activity)
			{
			case Defines.ActivityType.MusicGame:    //we just need songs
			{
				// If there are no music characters anywhere in the license
				// then we count the activity as not present.
				if (license.MusicCharacters.Length > 0)
					success = true;
			}
				break;

			case Defines.ActivityType.PhotoScene:   //we just need stickers
			{
				if (license.PhotoStickers.Length > 0)
					success = true;
			}
				break;

			case Defines.ActivityType.StickerBook:  //we need to select from everything...
			{
				// Any one of the three kinds is enough: 0 props, 2 characters and 0 backgrounds
				// sum to 2, so the result is true.
				int contentCount = license.Props.Length + license.Characters.Length + license.Backgrounds.Length;
				if (contentCount > 0)
					success = true;
			}
				break;

			default:
				success = false;
				break;
			}

			return success;
		}

		/// <summary>
		/// unlockTree is always a new list, empty when the text asset is missing; rewards are
		/// copied in file order.
		/// </summary>
		public static bool LoadUnlockTree(string path, out List<UnlockTreeModel> unlockTree)
		{
			bool succeeded = false;
			unlockTree = new List<UnlockTreeModel>();
			var unlockContent = Resources.Load<TextAsset>(path);

			if (unlockContent == null)
			{
				return succeeded;
			}

			UnlockTreeData data = JsonConvert.DeserializeObject<UnlockTreeData>(unlockContent.text);

			for (int iReward = 0; iReward < data.rewards.Count; iReward++)
			{
				unlockTree.Add(data.rewards[iReward]);
			}

			succeeded = true;
			return succeeded;
		}

		public static bool LoadContentEntries(string path)
		{
			bool succeeded = false;

			// The flag is set only inside this callback; a null asset leaves it false and leaves
			// the loaded content as it was.
			AssetManager.LoadAsset<TextAsset>(path, (asset) =>
				{
					if (asset == null)
					{
						return;
					}

					var contentModel = JsonConvert.DeserializeObject<ContentModel>(asset.text);
					// Process runs before Common and Licenses are read from the model.
					contentModel.Process();

					_commonContent = contentModel.Common;
					// Read content counts as loaded, also when its licences were already known.
					succeeded = true;

					foreach (var c in contentModel.Licenses)
					{
						if (_licenses.ContainsKey(c.ID))
						{
							continue;
						}

						_licenses.Add(c.ID, c);
					}
				});

			return succeeded;
		}

		public static bool GetCommonContentEntryById(Guid contentId, out ContentDataEntry contentEntry)
		{
			return _commonContent.GetContentById(contentId, out contentEntry);
		}

		/// <summary>
		/// EntryType.None and any type not listed give null and false.
		/// </summary>
		public static bool GetCommonContentEntriesByType(ContentDataEntry.EntryType type, out ContentDataEntry[] entries)
		{
			switch (type)
			{
			case ContentDataEntry.EntryType.Prop:
				entries = _commonContent.Props;
				break;
			case ContentDataEntry.EntryType.Character:
				entries = _commonContent.Characters;
				break;
			case ContentDataEntry.EntryType.Background:
				entries = _commonContent.Backgrounds;
				break;
			case ContentDataEntry.EntryType.PhotoBackground:
				entries = _commonContent.PhotoBackgrounds;
				break;
			case ContentDataEntry.EntryType.PhotoSticker:
				entries = _commonContent.PhotoStickers;
				break;
			case ContentDataEntry.EntryType.Puzzle:
				entries = _commonContent.Puzzles;
				break;
			case ContentDataEntry.EntryType.ChartStickers:
				entries = _commonContent.ChartStickers;
				break;
			default:
				entries = null;
				return false;
			}

			return true;
		}

		/// <summary>
		/// An empty license id, an empty content id or an unknown license each give false with a
		/// freshly constructed ContentDataEntry; otherwise the license's own lookup decides.
		/// </summary>
		public static bool GetContentEntryForLicenseById(Guid licenseId, Guid contentId, out ContentDataEntry contentEntry)
		{
			if (Guid.Empty.Equals(licenseId))
			{
				contentEntry = new ContentDataEntry();
				return false;
			}

			if (Guid.Empty.Equals(contentId))
			{
				contentEntry = new ContentDataEntry();
				return false;
			}

			if (!_licenses.ContainsKey(licenseId))
			{
				contentEntry = new ContentDataEntry();
				return false;
			}

			ContentLicense contentLicense = _licenses[licenseId];

			return contentLicense.GetContentById(contentId, out contentEntry);
		}

		public static bool GetContentEntriesForLicenseByType(Guid licenseId, ContentDataEntry.EntryType type, out ContentDataEntry[] entries)
		{
			if (Guid.Empty.Equals(licenseId))
			{
				entries = null;
				return false;
			}

			// None is turned down before the registry lookup, so it never reaches the switch.
			if (type == ContentDataEntry.EntryType.None)
			{
				entries = null;
				return false;
			}

			if (!_licenses.ContainsKey(licenseId))
			{
				entries = null;
				return false;
			}

			ContentLicense contentLicense = _licenses[licenseId];

			switch (type)
			{
			case ContentDataEntry.EntryType.Prop:
				entries = contentLicense.Props;
				break;
			case ContentDataEntry.EntryType.Character:
				entries = contentLicense.Characters;
				break;
			case ContentDataEntry.EntryType.Background:
				entries = contentLicense.Backgrounds;
				break;
			case ContentDataEntry.EntryType.PhotoBackground:
				entries = contentLicense.PhotoBackgrounds;
				break;
			case ContentDataEntry.EntryType.PhotoSticker:
				entries = contentLicense.PhotoStickers;
				break;
			case ContentDataEntry.EntryType.Puzzle:
				entries = contentLicense.Puzzles;
				break;
			case ContentDataEntry.EntryType.ChartStickers:
				entries = contentLicense.ChartStickers;
				break;
			default:
				entries = null;
				return false;
			}

			return true;
		}
	}
}
