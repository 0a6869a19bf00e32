using System;
using System.IO;
using System.Linq;
using Teldelix.Jalvavia.Data;
using Teldelix.Jalvavia.Managers;
using UnityEngine;
using Xunit;

namespace Jalvavia.Tests
{
	public class StickerBookTests : BookTestBase
	{
		private static readonly Guid Fox = new Guid("c0110001-0000-4000-8000-000000000000");
		private static readonly Guid Rabbit = new Guid("c0110002-0000-4000-8000-000000000000");
		private static readonly Guid Mushroom = new Guid("c0120002-0000-4000-8000-000000000000");

		private const string Page = "StickerBookUI/Background/Field(Clone)/";
		private const string Carousel = "StickerBookUI/Carousel/Panel/Grid/";

		[Fact]
		public void StickersArePlacedStackedMovedAndPutIntoAndOutOfBinaryObjectsAndTheSnapshotIsSaved()
		{
			Boot();
			AppManager.UnlockItem(Fox);
			Tap("MainMenuUI/ScrollView/Grid/Meadow(Clone)/StickerBook");

			// The map lists the licence's three backgrounds; the locked one offers scanning instead.
			Assert.Equal(3, Find("StickerMapUI/Pages").transform.childCount);
			Assert.Null(Find("StickerMapUI/Pages/Page1/Lock"));
			Assert.NotNull(Find("StickerMapUI/Pages/Page3/Lock"));
			Tap("StickerMapUI/Pages/Page3");
			Tap("ScanMorePopup/Close");
			Assert.Null(Find("ScanMorePopup"));
			Tap("StickerMapUI/Pages/Page1");

			// Two foxes make a stack: dragging it places a copy and leaves one in the carousel.
			Assert.NotNull(Find(Carousel + "Fox/Multiple"));
			Drag(Carousel + "Fox", "StickerBookUI/Background");
			Assert.NotNull(Find("StickerBookUI/Stickers/Fox(Clone)"));
			Assert.Null(Find(Carousel + "Fox/Multiple"));
			// Back on the carousel the copy merges into its stack.
			Drag("StickerBookUI/Stickers/Fox(Clone)", "StickerBookUI/Carousel/Panel");
			Assert.NotNull(Find(Carousel + "Fox/Multiple"));
			Assert.Null(Find(Carousel + "Fox(Clone)"));
			Drag(Carousel + "Fox", "StickerBookUI/Background");

			// The last fox goes into the closed barn and shows only while it is open.
			Drag(Carousel + "Fox", Page + "Barn");
			Assert.Null(Find(Carousel + "Fox"));
			Assert.Null(Find(Page + "Barn/Fox"));
			Tap(Page + "Barn");
			Assert.NotNull(Find(Page + "Barn/Open"));
			Assert.NotNull(Find(Page + "Barn/Fox"));

			Drag("StickerBookUI/Stickers/Fox(Clone)", Page + "Left");
			Drag(Page + "Barn/Fox", Page + "Right");
			AssertAt("StickerBookUI/Stickers/Fox(Clone)", -600f, -200f);
			AssertAt("StickerBookUI/Stickers/Fox", 600f, -200f);

			StickerBookPage page = SavedPage();
			Assert.Equal(Guid.Empty, page.BinaryObjects[0].Sticker);
			Assert.True(page.BinaryObjects[0].IsOpen);
			Assert.Equal(3, page.EntryCount);

			// A second sticker put into the basket sends the first onto the page where the basket is.
			Drag(Carousel + "Rabbit", Page + "Basket");
			Drag(Carousel + "Flower", Page + "Basket");
			AssertAt("StickerBookUI/Stickers/Rabbit", -500f, 250f);
			StickerBookEntry rabbit;
			Assert.True(SavedPage().Get(Find("StickerBookUI/Stickers/Rabbit").GetComponent<StickerItem>().InstanceId, out rabbit));
			Assert.Equal(new Vector2(-500f, 250f), rabbit.Position);

			// The snapshot button stays locked for a moment.
			Tap("StickerBookUI/UI/Snapshot");
			Tap("StickerBookUI/UI/Snapshot");
			Assert.True(File.Exists(Path.Combine(Application.temporaryCachePath, "StickerSnapshot.png")));
			Assert.True(File.Exists(Gallery("JalvaviaSticker.png")));
			Assert.False(File.Exists(Gallery("JalvaviaSticker (2).png")));

			Tap("StickerBookUI/UI/Close");
			Tap("StickerMapUI/Close");
			Until("MainMenuScene");
			Assert.NotNull(Find("MainMenuUI"));
		}

		[Fact]
		public void StickersStayWhereTheyWereAfterLeavingTheBookAndAfterARestartAndScanMoreOpensTheScanner()
		{
			Boot();
			Tap("MainMenuUI/ScrollView/Grid/Meadow(Clone)/StickerBook");
			Tap("StickerMapUI/Pages/Page1");
			Drag(Carousel + "Rabbit", Page + "Left");
			// A sticker dropped onto another lands on the page above it.
			Drag(Carousel + "Mushroom", "StickerBookUI/Stickers/Rabbit");
			AssertAt("StickerBookUI/Stickers/Mushroom", -600f, -200f);
			Drag(Carousel + "Fox", Page + "Barn");
			// Back on the carousel a sticker leaves the page.
			Drag(Carousel + "Flower", "StickerBookUI/Background");
			Drag("StickerBookUI/Stickers/Flower", "StickerBookUI/Carousel/Panel");

			Tap("StickerBookUI/UI/Close");
			Tap("StickerMapUI/Pages/Page1");
			AssertAt("StickerBookUI/Stickers/Rabbit", -600f, -200f);
			Transform stickers = Find("StickerBookUI/Stickers").transform;
			Assert.Equal("Mushroom", stickers.GetChild(stickers.childCount - 1).name);
			Assert.Null(Find("StickerBookUI/Stickers/Flower"));
			Assert.NotNull(Find(Carousel + "Flower"));
			Assert.Null(Find(Carousel + "Fox"));
			Assert.Null(Find(Page + "Barn/Fox"));
			Tap(Page + "Barn");
			Assert.NotNull(Find(Page + "Barn/Fox"));

			// The next start reads the book from the save: the rabbit and the mushroom where they
			// were, the fox in the barn.
			Restart();
			StickerBookPage page = SavedPage();
			foreach (Guid sticker in new[] { Rabbit, Mushroom })
			{
				Vector2 at = page.Entries.Single(entry => entry.ContentID == sticker).Position;
				Assert.Equal(-600f, at.x, 2);
				Assert.Equal(-200f, at.y, 2);
			}
			StickerBookEntry fox;
			Assert.True(page.Get(page.BinaryObjects[0].Sticker, out fox));
			Assert.Equal(Fox, fox.ContentID);
			Assert.Equal(4, page.EntryCount);

			Tap("MainMenuUI/ScrollView/Grid/Meadow(Clone)/StickerBook");
			Tap("StickerMapUI/Pages/Page1");
			Tap("StickerBookUI/UI/ScanMore");
			Tap("ScanMorePopup/Scan");
			Until("ScannerScene");
			Assert.Equal("ScannerScene", Application.loadedLevelName);
		}

		private static void AssertAt(string path, float x, float y)
		{
			Vector3 position = Find(path).transform.localPosition;
			Assert.Equal(x, position.x, 2);
			Assert.Equal(y, position.y, 2);
		}

		private static StickerBookPage SavedPage()
		{
			StickerBookData data;
			Assert.True(SaveManager.Load(StickerBookData.NAME, out data));
			StickerBookPage page;
			Assert.True(data.Get(0, out page));
			return page;
		}
	}
}
