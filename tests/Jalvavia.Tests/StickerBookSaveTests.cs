using System;
using System.Collections.Generic;
using System.Linq;
using Teldelix.Jalvavia.Data;
using Teldelix.Jalvavia.Managers;
using UnityEngine;
using Xunit;

namespace Jalvavia.Tests
{
	public class StickerBookSaveTests : GameTestBase
	{
		[Fact]
		public void SavedStickersComeBackBottomMostFirstAndAMovedStickerKeepsItsDepth()
		{
			AppManager.SetActiveLicense(AlphaId);
			StickerBookManager.TrackActivePage(95, ParkId);
			StickerItem bottom = Placed(BallId, 10f);
			StickerItem top = Placed(HeroId, 20f);
			StickerItem removed = Placed(BallId, 30f);

			// The book lists its stickers topmost first when it closes.
			Assert.True(StickerBookManager.ApplyDepthsForStickersInActivePage(new List<StickerItem> { top, bottom }));
			// The second removal fails because the sticker is no longer on the page.
			Assert.True(StickerBookManager.RemoveStickerFromActivePage(removed));
			Assert.False(StickerBookManager.RemoveStickerFromActivePage(removed));
			bottom.transform.localPosition = new Vector3(-70f, 5f, 0f);
			bottom.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
			// Placing a sticker that is already on the page again succeeds and updates its
			// position and scale.
			Assert.True(StickerBookManager.PlaceStickerOnActivePage(bottom));

			StickerBookBinaryEntry[] objects;
			StickerBookEntry[] stickers;
			Assert.True(StickerBookManager.GetSavedEntryDataForActivePage(out objects, out stickers));
			// Bottom-most first reverses the list given to ApplyDepths, and the removed sticker is
			// left out.
			Assert.Equal(new[] { bottom.InstanceId, top.InstanceId }, stickers.Select(sticker => sticker.InstanceID));
			StickerBookManager.UntrackActivePage();

			// As the next start reads the save.
			StickerBookData data;
			Assert.True(SaveManager.Load(StickerBookData.NAME, out data));
			StickerBookPage page;
			Assert.True(data.Get(95, out page));
			StickerBookEntry saved;
			Assert.True(page.Get(bottom.InstanceId, out saved));
			// Bottom was second in the topmost-first list, and it keeps Depth 1 after being moved.
			Assert.Equal(1, saved.Depth);
			// Only x and y of the local position are saved.
			Assert.Equal(new Vector2(-70f, 5f), saved.Position);
			Assert.Equal(1.5f, saved.Scale);

			// A stored book that does not read as one is not loaded, so the book starts empty.
			foreach (string stored in new[] { "null", "{\"pages\": [" })
			{
				// Writes straight to the preferences key built from ProjectName and NAME, which
				// Load reads.
				Teldelix.Core.SingletonMonoBehaviour<Teldelix.Core.Preferences.PrefsManager>.instance.SetString(SaveManager.ProjectName + "." + StickerBookData.NAME, stored);
				Assert.False(SaveManager.Load(StickerBookData.NAME, out data));
			}
		}

		[Fact]
		public void ANewBackgroundDropsThePagesBinaryObjectsAndAnUntrackedPageTakesNoChanges()
		{
			AppManager.SetActiveLicense(AlphaId);
			StickerBookManager.TrackActivePage(94, ParkId);
			Assert.True(StickerBookManager.SetBinaryObjectCountForActivePage(2));
			// Once a page has a count, a second count for it is refused.
			Assert.False(StickerBookManager.SetBinaryObjectCountForActivePage(3));
			StickerItem sticker = Placed(HeroId, 0f);

			Guid otherBackground = Guid.NewGuid();
			// Tracking the same page number with a different background drops the binary objects
			// but keeps the stickers.
			StickerBookManager.TrackActivePage(94, otherBackground);
			StickerBookEntry background;
			Assert.True(StickerBookManager.GetBackgroundForActivePage(out background));
			Assert.Equal(otherBackground, background.ContentID);
			StickerBookBinaryEntry[] objects;
			StickerBookEntry[] stickers;
			Assert.True(StickerBookManager.GetSavedEntryDataForActivePage(out objects, out stickers));
			Assert.Empty(objects);
			Assert.Single(stickers);

			// The page's own background set again, e.g. with its colours changed, keeps them.
			StickerBookPage page = new StickerBookPage(0, new[] { true, false });
			page.Set(background);
			page.Set(background);
			Assert.Equal(new[] { true, false }, page.BinaryObjects.Select(o => o.IsOpen));

			StickerBookManager.UntrackActivePage();
			// Once the page is untracked, every active-page call fails.
			Assert.False(StickerBookManager.PlaceStickerOnActivePage(sticker));
			Assert.False(StickerBookManager.SetBinaryObjectCountForActivePage(1));
			Assert.False(StickerBookManager.GetSavedEntryDataForActivePage(out objects, out stickers));
		}

		/// <summary>
		/// Creates a sticker with a fresh instance id, the given content and x position, and
		/// asserts that it is placed on the active page.
		/// </summary>
		private static StickerItem Placed(Guid contentId, float x)
		{
			StickerItem sticker = new GameObject("Sticker").AddComponent<StickerItem>();
			sticker.InstanceId = Guid.NewGuid();
			sticker.ContentId = contentId;
			sticker.transform.localPosition = new Vector3(x, 0f, 0f);
			Assert.True(StickerBookManager.PlaceStickerOnActivePage(sticker));
			return sticker;
		}
	}
}
