using System;
using System.Collections.Generic;
using Teldelix.Jalvavia.Data;
using Teldelix.Jalvavia.Defines;
using Teldelix.Jalvavia.Managers;
using UnityEngine;
using Xunit;

namespace Jalvavia.Tests
{
	public class SaveManagerTests : GameTestBase
	{
		[Fact]
		public void EachSaveBlobIsReadBackAfterARestart()
		{
			ApplicationSettings settings = AppManager.Settings;
			settings.SetTokenCountForActivity(AlphaId, ActivityType.StickerBook, 3);
			settings.SetTokenCountForActivity(Guid.Empty, ActivityType.PhotoScene, 2);
			settings.NumItemsScannedToday = 4;
			settings.HasAcceptedTermsOfUse = true;
			SaveManager.Save(settings);

			UnlockedContentData unlocks = new UnlockedContentData();
			unlocks.AddOrChangeContent(new UnlockableContentEntry(TailId, 3, 12345L) { IsNew = false });
			unlocks.AddOrChangeContent(new UnlockableContentEntry(EarsId, 1, 67890L));
			SaveManager.Save(unlocks);

			ChartData chart = new ChartData { Name = "SavedChart" };
			ChartTasksPage chartPage = new ChartTasksPage(0, "My week");
			chartPage.Set(new ChartTaskEntry(2, "Feed the cat", StarId, new List<ChartSlotEntry> { new ChartSlotEntry(0), new ChartSlotEntry(1, true) }));
			chart.Set(chartPage);
			SaveManager.Save(chart);

			StickerBookData book = new StickerBookData();
			StickerBookPage bookPage = new StickerBookPage(3, new[] { true, false });
			bookPage.Set(new StickerBookEntry(Guid.NewGuid(), ParkId, ContentDataEntry.EntryType.Background));
			Guid ballInstance = Guid.NewGuid();
			bookPage.Set(new StickerBookEntry(ballInstance, BallId, ContentDataEntry.EntryType.Prop, new Vector2(12f, 34f), 2, 0.75f));
			bookPage.Set(1, new StickerBookBinaryEntry { Sticker = ballInstance });
			book.Set(bookPage);
			SaveManager.Save(book);

			RestartEngine();

			ApplicationSettings loadedSettings;
			Assert.True(SaveManager.Load(ApplicationSettings.NAME, out loadedSettings));
			Assert.Equal(3, loadedSettings.GetTokenCountForActivity(AlphaId, ActivityType.StickerBook));
			Assert.Equal(2, loadedSettings.GetTokenCountForActivity(Guid.Empty, ActivityType.PhotoScene));
			Assert.Equal(2, loadedSettings.GetRemainingLicenseActivityUnlocks(AlphaId, ActivityType.PhotoScene));
			Assert.Equal(4, loadedSettings.NumItemsScannedToday);
			Assert.True(loadedSettings.HasAcceptedTermsOfUse);

			UnlockedContentData loadedUnlocks;
			Assert.True(SaveManager.Load(UnlockedContentData.NAME, out loadedUnlocks));
			UnlockableContentEntry tail, ears;
			Assert.True(loadedUnlocks.GetContentById(TailId, out tail));
			Assert.Equal(3, tail.Count);
			Assert.Equal(12345L, tail.UnlockTimeStamp);
			Assert.False(tail.IsNew);
			Assert.True(loadedUnlocks.GetContentById(EarsId, out ears));
			Assert.True(ears.IsNew);

			ChartData loadedChart;
			Assert.True(SaveManager.Load("SavedChart", out loadedChart));
			ChartTasksPage loadedChartPage;
			Assert.True(loadedChart.Get(0, out loadedChartPage));
			Assert.Equal("My week", loadedChartPage.Title);
			ChartTaskEntry task;
			Assert.True(loadedChartPage.Get(2, out task));
			Assert.Equal("Feed the cat", task.Name);
			Assert.Equal(StarId, task.Sticker);
			ChartSlotEntry slot;
			Assert.True(task.Get(1, out slot));
			Assert.True(slot.Completed);
			Assert.True(task.Get(0, out slot));
			Assert.False(slot.Completed);

			StickerBookData loadedBook;
			Assert.True(SaveManager.Load(StickerBookData.NAME, out loadedBook));
			StickerBookPage loadedBookPage;
			Assert.True(loadedBook.Get(3, out loadedBookPage));
			Assert.True(loadedBookPage.BinaryObjects[0].IsOpen);
			Assert.False(loadedBookPage.BinaryObjects[1].IsOpen);
			Assert.Equal(ballInstance, loadedBookPage.BinaryObjects[1].Sticker);
			StickerBookEntry entry;
			Assert.True(loadedBookPage.GetBackground(out entry));
			Assert.Equal(ParkId, entry.ContentID);
			Assert.True(loadedBookPage.Get(ballInstance, out entry));
			Assert.Equal(BallId, entry.ContentID);
			Assert.Equal(new Vector2(12f, 34f), entry.Position);
			Assert.Equal(2, entry.Depth);
			Assert.Equal(0.75f, entry.Scale);
		}
	}
}
