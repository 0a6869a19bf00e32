/*
 * Checks that values set on the PrefsManager singleton are written only when a requested save is
 * flushed by its timer, and that they can be read back after the frame loop is reset. Simulated
 * one-second frames drive the timer while SaveComplete is counted. A value set after the last
 * flush shows that unflushed changes do not survive the restart.
 */
using Teldelix.Core;
using Teldelix.Core.Preferences;
using UnityEngine;
using Xunit;

namespace Jalvavia.Tests
{
	public class PrefsTests : CoreTestBase
	{
		[Fact]
		public void QueuedValuesAreWrittenByTheSaveTimerAndReadBackAfterARestart()
		{
			PrefsManager prefs = SingletonMonoBehaviour<PrefsManager>.instance;
			int saves = 0;
			prefs.SaveComplete += () => saves++;
			prefs.SetInt("coins", 7);
			prefs.SetString("name", "Ann");
			prefs.SetBool("music", true);
			prefs.SetFloat("volume", 0.25f);
			prefs.Save();

			// Twenty-nine seconds after the save request nothing has been written; two more
			// seconds produce exactly one write.
			RunFrames(29, 1f);
			Assert.Equal(0, saves);
			RunFrames(2, 1f);
			Assert.Equal(1, saves);
			Assert.False(prefs.IsDirty);

			// A save queued long after start is written at the next interval too.
			prefs.SetInt("level", 3);
			RunFrames(40, 1f);
			prefs.Save();
			RunFrames(31, 1f);
			Assert.Equal(2, saves);

			// This value is set but no save follows, so the read after the reset must report it
			// missing.
			prefs.SetInt("unsaved", 1);
			FrameLoop.Reset();
			UseDataFolder();

			PrefsManager restarted = SingletonMonoBehaviour<PrefsManager>.instance;
			int coins, level, unsaved;
			string name;
			bool music;
			float volume;
			Assert.True(restarted.GetInt("coins", out coins));
			Assert.Equal(7, coins);
			Assert.True(restarted.GetString("name", out name));
			Assert.Equal("Ann", name);
			Assert.True(restarted.GetBool("music", out music));
			Assert.True(music);
			Assert.True(restarted.GetFloat("volume", out volume));
			Assert.Equal(0.25f, volume);
			Assert.True(restarted.GetInt("level", out level));
			Assert.Equal(3, level);
			Assert.False(restarted.GetInt("unsaved", out unsaved));
		}
	}
}
