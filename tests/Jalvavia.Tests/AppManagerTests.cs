/*
 * Exercises AppManager's token counts, daily scan limit, remaining-unlock counts and reward draws
 * against the fixture ids AlphaId, BetaId, TailId, EarsId and HatId. Guid.Empty is used as the
 * licence for the shared allowance, next to the per-licence counts. Remaining-unlock and
 * unlocked-content checks made after UnlockItem, and the scan check after the saved date change,
 * all come after Restart().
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
	public class AppManagerTests : GameTestBase
	{
		[Fact]
		public void ALicencesMarkersFallBackToTheSharedAllowanceOnceItsTokensCoverItsUnlocks()
		{
			// Reward draws are built from Alpha's position in ContentManager.Licenses plus one,
			// times 100, plus a small number; with Alpha first in the list, alpha is 100 and the
			// draws below are 103 and 102.
			int alpha = (Array.FindIndex(ContentManager.Licenses, license => license.ID == AlphaId) + 1) * 100;
			ActivityType reward;
			Guid licenseId;

			// Once Alpha's photo tokens match its remaining photo unlocks, its markers fall back to
			// the shared allowance (Beta's photo unlock is still there).
			AppManager.UpdateTokenCountForActivity(AlphaId, ActivityType.PhotoScene, 2);
			Assert.True(AppManager.DetermineRewardType(alpha + 3, out reward, out licenseId));
			Assert.Equal(ActivityType.PhotoScene, reward);
			Assert.Equal(Guid.Empty, licenseId);

			// With the sticker book and the photo booth covered everywhere, either draw of a 2
			// comes to the one activity that still has an unlock.
			AppManager.UpdateTokenCountForActivity(Guid.Empty, ActivityType.PhotoScene, 1);
			AppManager.UpdateTokenCountForActivity(AlphaId, ActivityType.StickerBook, 2);
			Assert.True(AppManager.DetermineRewardType(alpha + 2, out reward, out licenseId));
			Assert.Equal(ActivityType.MusicGame, reward);
		}

		[Fact]
		public void ScansAddTokensUntilTheDailyLimitWhichANewDayLifts()
		{
			// UpdateTokenCountForActivity replaces the count rather than adding to it, since
			// setting 0 below leaves 0. Passing true as the last argument also counts the call as
			// a scan.
			Assert.True(AppManager.UpdateTokenCountForActivity(AlphaId, ActivityType.MusicGame, 1, true));
			Assert.True(AppManager.UpdateTokenCountForActivity(Guid.Empty, ActivityType.MusicGame, 2, true));
			Assert.Equal(1, AppManager.GetTokenCountForActivity(AlphaId, ActivityType.MusicGame));
			Assert.Equal(2, AppManager.GetTokenCountForActivity(Guid.Empty, ActivityType.MusicGame));
			Assert.Equal(3, AppManager.GetOverallTokenCountForActivity(ActivityType.MusicGame));

			// The two calls above are scans 0 and 1, so the loop brings the day's total to
			// MAX_SCANS_PER_DAY scans.
			for (int scan = 2; scan < AppManager.MAX_SCANS_PER_DAY; scan++)
			{
				Assert.False(AppManager.HasReachedScanLimitToday());
				Assert.True(AppManager.UpdateTokenCountForActivity(AlphaId, ActivityType.MusicGame, scan, true));
			}
			Assert.True(AppManager.HasReachedScanLimitToday());
			Assert.False(AppManager.UpdateTokenCountForActivity(AlphaId, ActivityType.MusicGame, 99, true));
			// This is still the loop's last value, MAX_SCANS_PER_DAY - 1, because the refused call
			// left the count alone; the test therefore expects a limit of 10.
			Assert.Equal(9, AppManager.GetTokenCountForActivity(AlphaId, ActivityType.MusicGame));

			// Spending tokens is not a scan, so the limit does not stop it.
			Assert.True(AppManager.UpdateTokenCountForActivity(AlphaId, ActivityType.MusicGame, 0));
			Assert.Equal(0, AppManager.GetTokenCountForActivity(AlphaId, ActivityType.MusicGame));

			// SaveData comes before Restart so that the earlier last scan day is part of what the
			// restarted game starts from.
			AppManager.Settings.LastScanDate = DateTime.UtcNow.Date.AddDays(-1);
			AppManager.SaveData();
			Restart();
			Assert.False(AppManager.HasReachedScanLimitToday());
			Assert.Equal(0, AppManager.Settings.NumItemsScannedToday);
		}

		[Fact]
		public void UnlockGrantsCountTheTreeBundlesThatOwnedCopiesDoNotCover()
		{
			Assert.Equal(2, AppManager.GetRemainingUnlockCountForActivity(AlphaId, ActivityType.PhotoScene));
			Assert.Equal(1, AppManager.GetRemainingUnlockCountForActivity(AlphaId, ActivityType.MusicGame));
			Assert.Equal(2, AppManager.GetRemainingUnlockCountForActivity(AlphaId, ActivityType.StickerBook));
			Assert.Equal(1, AppManager.GetRemainingUnlockCountForActivity(BetaId, ActivityType.PhotoScene));
			Assert.Equal(0, AppManager.GetRemainingUnlockCountForActivity(BetaId, ActivityType.MusicGame));
			Assert.True(AppManager.DoesActivityHaveRemainingUnlocks(ActivityType.MusicGame));
			// A token held for the one music reward leaves none to earn.
			AppManager.UpdateTokenCountForActivity(Guid.Empty, ActivityType.MusicGame, 1);
			Assert.False(AppManager.DoesActivityHaveRemainingUnlocks(ActivityType.MusicGame));

			// One tail covers the tail bundle; the last bundle needs a second tail and the ears.
			AppManager.UnlockItem(TailId);
			Restart();
			Assert.Equal(1, AppManager.GetRemainingUnlockCountForActivity(AlphaId, ActivityType.PhotoScene));

			AppManager.UnlockItem(TailId);
			AppManager.UnlockItem(EarsId);
			Restart();
			Assert.Equal(0, AppManager.GetRemainingUnlockCountForActivity(AlphaId, ActivityType.PhotoScene));

			// Decrement succeeds while the count is above zero, and reports false at zero without
			// taking the count below it.
			Assert.True(AppManager.DecrementRemainingUnlockCountForActivity(AlphaId, ActivityType.MusicGame));
			Assert.Equal(0, AppManager.GetRemainingUnlockCountForActivity(AlphaId, ActivityType.MusicGame));
			Assert.False(AppManager.DecrementRemainingUnlockCountForActivity(AlphaId, ActivityType.MusicGame));
		}

		[Fact]
		public void UnlockableBundlesOfTheActiveLicenceAreThoseNotCoveredUpToTheCount()
		{
			AppManager.SetActiveLicense(AlphaId);
			List<UnlockTreeModel> tree;
			Assert.True(ContentManager.LoadUnlockTree("Alpha/TailActivity/UnlockTree", out tree));
			List<UnlockTreeModel> rewards;

			// The count caps how many uncovered bundles come back, in tree order: 5 gives both, 1
			// gives only Reward1.
			Assert.True(AppManager.GetUnlockableContentForActiveLicense(tree, 5, out rewards));
			Assert.Equal(new[] { "Reward1", "Reward2" }, rewards.Select(reward => reward.Name));
			Assert.True(AppManager.GetUnlockableContentForActiveLicense(tree, 1, out rewards));
			Assert.Equal(new[] { "Reward1" }, rewards.Select(reward => reward.Name));

			AppManager.UnlockItem(TailId);
			Assert.True(AppManager.GetUnlockableContentForActiveLicense(tree, 5, out rewards));
			Assert.Equal(new[] { "Reward2" }, rewards.Select(reward => reward.Name));

			AppManager.UnlockItem(TailId);
			AppManager.UnlockItem(EarsId);
			// With both bundles covered, the call returns false and still hands back an empty
			// list, not null.
			Assert.False(AppManager.GetUnlockableContentForActiveLicense(tree, 5, out rewards));
			Assert.Empty(rewards);

			// The blank licence, as the main menu sets it, has none.
			AppManager.SetActiveLicense(Guid.Empty);
			Assert.False(AppManager.GetUnlockableContentForActiveLicense(tree, 5, out rewards));
			Assert.Empty(rewards);
		}

		[Fact]
		public void AnotherCopyOfAnOwnedItemIsNewAndStampedAndTheNextStartGrantsNoDefaultAgain()
		{
			// These are milliseconds from DateTime's tick origin, the unit UnlockTimeStamp is
			// checked in; the range spans from before the unlock to after the Restart.
			long before = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
			AppManager.UnlockItem(HatId);
			Restart();
			UnlockableContentEntry hat;
			Assert.True(AppManager.GetUnlockedContent(HatId, out hat));
			// Two means the copy already owned plus the new one; a third would mean Restart
			// granted the default copy again.
			Assert.Equal(2, hat.Count);
			Assert.True(hat.IsNew);
			Assert.InRange(hat.UnlockTimeStamp, before, DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond);
		}
	}
}
