/*
 * Loads the content file that GameTestBase writes into Resources and checks ContentManager's
 * lookups against it: licences by id, entries inside one licence or in the common catalogue,
 * entries by type, which activities a licence has content for, and the unlock trees.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldelix.Jalvavia.Data;
using Teldelix.Jalvavia.Defines;
using Teldelix.Jalvavia.Managers;
using Xunit;

namespace Jalvavia.Tests
{
	public class ContentManagerTests : GameTestBase
	{
		[Fact]
		public void TheContentFileAnswersLookupsByLicenceTypeAndId()
		{
			// The path leaves out the ".json" that GameTestBase wrote.
			Assert.True(ContentManager.LoadContentEntries("Data/Content"));

			ContentLicense alpha, beta, unknown;
			Assert.True(ContentManager.GetLicense(AlphaId, out alpha));
			Assert.Equal("Alpha", alpha.Name);
			Assert.True(ContentManager.GetLicense(BetaId, out beta));
			// A fresh Guid is in no licence, so the lookup reports false.
			Assert.False(ContentManager.GetLicense(Guid.NewGuid(), out unknown));

			ContentDataEntry entry;
			Assert.True(ContentManager.GetContentEntryForLicenseById(AlphaId, TailId, out entry));
			Assert.Equal(ContentDataEntry.EntryType.PhotoSticker, entry.Type);
			Assert.Equal("Tail", entry.AssetPath);
			Assert.False(entry.UnlockedByDefault);
			// Tail is listed under Alpha only, so asking Beta for it fails.
			Assert.False(ContentManager.GetContentEntryForLicenseById(BetaId, TailId, out entry));

			Assert.True(ContentManager.GetCommonContentEntryById(StarId, out entry));
			Assert.Equal(ContentDataEntry.EntryType.ChartStickers, entry.Type);
			Assert.True(entry.UnlockedByDefault);
			// Common lookups do not search licence content.
			Assert.False(ContentManager.GetCommonContentEntryById(TailId, out entry));

			ContentDataEntry[] entries;
			Assert.True(ContentManager.GetContentEntriesForLicenseByType(AlphaId, ContentDataEntry.EntryType.PhotoSticker, out entries));
			// Entries come back in the order the file lists them.
			Assert.Equal(new[] { HatId, TailId, EarsId }, entries.Select(e => e.ID));
			Assert.True(ContentManager.GetCommonContentEntriesByType(ContentDataEntry.EntryType.ChartStickers, out entries));
			Assert.Equal(new[] { StarId, MoonId }, entries.Select(e => e.ID));

			Assert.True(ContentManager.ContentExistsForActivity(alpha, ActivityType.MusicGame));
			Assert.True(ContentManager.ContentExistsForActivity(alpha, ActivityType.StickerBook));
			// Beta's only content is one photo sticker, and only PhotoScene is expected to report
			// content for it.
			Assert.True(ContentManager.ContentExistsForActivity(beta, ActivityType.PhotoScene));
			Assert.False(ContentManager.ContentExistsForActivity(beta, ActivityType.MusicGame));
			Assert.False(ContentManager.ContentExistsForActivity(beta, ActivityType.StickerBook));

			List<UnlockTreeModel> tree;
			Assert.True(ContentManager.LoadUnlockTree("Alpha/TailActivity/UnlockTree", out tree));
			Assert.Equal(new[] { "Reward0", "Reward1", "Reward2" }, tree.Select(reward => reward.Name));
			// The third reward holds the Tail and Ears ids given to GameTestBase's UnlockTree
			// helper.
			Assert.Equal(new[] { TailId, EarsId }, tree[2].Bundle);
			Assert.Equal("Icon2", tree[2].Icon);
			// No unlock tree was written under Beta/MusicGame, so loading it reports false.
			Assert.False(ContentManager.LoadUnlockTree("Beta/MusicGame/UnlockTree", out tree));
		}
	}
}
