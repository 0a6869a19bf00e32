/*
 * Holds the app's saved settings and owned-content records as static state and exposes operations
 * that read and change them. Initialize has to run first: it loads both containers through
 * SaveManager, applies the saved volumes to the audio buses, loads licensed content and the
 * analytics configuration, grants content marked unlocked by default, resets the daily scan count
 * when the date has changed, and derives from each unlock tree how many grants remain per license
 * and activity. The setters change one field and, unless autoSave is false, save at once. Reward
 * selection weighs those remaining grants against spent tokens. The session calls use a REST
 * service whose start reply supplies the id the stop call needs.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Teldelix.Core;
using Teldelix.Core.IO;
using Teldelix.Core.Utilities;
using Teldelix.Core.Server.HTTP;
using Teldelix.Core.Server.Security;
using Teldelix.Jalvavia.Defines;
using Teldelix.Jalvavia.Data;
using Teldelix.Jalvavia.Audio;

using Newtonsoft.Json;

namespace Teldelix.Jalvavia.Managers
{
    public static class AppManager
    {
        // Paths
        private const string CONTENT_PATH = "Data/Content";

        // Constants
        public const int MAX_SCANS_PER_DAY = 10;

        // DSP configuration object loaded from the Data/DSP resource
        private static DSPConfiguration _dspConfig;
        /// <summary>
        /// Built in Initialize from the client fields of the DSP configuration and attached to both
        /// the start and stop session requests.
        /// </summary>
        private static MacAuthenticationData _authenticationData;

        // Active license
        private static ContentLicense _activeLicense;

        // Core data containers
        private static ApplicationSettings _appSettings;
        /// <summary>
        /// Owned-content records looked up by content id; each entry's Count rises by one per
        /// grant, and the unlock-tree logic matches it against repeated appearances of the same id.
        /// </summary>
        private static UnlockedContentData _unlocks;

        // Service objects
        private static RESTService _analytics;

        // Cached objects for use
        private static string _sessionId;

        /// <summary>
        /// Reports null, not the blank license, when the stored license has an empty ID, which is
        /// what SetActiveLicense(Guid.Empty) stores.
        /// </summary>
        public static ContentLicense ActiveLicense 
        { 
            get 
            {
                if (_activeLicense.ID.Equals(Guid.Empty))
                {
                    return null;
                }
                else
                {
                    return _activeLicense;
                }
            }
        }

        // Settings
        public static ApplicationSettings Settings { get { return _appSettings; } }


        /// <summary>
        /// Sends a JSON POST to the configured API route naming the application, device and OS,
        /// with the authentication data attached and a fresh correlation GUID per request. The
        /// reply goes to OnStartSessionResponded, which stores the session id that StopSession
        /// needs, so a stop has no effect until that callback has run.
        /// </summary>
        public static void StartSession()
        {
            RESTRequest request = RESTRequest.Create(_dspConfig.ApiRoute, ContentType.ApplicationJson);
            request.Method = HttpMethod.Post;

            request.SetValueField("applicationId", new RequestFieldValue(_dspConfig.ApplicationId));
            request.SetValueField("deviceId", new RequestFieldValue(SystemInfo.deviceUniqueIdentifier));
            request.SetValueField("os", new RequestFieldValue(SystemInfo.operatingSystem));
            request.AuthenticationData = _authenticationData;
            request.SetHeader("DWApplication", "KidsPerksClub");
            request.SetHeader("DWCorrelationId", Guid.NewGuid().ToString());

            _analytics.Call(request, OnStartSessionResponded);
        }
        public static void StopSession()
        {
            // Without a session id from a successful start reply there is nothing to delete, so
            // the call is skipped.
            if (string.IsNullOrEmpty(_sessionId))
            {
                return;
            }

            // The session is addressed by appending its id to the API route, e.g. the route plus
            // "/42" for id "42"; the reply is ignored.
            RESTRequest req = RESTRequest.Create(_dspConfig.ApiRoute + "/" + _sessionId, ContentType.UrlEncoded);
            req.Method = HttpMethod.Delete;
            req.AuthenticationData = _authenticationData;
            req.SetHeader("DWApplication", "KidsPerksClub");
            req.SetHeader("DWCorrelationId", Guid.NewGuid().ToString());

            _analytics.Call(req, (RESTResponse response) => 
            {
            });
        }
        
        /// <summary>
        /// Clears the first-launch flag that Initialize sets when no saved settings exist, and
        /// always saves immediately, since there is no autoSave option here.
        /// </summary>
        public static void RemoveFirstLaunchMarker()
        {
            _appSettings.IsFirstLaunch = false;
            SaveManager.Save<ApplicationSettings>(_appSettings);
        }

        /// <summary>
        /// An empty id stores a blank license whose ID is empty, which makes ActiveLicense and the
        /// active-license content queries below return null; any other id is looked up in
        /// ContentManager.
        /// </summary>
        public static void SetActiveLicense(Guid licenseId)
        {
            if (Guid.Empty.Equals(licenseId))
            {
                _activeLicense = new ContentLicense();
            }
            else if (ContentManager.GetLicense(licenseId, out _activeLicense) == false)
            {
                
            }
        }

        /// <summary>
        /// Like the setters that follow, this writes one settings field and saves at once unless
        /// autoSave is false, which lets callers batch several changes and persist them together
        /// through SaveData.
        /// </summary>
        public static void SetHasSeenPottyChart(bool firstTime, bool autoSave=true)
        {
            _appSettings.HasSeenPottyChart = firstTime;
            if (autoSave)
            {
                SaveManager.Save<ApplicationSettings>(_appSettings);
            }
        }

        public static void SetHasSeenDailyChart(bool firstTime, bool autoSave=true)
        {
            _appSettings.HasSeenDailyChart = firstTime;
            if (autoSave)
            {
                SaveManager.Save<ApplicationSettings>(_appSettings);
            }
        }

        public static void SetMainMenuScrollerOffset(float offset, bool autoSave=true)
        {
            _appSettings.MainMenuScrollerOffset = offset;
            if (autoSave)
            {
                SaveManager.Save<ApplicationSettings>(_appSettings);
            }
        }

        public static void SetTermsOfServiceAccepted(bool accepted, bool autoSave=true)
        {
            _appSettings.HasAcceptedTermsOfUse = accepted;
            if (autoSave)
            {
                SaveManager.Save<ApplicationSettings>(_appSettings);
            }
        }

        public static void SetMusicGameTutorialAsViewed(bool wasViewed, bool autoSave = true)
        {
            _appSettings.HasViewedMusicGameTutorial = wasViewed;
            if (autoSave)
            {
                SaveManager.Save<ApplicationSettings>(_appSettings);
            }
        }

        public static void SetScanningTutorialAsViewed(bool wasViewed, bool autoSave = true)
        {
            _appSettings.HasViewedScanTutorial = wasViewed;
            if (autoSave)
            {
                SaveManager.Save<ApplicationSettings>(_appSettings);
            }
        }

        /// <summary>
        /// The volume is applied to the SFX bus immediately, not only stored, so the change is
        /// heard whether or not it is saved.
        /// </summary>
        public static void SetSoundEffectsVolume(float volume, bool autoSave=true)
        {
            _appSettings.SoundEffectsVolume = volume;
            AudioController.instance.BusVolume("SFX", volume);
            if (autoSave)
            {
                SaveManager.Save<ApplicationSettings>(_appSettings);
            }
        }

        /// <summary>
        /// Music volume drives two buses, MG and BGM, together; Initialize applies the saved value
        /// to the same pair.
        /// </summary>
        public static void SetMusicVolume(float volume, bool autoSave=true)
        {
            _appSettings.MusicVolume = volume;
            AudioController.instance.BusVolume("MG", volume);
            AudioController.instance.BusVolume("BGM", volume);
            if (autoSave)
            {
                SaveManager.Save<ApplicationSettings>(_appSettings);
            }
        }

		/// <summary>
		/// Voice volume maps to the VOICE bus alone.
		/// </summary>
		public static void SetVoiceVolume(float volume, bool autoSave = true)
		{
			_appSettings.VoiceVolume = volume;
			AudioController.instance.BusVolume("VOICE", volume);
			if (autoSave)
			{
				SaveManager.Save<ApplicationSettings>(_appSettings);
			}
		}

        /// <summary>
        /// Spends one remaining grant for this license and activity. At zero it returns false and
        /// neither changes nor saves anything; otherwise it stores the count minus one, e.g. 3
        /// becomes 2, and returns true.
        /// </summary>
        public static bool DecrementRemainingUnlockCountForActivity(Guid license, ActivityType activity, bool autoSave=true)
        {
            int remainingUnlocks = _appSettings.GetRemainingLicenseActivityUnlocks(license, activity);
            if (remainingUnlocks == 0)
            {
                return false;
            }
            else
            {
                _appSettings.SetRemainingLicenseActivityUnlocks(license, activity, remainingUnlocks-1);

                if (autoSave)
                {
                    SaveManager.Save<ApplicationSettings>(_appSettings);
                }

                return true;
            }
        }

        public static int GetRemainingUnlockCountForActivity(Guid license, ActivityType activity)
        {
            return _appSettings.GetRemainingLicenseActivityUnlocks(license, activity); 
        }

        /// <summary>
        /// Activity-wide count from the settings, as opposed to the per-license count above;
        /// RemainingAllowedTokens subtracts held tokens from it.
        /// </summary>
        public static int GetRemainingUnlockCountForActivityOverall(ActivityType activity)
        {
            return _appSettings.GetRemainingActivityUnlocks(activity);
        }

        /// <summary>
        /// E.g. 4 grants left and 4 tokens held give 0, so this returns false.
        /// </summary>
        public static bool DoesActivityHaveRemainingUnlocks(ActivityType activity)
        {
            // Rewards that unspent tokens already cover are not left to earn.
            return RemainingAllowedTokens(activity) > 0;
        }

        /// <summary>
        /// True once the day's count reaches MAX_SCANS_PER_DAY (10); Initialize clears the count
        /// when the UTC date has moved on since the last scan.
        /// </summary>
        public static bool HasReachedScanLimitToday()
        {
            if (_appSettings.NumItemsScannedToday >= MAX_SCANS_PER_DAY)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Stores tokenCount as the new total for the license and activity, replacing rather than
        /// adding to it. A scan-originated update is refused with false and changes nothing once
        /// the daily limit is met; with 9 scans recorded the next one is accepted and makes 10,
        /// after which scans are refused.
        /// </summary>
        public static bool UpdateTokenCountForActivity(Guid license, ActivityType activity, int tokenCount, bool fromScan=false, bool autoSave=true)
        {
            if(fromScan)
            {
                if(_appSettings.NumItemsScannedToday >= MAX_SCANS_PER_DAY)
                {
                    return false;
                }
                _appSettings.NumItemsScannedToday++;
                // Recording the date lets Initialize tell whether the count belongs to an earlier
                // day.
                _appSettings.LastScanDate = DateTime.UtcNow.Date;
            }

            _appSettings.SetTokenCountForActivity(license, activity, tokenCount);

            if (autoSave)
            {
                SaveManager.Save<ApplicationSettings>(_appSettings);
            }

            return true;
        }

        public static int GetTokenCountForActivity(Guid license, ActivityType activity)
        {
            return _appSettings.GetTokenCountForActivity(license, activity);
        }

        public static int GetOverallTokenCountForActivity(ActivityType activity)
        {
            return _appSettings.GetOverallTokenCountForActivity(activity);
        }

        /// <summary>
        /// Clears the IsNew flag on an owned item. Returns false for an empty id or an item not
        /// owned; returns true even if the item was already viewed, and still saves when autoSave
        /// is set.
        /// </summary>
        public static bool MarkUnlockedItemAsViewed(Guid contentId, bool autoSave=true)
        {
            UnlockableContentEntry entry;

            if (Guid.Empty.Equals(contentId))
            {
                return false;
            }

            bool result = _unlocks.GetContentById(contentId, out entry);

            if(result == false)
            {
                return false;
            }

            if (entry.IsNew)
            {
                entry.IsNew = false;
                // The changed entry is handed back to the container so the stored record carries
                // the cleared flag.
                _unlocks.AddOrChangeContent(entry);
            }

            if (autoSave)
            {
                SaveManager.Save<UnlockedContentData>(_unlocks);
            }

            return true;
        }

        /// <summary>
        /// Grants an item: an owned item has its count raised by one, is flagged new again and gets
        /// a fresh timestamp, while an unknown id gets a new entry with count 1. Timestamps are
        /// milliseconds derived from UTC DateTime ticks. An empty id is ignored.
        /// </summary>
        public static void UnlockItem(Guid contentId, bool autoSave=true)
        {
            UnlockableContentEntry entry;

            if (Guid.Empty.Equals(contentId))
            {
                return;
            }

            bool exists = _unlocks.GetContentById(contentId, out entry);
            if (exists)
            {
                entry.Count++;
                entry.IsNew = true;
                entry.UnlockTimeStamp = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
            }
            else
            {
                entry = new UnlockableContentEntry(contentId, 1, DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond);
            }

            _unlocks.AddOrChangeContent(entry);
            
            if (autoSave)
            {
                SaveManager.Save<UnlockedContentData>(_unlocks);
            }
            
        }


        /// <summary>
        /// Walks the unlock tree in order and collects up to count nodes the player does not yet
        /// fully own, returning false if none qualify. unlocksBeingProcessed counts how often each
        /// id has appeared in earlier positions. A node qualifies when any of its ids is unowned or
        /// appears more often than it is owned. Example: an id owned once that appears in nodes A,
        /// B and C leaves A out and qualifies B and C.
        /// </summary>
        public static bool GetUnlockableContentForActiveLicense(List<UnlockTreeModel> unlockTree, int count, out List<UnlockTreeModel> unlockables)
        {
            IList<UnlockableContentEntry> owned = AppManager.GetUnlockedContentForActiveLicense();
            List<KeyValuePair<Guid,int>> unlocksBeingProcessed = new List<KeyValuePair<Guid, int>>();
            unlockables = new List<UnlockTreeModel>();
            // The blank license, or one missing from the content, has no unlockables.
            if (owned == null)
            {
                return false;
            }
            // A working copy of the owned list; only the ID search below reads it.
            List<UnlockableContentEntry> myCopy = new List<UnlockableContentEntry>(owned);

            bool containsType = false;
            int indexData = -1;
            int indexUnlock = -1;


            for (int i = 0; i < unlockTree.Count; i++)
            {

                bool entireBundleUnlocked = false;

                for (int j = 0; j < unlockTree[i].Bundle.Count; j++)
                {

                    // Starts as a bare entry built from the tree's id and is replaced by the owned
                    // entry when one exists, so that its Count can be compared.
                    UnlockableContentEntry unlockableEntry = new UnlockableContentEntry(unlockTree[i].Bundle[j]);
                    indexData = myCopy.FindIndex(match => unlockableEntry.ID.Equals(match.ID));

                    // if MISSING then we will process it. if FOUND then we will compare counts to see if it needs to be processed

                    if (indexData != -1)
                    {
                        unlockableEntry = myCopy[indexData];
                        containsType = true;

                    }
                    else
                    {
                        containsType = false;
                    }



                    indexUnlock = unlocksBeingProcessed.FindIndex(match => match.Key.Equals(unlockTree[i].Bundle[j]));

                    if (containsType)
                    {
                        // if this unlockable has a null value, if its has a value then compare and count if needed
                        if (indexUnlock != -1)
                        {
                            // Earlier appearances, counted in the pair's value, use up the owned
                            // copies; once they are used up, this appearance is not covered and
                            // the node qualifies.
                            if (unlockableEntry.Count <= unlocksBeingProcessed[indexUnlock].Value)
                            {
                                entireBundleUnlocked = true;
                            }
                            KeyValuePair<Guid, int> temp = unlocksBeingProcessed[indexUnlock];
                            unlocksBeingProcessed[indexUnlock] = new KeyValuePair<Guid, int>(temp.Key, temp.Value + 1);
                        }
                        else
                        {
                            unlocksBeingProcessed.Add(new KeyValuePair<Guid, int>(unlockTree[i].Bundle[j], 1));
                        }

                    }
                    else
                    {
                        // An id not owned at all makes the node qualify at once; its appearance is
                        // still counted.
                        entireBundleUnlocked = true;
                        if (indexUnlock != -1)
                        {
                            KeyValuePair<Guid, int> temp = unlocksBeingProcessed[indexUnlock];
                            unlocksBeingProcessed[indexUnlock] = new KeyValuePair<Guid, int>(temp.Key, temp.Value + 1);
                        }
                        else
                        {
                            unlocksBeingProcessed.Add(new KeyValuePair<Guid, int>(unlockTree[i].Bundle[j], 1));
                        }

                    }

                }
                if (entireBundleUnlocked)
                {
                    unlockables.Add(unlockTree[i]);
                }

                // The limit is checked after every node, so a count of zero or less ends the walk
                // after the first node.
                if (unlockables.Count >= count)
                {
                    break;
                }
            }
            if (unlockables.Count < 1)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

    
        /// <summary>
        /// Returns null when ContentManager has no common entries of this type; otherwise it
        /// returns a list, possibly empty, of the owned records for those entries.
        /// </summary>
        public static ICollection<UnlockableContentEntry> GetCommonUnlockedContent(ContentDataEntry.EntryType type)
        {
            ContentDataEntry[] entries = null;
            List<UnlockableContentEntry> unlocked = null;
            if (ContentManager.GetCommonContentEntriesByType(type, out entries))
            {
                unlocked = new List<UnlockableContentEntry>();
                FindUnlockedContentWithinArray(entries, unlocked);
            }

            return unlocked;
        }
        
        /// <summary>
        /// Owned records for one content type of the active license, which is fetched afresh from
        /// ContentManager by ID. Null comes back for a blank active license, a license
        /// ContentManager no longer finds, or a type without a case below; a type whose array is
        /// null yields an empty list.
        /// </summary>
        public static ICollection<UnlockableContentEntry> GetUnlockedContentForActiveLicense(ContentDataEntry.EntryType type)
        {
            if (Guid.Empty.Equals(_activeLicense.ID))
            {
                return null;
            }

            ContentLicense license = null;
            bool result = ContentManager.GetLicense(_activeLicense.ID, out license);
            if (result == false)
            {
                return null;
            }

            ContentDataEntry[] entries = null;
            switch (type)
            {
                case ContentDataEntry.EntryType.Background:
                    {
                        entries = license.Backgrounds;
                    }
                    break;

                case ContentDataEntry.EntryType.Character:
                    {
                        entries = license.Characters;
                    }
                    break;

                case ContentDataEntry.EntryType.ChartStickers:
                    {
                        entries = license.ChartStickers;
                    }
                    break;

                case ContentDataEntry.EntryType.PhotoBackground:
                    {
                        entries = license.PhotoBackgrounds;
                    }
                    break;

                case ContentDataEntry.EntryType.PhotoSticker:
                    {
                        entries = license.PhotoStickers;
                    }
                    break;

                case ContentDataEntry.EntryType.Prop:
                    {
                        entries = license.Props;
                    }
                    break;

                case ContentDataEntry.EntryType.Puzzle:
                    {
                        entries = license.Puzzles;
                    }
                    break;
                case ContentDataEntry.EntryType.MusicCharacter:
                    {
                        entries = license.MusicCharacters;
                    }
                    break;
                default:
                    {
                        return null;
                    }
            }

            List<UnlockableContentEntry> unlocked = new List<UnlockableContentEntry>();
            FindUnlockedContentWithinArray(entries, unlocked);
            return unlocked;
        }

        /// <summary>
        /// Same lookup as above but across all eight per-license arrays, appended in a fixed order;
        /// GetUnlockableContentForActiveLicense relies on its null return to detect a missing
        /// license.
        /// </summary>
        public static IList<UnlockableContentEntry> GetUnlockedContentForActiveLicense()
        {
            if(Guid.Empty.Equals(_activeLicense.ID))
            {
                return null;
            }

            ContentLicense license = null;
            bool result = ContentManager.GetLicense(_activeLicense.ID, out license);
            if(result == false)
            {
                return null;
            }

            List<UnlockableContentEntry> unlocked = new List<UnlockableContentEntry>();
            FindUnlockedContentWithinArray(license.Backgrounds, unlocked);
            FindUnlockedContentWithinArray(license.Characters, unlocked);
            FindUnlockedContentWithinArray(license.ChartStickers, unlocked);
            FindUnlockedContentWithinArray(license.PhotoBackgrounds, unlocked);
            FindUnlockedContentWithinArray(license.PhotoStickers, unlocked);
            FindUnlockedContentWithinArray(license.Props, unlocked);
            FindUnlockedContentWithinArray(license.Puzzles, unlocked);
            FindUnlockedContentWithinArray(license.MusicCharacters, unlocked);
            return unlocked;
        }

        /// <summary>
        /// Raw lookup, without the empty-id guard that IsItemUnlocked applies.
        /// </summary>
        public static bool GetUnlockedContent(Guid contentId, out UnlockableContentEntry content)
        {
            return _unlocks.GetContentById(contentId, out content);
        }

        public static bool IsItemUnlocked(Guid contentId)
        {
            if(Guid.Empty.Equals(contentId))
            {
                return false;
            }

            return _unlocks.ContainsContentWithId(contentId);
        }

        /// <summary>
        /// Maps a scanned marker number to an activity and a license. If the hundreds exceed the
        /// license count, or the last two digits are not 1, 2 or 3, it returns false with
        /// StickerBook and an empty license. Hundreds of 0 mean no license; otherwise they index
        /// the license list from 1, e.g. 203 picks the second license and code 3, PhotoScene. The
        /// pair then passes through GetRewardType, which may fall back to no license or another
        /// activity.
        /// </summary>
        public static bool DetermineRewardType(int markerType, out Defines.ActivityType reward, out Guid license)
        {
            // The hundreds of the marker number select the brand,
            // the last two digits select the reward activity

            int numBrands = ContentManager.Licenses.Length;
            if ((markerType / 100) > numBrands)
            {
                reward = Defines.ActivityType.StickerBook;
                license = Guid.Empty;
                return false;
            }

            int brand = markerType / 100;
            if (brand == 0)
            {
                license = Guid.Empty;
            }
            else
            {
                license = ContentManager.Licenses[brand - 1].ID;
            }

            int type = markerType % 100;
            switch (type)
            {
                case 1:
                    // Random.Range with integer bounds yields 0 to 99, so values of 25 or more
                    // give StickerBook three times in four and MusicGame otherwise; code 2
                    // reverses the odds.
                    float check = UnityEngine.Random.Range(0, 100);
                    if (check >= 25)
                    {
                        // license is read as a value for the call before the out argument replaces
                        // it.
                        reward = GetRewardType(Defines.ActivityType.StickerBook, license, out license);
                    }
                    else
                    {
                        reward = GetRewardType(Defines.ActivityType.MusicGame, license, out license);
                    }
                    break;

                case 2:
                    check = UnityEngine.Random.Range(0, 100);
                    if (check >= 25)
                    {
                        reward = GetRewardType(Defines.ActivityType.MusicGame, license, out license);
                    }
                    else
                    {
                        reward = GetRewardType(Defines.ActivityType.StickerBook, license, out license);
                    }
                    break;

                case 3:
                    reward = GetRewardType(Defines.ActivityType.PhotoScene, license, out license);
                    break;

                default:
                    reward = Defines.ActivityType.StickerBook;
                    license = Guid.Empty;
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Chooses uniformly among the activities that still have grants not covered by held
        /// tokens; when there are none it logs an error.
        /// </summary>
        public static ActivityType PickRandomRewardType()
        {
            List<ActivityType> possibleTypes = new List<ActivityType>();

            if (RemainingAllowedTokens(ActivityType.StickerBook) > 0)
            {
                possibleTypes.Add(ActivityType.StickerBook);
            }

            if (RemainingAllowedTokens(ActivityType.MusicGame) > 0)
            {
                possibleTypes.Add(ActivityType.MusicGame);
            }

            if (RemainingAllowedTokens(ActivityType.PhotoScene) > 0)
            {
                possibleTypes.Add(ActivityType.PhotoScene);
            }

            if (possibleTypes.Count == 0)
            {
                Debug.LogError("Error: There should be at least one thing to unlock for the user. The app flow should have prevented the user from getting here in the first place");
            }

            int index = UnityEngine.Random.Range(0, possibleTypes.Count);
            return possibleTypes[index];
        }

        /// <summary>
        /// When no settings save exists, defaults are used: full volumes and the first-launch flag
        /// set. The saved or default volumes reach the buses before any content is loaded.
        /// </summary>
        public static void Initialize()
        {
            SaveManager.ProjectName = "DWDTR";
            if(!SaveManager.Load<ApplicationSettings>(ApplicationSettings.NAME, out _appSettings))
            {
                _appSettings = new ApplicationSettings()
                {
                    IsFirstLaunch = true,
                    SoundEffectsVolume = 1f,
                    MusicVolume = 1f,
					VoiceVolume = 1f
            	};
            }
            AudioController.instance.BusVolume("MG", _appSettings.MusicVolume);
            AudioController.instance.BusVolume("BGM", _appSettings.MusicVolume);
            AudioController.instance.BusVolume("SFX", _appSettings.SoundEffectsVolume);
            AudioController.instance.BusVolume("VOICE", _appSettings.VoiceVolume);

            SaveManager.Load<UnlockedContentData>(UnlockedContentData.NAME, out _unlocks);

            // Load licensed content
            if (ContentManager.LoadContentEntries(CONTENT_PATH)==false)
            {
                // If licensed content fails to load, everything after this is skipped: no
                // analytics service or credentials are created, no defaults are granted, the scan
                // count is not reset, and grant counts are neither computed nor saved.
                return;
            }

            TextAsset json = Resources.Load<TextAsset>("Data/DSP");
            _dspConfig = JsonConvert.DeserializeObject<DSPConfiguration>(json.text);

            _analytics = new RESTService(new Uri(_dspConfig.URL), true);
            _authenticationData = new MacAuthenticationData(_dspConfig.ClientId, _dspConfig.ClientSecret);

            // The configuration now lives in _dspConfig, so the text asset can be released.
            Resources.UnloadAsset(json);

            // -- Update and grant all defaulted content
            int originalCount = _unlocks.Count;
            // Default grants only add entries, so a larger count afterwards is the signal to save.
            ContentDataEntry[] entries = null;

            // Common content is checked for seven types, with no MusicCharacter group, while each
            // license below is checked for all eight.
            if (ContentManager.GetCommonContentEntriesByType(ContentDataEntry.EntryType.Background, out entries))
            {
                EvaluateAndUnlockDefaultContentItems(entries);
            }
            if (ContentManager.GetCommonContentEntriesByType(ContentDataEntry.EntryType.Character, out entries))
            {
                EvaluateAndUnlockDefaultContentItems(entries);
            }
            if (ContentManager.GetCommonContentEntriesByType(ContentDataEntry.EntryType.ChartStickers, out entries))
            {
                EvaluateAndUnlockDefaultContentItems(entries);
            }
            if (ContentManager.GetCommonContentEntriesByType(ContentDataEntry.EntryType.PhotoBackground, out entries))
            {
                EvaluateAndUnlockDefaultContentItems(entries);
            }
            if (ContentManager.GetCommonContentEntriesByType(ContentDataEntry.EntryType.PhotoSticker, out entries))
            {
                EvaluateAndUnlockDefaultContentItems(entries);
            }
            if (ContentManager.GetCommonContentEntriesByType(ContentDataEntry.EntryType.Prop, out entries))
            {
                EvaluateAndUnlockDefaultContentItems(entries);
            }
            if (ContentManager.GetCommonContentEntriesByType(ContentDataEntry.EntryType.Puzzle, out entries))
            {
                EvaluateAndUnlockDefaultContentItems(entries);
            }

            foreach (ContentLicense license in ContentManager.Licenses)
            {
                EvaluateAndUnlockDefaultContentItems(license.Backgrounds);
                EvaluateAndUnlockDefaultContentItems(license.Characters);
                EvaluateAndUnlockDefaultContentItems(license.ChartStickers);
                EvaluateAndUnlockDefaultContentItems(license.PhotoBackgrounds);
                EvaluateAndUnlockDefaultContentItems(license.PhotoStickers);
                EvaluateAndUnlockDefaultContentItems(license.Props);
                EvaluateAndUnlockDefaultContentItems(license.Puzzles);
                EvaluateAndUnlockDefaultContentItems(license.MusicCharacters);
            }


            // If there have been changes resave!
            if (_unlocks.Count > originalCount)
            {
                SaveManager.Save<UnlockedContentData>(_unlocks);
            }
            // --

            // Resets the scan limit if a day or more has passed since the last scan
            bool dayOrMoreOccured = (DateTime.UtcNow.Date - _appSettings.LastScanDate.Date) >= TimeSpan.FromDays(1);
            // Compares UTC calendar dates, so a scan late one day and a launch just after UTC
            // midnight count as a new day.
            if (dayOrMoreOccured)
            {
                _appSettings.NumItemsScannedToday = 0;
                _appSettings.LastScanDate = DateTime.UtcNow.Date;
                SaveManager.Save<ApplicationSettings>(_appSettings);
            }

            // For every license and activity that has content, the number of unlock-tree nodes not
            // fully covered by owned copies is stored as that pair's remaining grants, replacing
            // the saved value.
            ActivityType[] activityTypes = EnumUtils.GetValues<ActivityType>();

            foreach (ContentLicense license in ContentManager.Licenses)
            {
                List<UnlockTreeModel> treeData = null;
                foreach (ActivityType type in activityTypes)
                {
                    if(ContentManager.ContentExistsForActivity(license, type))
                    {
                        string activityString = string.Empty;
                        switch(type)
                        {
                            case ActivityType.StickerBook:
                                activityString = "StickerBook";
                                break;
                            case ActivityType.PhotoScene:
                                // PhotoScene's tree is read from the TailActivity folder.
                                activityString = "TailActivity";
                                break;
                            case ActivityType.MusicGame:
                                activityString = "MusicGame";
                                break;
                            default:
                                // Inside the switch, continue moves to the next activity type; the
                                // tree path is the license name, the activity folder, then
                                // UnlockTree.
                                continue;
                        }

                        // -- Determine reward grants and caching
                        if (!ContentManager.LoadUnlockTree(FileHelper.PathCombine(license.Name, activityString, "UnlockTree"), out treeData))
                        {
                            continue;
                        }

                        // The cache holds, per content id, the owned count left after earlier
                        // appearances in this tree. Example: an id owned twice that appears in
                        // three nodes gives 1, 0 and -1, so only the third node is uncovered and
                        // adds one grant. Ids not owned are never cached and give -1 each time.
                        Dictionary<Guid,int> cache = new Dictionary<Guid,int>(new SimpleEqualityComparer<Guid>());
                        int remainingUnlockGrants = 0;
                        for (int jI = 0; jI < treeData.Count; jI++)
                        {
                            bool isUnlocked = true;
                            for (int jJ = 0; jJ < treeData[jI].Bundle.Count; jJ++)
                            {
                                UnlockableContentEntry unlocked;
                                Guid contentId = treeData[jI].Bundle[jJ];
                                int count = 0;
                                if(cache.TryGetValue(contentId, out count))
                                {
                                    --count;
                                    cache[contentId] = count;
                                }
                                else if(_unlocks.GetContentById(contentId, out unlocked))
                                {
                                    count = unlocked.Count;
                                    --count;
                                    cache.Add(contentId, count);
                                }
                                else
                                {
                                    count = -1;
                                }

                                // One uncovered id is enough to count the whole node as still to
                                // be granted.
                                if(count < 0)
                                {
                                    isUnlocked = false;
                                }
                            }

                            if (isUnlocked == false)
                            {
                                remainingUnlockGrants++;
                            }
                        }

                        _appSettings.SetRemainingLicenseActivityUnlocks(license.ID, type, remainingUnlockGrants);
                        // -- 
                    }
                }
            }

            // Saved unconditionally so the recomputed grant counts and any default settings
            // persist.
            SaveManager.Save<ApplicationSettings>(_appSettings);
        }

        /// <summary>
        /// Writes both containers; this pairs with setters called with autoSave false.
        /// </summary>
        public static void SaveData()
        {
            // Save
            SaveManager.Save<ApplicationSettings>(_appSettings);
            SaveManager.Save<UnlockedContentData>(_unlocks);
        }

        #region Handlers
        /// <summary>
        /// On success the session id is the part of the LOCATION header after its last '/'; with no
        /// '/', LastIndexOf gives -1 and the whole value is used. Errors and a missing header leave
        /// the previous id in place.
        /// </summary>
        private static void OnStartSessionResponded(RESTResponse response)
        {
            if (response.HasError)
            {
                return;
            }
            else
            {
                string sessionRoute = null;
                bool found = response.Headers.TryGetValue("LOCATION", out sessionRoute);
                if (found)
                {
                    int index = sessionRoute.LastIndexOf('/');
                    _sessionId = sessionRoute.Substring(index + 1);
                }
            }
        }

        #endregion

        #region Helper Method

        /// <summary>
        /// Adds each entry flagged UnlockedByDefault that is not yet owned, with count 1 and IsNew
        /// cleared so default items are not shown as new; owned items keep their records, and a
        /// null array is skipped.
        /// </summary>
        private static void EvaluateAndUnlockDefaultContentItems(ContentDataEntry[] entries)
        {
            if (entries == null)
            {
                return;
            }

            ContentDataEntry entry;
            for (int j = 0; j < entries.Length; j++)
            {
                entry = entries[j];

                if (entry.UnlockedByDefault && _unlocks.ContainsContentWithId(entry.ID)==false)
                {
                    UnlockableContentEntry unlock = new UnlockableContentEntry(entry.ID, 1);
                    unlock.IsNew = false;
                    _unlocks.AddOrChangeContent(unlock);
                }
            }
        }

        /// <summary>
        /// Appends the owned record for each entry that has one and leaves unowned entries out; a
        /// null array adds nothing.
        /// </summary>
        private static void FindUnlockedContentWithinArray(ContentDataEntry[] entries, ICollection<UnlockableContentEntry> unlockedEntries)
        {
            if(entries == null)
            {
                return;
            }
            
            for (int i = 0; i < entries.Length; i++)
            {
                UnlockableContentEntry unlocked;
                if(_unlocks.GetContentById(entries[i].ID, out unlocked))
                {
                    unlockedEntries.Add(unlocked);
                }
            }
        }

        /// <summary>
        /// Keeps the requested license and activity when that license still has grants beyond its
        /// held tokens. Otherwise the license is dropped; the activity is kept if it still has
        /// grants overall, and if not, a random activity with grants is picked. Example: license
        /// grants 2 and tokens 2 give 0, so the overall check decides.
        /// </summary>
        private static ActivityType GetRewardType(ActivityType activity, Guid license, out Guid outLicense)
        {
            if(license.Equals(Guid.Empty)==false && RemainingAllowedLicenseTokens(license, activity) > 0)
            {
                outLicense = license;
                return activity;
            }
            else
            {
                outLicense = Guid.Empty;
                if(RemainingAllowedTokens(activity) > 0)
                {
                    return activity;
                }
                else
                {
                    return PickRandomRewardType();
                }
            }
        }

        /// <summary>
        /// Grants left minus tokens already held, e.g. 5 and 2 give 3; zero or less means that
        /// activity has nothing more to hand out.
        /// </summary>
        private static int RemainingAllowedTokens(ActivityType activity)
        {
            int remaining = AppManager.GetRemainingUnlockCountForActivityOverall(activity);
            int consumed = AppManager.GetOverallTokenCountForActivity(activity);
            return remaining - consumed;
        }

        /// <summary>
        /// The same subtraction, for one license.
        /// </summary>
        private static int RemainingAllowedLicenseTokens(Guid license, ActivityType activity)
        {
            int remaining = AppManager.GetRemainingUnlockCountForActivity(license, activity);
            int consumed = AppManager.GetTokenCountForActivity(license, activity);
            return remaining - consumed;
        }

        #endregion
    }
}
