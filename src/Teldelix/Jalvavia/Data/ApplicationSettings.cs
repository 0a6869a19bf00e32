/*
 * Holds the per-user settings and counters saved under the fixed name in NAME, written with
 * Newtonsoft.Json using the short keys declared below. Plain flags and counters are
 * auto-properties. The three volumes sit in ignored fields and are serialized through their
 * properties, so every assigned or loaded value passes through Mathf.Clamp01. Tokens are kept in
 * two maps: one keyed by activity name for Guid.Empty, and one of TokenData keyed by license ID
 * string, which is only touched for licenses ContentManager reports as existing. Remaining unlocks
 * are kept per license in a third map, and the overall getters sum these maps across
 * ContentManager.Licenses.
 */
using Teldelix.Jalvavia.Defines;
using Teldelix.Jalvavia.Managers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Teldelix.Jalvavia.Data
{
	public class ApplicationSettings : ISaveData
	{
		/// <summary>
		/// These are the JSON property names, so renaming one means data saved under the old key no
		/// longer maps to its member on load.
		/// </summary>
		public const string NAME = "stgs";
		public const string TERMS_OF_USE = "tou";
		public const string VIEWED_SCAN_TUTORIAL = "vst";
		public const string VIEWED_MUSIC_GAME_TUTORIAL = "vmgt";
		public const string NUM_ITEMS_SCANNED_TODAY = "nist";
		public const string LAST_SCAN_DATE = "lsd";
		public const string SOUND_EFFECTS_VOLUME = "sfx";
		public const string VOICE_VOLUME = "vv";
		public const string MUSIC_VOLUME = "mv";
		public const string TOKENS_KEY = "t";
		public const string LICENSE_TOKENS_KEY = "lt";
		public const string FIRST_LAUNCH = "fl";
		public const string LICENSE_UNLOCKS_REMAINING_KEY = "lulr";
		public const string SEEN_POTTY_CHART = "spc";
		public const string SEEN_DAILY_CHART = "sdc";
		public const string MAIN_MENU_SCROLLER_OFFSET = "mmso";

		/// <summary>
		/// The backing fields are ignored by JSON and the matching properties carry the keys, so
		/// values read from a save go through the clamping setters.
		/// </summary>
		[JsonIgnore()]
		private float _soundEffectsVolume = 0;
		[JsonIgnore()]
		private float _musicVolume = 0;
		[JsonIgnore()]
		private float _voiceVolume = 0;
		[JsonProperty(PropertyName = TOKENS_KEY)]
		private Dictionary<string, int> _tokensAvailable = null;
		[JsonProperty(PropertyName = LICENSE_TOKENS_KEY)]
		private Dictionary<string, TokenData> _licenseTokens = null;
		[JsonProperty(PropertyName = LICENSE_UNLOCKS_REMAINING_KEY)]
		private Dictionary<string, UnlocksRemainingData> _unlocksRemainingPerActivity = null;
		/// <summary>
		/// Unlike the volumes, these chart and scroller fields are serialized directly and their
		/// properties are ignored, so loading bypasses the setters.
		/// </summary>
		[JsonProperty(PropertyName = SEEN_POTTY_CHART)]
		private bool _hasSeenPottyChart = false;
		[JsonProperty(PropertyName = SEEN_DAILY_CHART)]
		private bool _hasSeenDailyChart = false;
		[JsonProperty(PropertyName = MAIN_MENU_SCROLLER_OFFSET)]
		private float _mainMenuScrollerOffset = 0;

		#region ISaveData Methods

		[JsonIgnore()]
		public string Name
		{
			get { return ApplicationSettings.NAME; }
		}

		[JsonIgnore()]
		public bool IsValid
		{
			// Returns true unconditionally, so settings have no content check here.
			get { return true; }
		}

		#endregion

		#region Properties

		[JsonProperty(PropertyName = FIRST_LAUNCH)]
		public bool IsFirstLaunch
		{
			get;
			set;
		}

		[JsonProperty(PropertyName = TERMS_OF_USE)]
		public bool HasAcceptedTermsOfUse
		{
			get;
			set;
		}

		[JsonProperty(PropertyName = VIEWED_SCAN_TUTORIAL)]
		public bool HasViewedScanTutorial
		{
			get;
			set;
		}

		[JsonProperty(PropertyName = VIEWED_MUSIC_GAME_TUTORIAL)]
		public bool HasViewedMusicGameTutorial
		{
			get;
			set;
		}

		[JsonProperty(PropertyName = NUM_ITEMS_SCANNED_TODAY)]
		public int NumItemsScannedToday
		{
			get;
			set;
		}

		/// <summary>
		/// Until set, this is DateTime.MinValue, and nothing in this class compares it with
		/// NumItemsScannedToday or resets that count.
		/// </summary>
		[JsonProperty(PropertyName = LAST_SCAN_DATE)]
		public DateTime LastScanDate
		{
			get;
			set;
		}

		[JsonProperty(PropertyName = SOUND_EFFECTS_VOLUME)]
		public float SoundEffectsVolume
		{
			get { return this._soundEffectsVolume; }
			// Clamp01 keeps the volume in 0..1 on both assignment and load: 1.5 is stored as 1 and
			// -0.2 as 0.
			set { this._soundEffectsVolume = Mathf.Clamp01(value); }
		}

		[JsonProperty(PropertyName = MUSIC_VOLUME)]
		public float MusicVolume
		{
			get { return this._musicVolume; }
			set { this._musicVolume = Mathf.Clamp01(value); }
		}

		[JsonProperty(PropertyName = VOICE_VOLUME)]
		public float VoiceVolume
		{
			get { return this._voiceVolume; }
			set { this._voiceVolume = Mathf.Clamp01(value); }
		}

		[JsonIgnore()]
		public bool HasSeenPottyChart
		{
			get { return this._hasSeenPottyChart; }
			set { this._hasSeenPottyChart = value; }
		}

		[JsonIgnore()]
		public bool HasSeenDailyChart
		{
			get { return this._hasSeenDailyChart; }
			set { this._hasSeenDailyChart = value; }
		}

		[JsonIgnore()]
		public float MainMenuScrollerOffset
		{
			get { return this._mainMenuScrollerOffset; }
			set { this._mainMenuScrollerOffset = value; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Guid.Empty selects the unlicensed pool keyed by activity name. Any other license goes to
		/// its TokenData, and the call does nothing when ContentManager does not know that license.
		/// </summary>
		public void SetTokenCountForActivity(Guid license, ActivityType activity, int count)
		{
			if (license.Equals(Guid.Empty))
			{
				if (this._tokensAvailable == null)
				{
					this._tokensAvailable = new Dictionary<string, int>();
				}

				// A negative count is stored as 0 in the unlicensed pool.
				count = Mathf.Max(0, count);

				// Keys are the enum member's name, so renaming an ActivityType member leaves the
				// counts saved under the old name unreachable.
				string actKey = activity.ToString();
				if (!this._tokensAvailable.ContainsKey(actKey))
				{
					this._tokensAvailable.Add(actKey, count);
				}
				else
				{
					this._tokensAvailable[actKey] = count;
				}
			}
			else
			{
				if (null == this._licenseTokens)
				{
					this._licenseTokens = new Dictionary<string, TokenData>();
				}

				if (ContentManager.LicenseExists(license))
				{
					TokenData tData;
					if (this._licenseTokens.TryGetValue(license.ToString(), out tData))
					{
						tData.SetTokenCountForActivity(activity, count);
						// Writing tData back keeps the change even if TokenData is a value type,
						// since TryGetValue would then hand out a copy.
						this._licenseTokens[license.ToString()] = tData;
					}
					else
					{
						tData = new TokenData();
						tData.SetTokenCountForActivity(activity, count);
						this._licenseTokens.Add(license.ToString(), tData);
					}
				}
			}
		}

		/// <summary>
		/// Uses the same routing as SetTokenCountForActivity. Returns 0 when the map is missing,
		/// the activity or license has no entry, or ContentManager does not know the license.
		/// </summary>
		public int GetTokenCountForActivity(Guid license, ActivityType activity)
		{
			if (license.Equals(Guid.Empty))
			{
				if (this._tokensAvailable == null)
				{
					return 0;
				}

				int count = 0;
				string actKey = activity.ToString();
				this._tokensAvailable.TryGetValue(actKey, out count);

				return count;
			}
			else
			{
				if (null == this._licenseTokens)
				{
					return 0;
				}

				if (ContentManager.LicenseExists(license))
				{
					TokenData tData;
					if (this._licenseTokens.TryGetValue(license.ToString(), out tData))
					{
						return tData.GetTokenCountForActivity(activity);
					}
				}
			}

			return 0;
		}

		/// <summary>
		/// Sums every license listed in ContentManager.Licenses plus the unlicensed pool: license A
		/// with 2, license B with 3 and a pool of 1 give 6. Entries stored for license IDs missing
		/// from that list are not counted.
		/// </summary>
		public int GetOverallTokenCountForActivity(ActivityType activity)
		{
			int count = 0;
			uint licenseCount = (uint)ContentManager.Licenses.Length;

			for (int iLoop = 0; iLoop < licenseCount; ++iLoop)
			{
				// A null license map ends the loop at once, leaving only the pool to add.
				if (this._licenseTokens == null)
				{
					break;
				}

				TokenData tData;
				if (this._licenseTokens.TryGetValue(ContentManager.Licenses[iLoop].ID.ToString(), out tData))
				{
					count += tData.GetTokenCountForActivity(activity);
				}
			}

			if (this._tokensAvailable != null)
			{
				int tokenCount = 0;
				string actKey = activity.ToString();
				this._tokensAvailable.TryGetValue(actKey, out tokenCount);

				count += tokenCount;
			}

			return count;
		}

		/// <summary>
		/// Unlike the token setter, this does not check the license against ContentManager, and
		/// Guid.Empty is stored as an ordinary key. Negative counts become 0.
		/// </summary>
		public void SetRemainingLicenseActivityUnlocks(Guid license, ActivityType activity, int count)
		{
			if (null == this._unlocksRemainingPerActivity)
			{
				this._unlocksRemainingPerActivity = new Dictionary<string, UnlocksRemainingData>();
			}

			count = Mathf.Max(0, count);

			if (!this._unlocksRemainingPerActivity.ContainsKey(license.ToString()))
			{
				UnlocksRemainingData uData = new UnlocksRemainingData();
				uData.SetRemainingUnlocksForActivity(activity, count);

				this._unlocksRemainingPerActivity.Add(license.ToString(), uData);
			}
			else
			{
				this._unlocksRemainingPerActivity[license.ToString()].SetRemainingUnlocksForActivity(activity, count);
			}
		}

		/// <summary>
		/// Returns 0 when there is no map or no entry for the license, and otherwise whatever
		/// UnlocksRemainingData reports for the activity.
		/// </summary>
		public int GetRemainingLicenseActivityUnlocks(Guid license, ActivityType activity)
		{
			if (null == this._unlocksRemainingPerActivity)
			{
				return 0;
			}

			int nRemain = 0;
			UnlocksRemainingData uData;
			if (this._unlocksRemainingPerActivity.TryGetValue(license.ToString(), out uData))
			{
				nRemain = uData.GetRemainingUnlocksForActivity(activity);
			}

			return nRemain;
		}

		/// <summary>
		/// Totals only the licenses in ContentManager.Licenses, so entries stored under Guid.Empty
		/// or an unlisted license are left out of the sum.
		/// </summary>
		public int GetRemainingActivityUnlocks(ActivityType activity)
		{
			int nRemainTotal = 0;

			uint licenseCount = (uint)ContentManager.Licenses.Length;
			for (int iLoop = 0; iLoop < licenseCount; ++iLoop)
			{
				nRemainTotal += this.GetRemainingLicenseActivityUnlocks(
					ContentManager.Licenses[iLoop].ID, activity);
			}

			return nRemainTotal;
		}

		#endregion
	}
}
