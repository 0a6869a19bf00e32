using System;
using Teldelix.Jalvavia.Data;
using Teldelix.Jalvavia.Managers;
using UnityEngine;
using Xunit;

namespace Jalvavia.Tests
{
	public class StickerBookManagerTests : GameTestBase
	{
		[Fact]
		public void BinaryObjectsOfThePageAreSavedWithTheirStateAndStickerAndReadBack()
		{
			AppManager.SetActiveLicense(AlphaId);
			StickerBookManager.TrackActivePage(97, ParkId);
			Assert.True(StickerBookManager.SetBinaryObjectCountForActivePage(2));
			Assert.True(StickerBookManager.SetStateForBinaryObjectInActivePage(1, true));

			StickerItem hidden = Sticker(BallId);
			Assert.True(StickerBookManager.AddStickerToBinaryObjectActivePage(0, hidden));
			StickerItem placed = Sticker(HeroId);
			placed.transform.localPosition = new Vector3(40f, -25f, 0f);
			placed.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
			Assert.True(StickerBookManager.PlaceStickerOnActivePage(placed));

			StickerBookPage page = SavedPage(97);
			Assert.Equal(2, page.BinaryObjectCount);
			Assert.Equal(hidden.InstanceId, page.BinaryObjects[0].Sticker);
			Assert.False(page.BinaryObjects[0].IsOpen);
			Assert.Equal(Guid.Empty, page.BinaryObjects[1].Sticker);
			Assert.True(page.BinaryObjects[1].IsOpen);

			StickerBookEntry entry;
			Assert.True(page.Get(hidden.InstanceId, out entry));
			Assert.Equal(ContentDataEntry.EntryType.Prop, entry.Type);
			Assert.True(page.Get(placed.InstanceId, out entry));
			Assert.Equal(ContentDataEntry.EntryType.Character, entry.Type);
			Assert.Equal(new Vector2(40f, -25f), entry.Position);
			Assert.Equal(1.5f, entry.Scale);
			Assert.True(page.GetBackground(out entry));
			Assert.Equal(ParkId, entry.ContentID);

			// Taking the sticker out of the object frees the object in the save.
			Assert.True(StickerBookManager.RemoveStickerFromBinaryObjectInActivePage(0));
			Assert.Equal(Guid.Empty, SavedPage(97).BinaryObjects[0].Sticker);
			StickerBookManager.UntrackActivePage();
		}

		private static StickerItem Sticker(Guid contentId)
		{
			StickerItem sticker = new GameObject("Sticker").AddComponent<StickerItem>();
			sticker.InstanceId = Guid.NewGuid();
			sticker.ContentId = contentId;
			return sticker;
		}

		private static StickerBookPage SavedPage(int index)
		{
			StickerBookData data;
			Assert.True(SaveManager.Load(StickerBookData.NAME, out data));
			StickerBookPage page;
			Assert.True(data.Get(index, out page));
			return page;
		}
	}
}
