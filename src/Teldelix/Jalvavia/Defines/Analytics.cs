/*
 * Central names for analytics: short keys for stored counters, event names and parameter keys. Two
 * helpers go with them: one builds a parameter dictionary, the other reads or increments an
 * integer kept through PrefsManager. CreateParamDictionary includes only the parameters given a
 * non-empty value. GetData and GetDataAndIncrement both treat a missing key as a first occurrence,
 * storing and returning 1, so a count read through them never starts at 0.
 */
using Teldelix.Core;
using Teldelix.Core.Preferences;
using System.Collections.Generic;

namespace Teldelix.Jalvavia.Defines
{
    public static class Analytics
    {
        // DATA CONSTANTS

        public const string DATA_SCAN_TUTORIAL_VIEWED_NUM = "astvn";
        /// <summary>
        /// These are const, so their values are copied into each calling assembly at compile time.
        /// An edit here only reaches other assemblies once they are rebuilt.
        /// </summary>
        public const string DATA_MUSIC_GAME_LAUNCH_NUM = "amgln";
        public const string DATA_STICKER_BOOK_LAUNCH_NUM = "asbln";
        public const string DATA_PUZZLE_GAME_LAUNCH_NUM = "apgln";
        public const string DATA_PHOTO_SCENE_LAUNCH_NUM = "apsln";
        public const string DATA_PRODUCT_SCAN_LAUNCH_NUM = "aprsln";
        public const string DATA_PARENT_SECTION_LAUNCH_NUM = "apasln";
        public const string DATA_SETTINGS_LAUNCH_NUM = "asln";
        public const string DATA_MATH_GATE_LAUNCH_NUM = "amagln";
        /// <summary>
        /// Each key names its own stored count; two fields sharing a value would share one counter
        /// when passed to GetData or GetDataAndIncrement.
        /// </summary>
        public const string DATA_MATH_GATE_CORRECT_NUM = "amagcn";
        public const string DATA_POTTY_CHART_LAUNCH_NUM = "apcln";
        public const string DATA_POTTY_CHART_REFRESH_NUM = "apcrn";
        public const string DATA_CUSTOM_CHART_LAUNCH_NUM = "accln";
        public const string DATA_CUSTOM_CHART_REFRESH_NUM = "accrn";

        // EVENT CONSTANTS

        public static readonly string MAIN_LOAD_COMPLETED = "MainLoadCompleted";
        /// <summary>
        /// Event names are static readonly rather than const, so callers read them from this class
        /// at run time instead of holding a compiled-in copy.
        /// </summary>
        public static readonly string FIRST_TUTORIAL_COMPLETED = "FirstTutorialCompleted";
        public static readonly string NOTIFICATION_DISPLAYED = "NotificationDisplayed";
        public static readonly string NOTIFICATION_ACCEPTED = "NotificationAccepted";
        public static readonly string ERROR_MESSAGE = "ErrorMessageDisplayed";
        public static readonly string TUTORIAL_DISPLAYED = "TutorialDisplayed";
        public static readonly string SETTINGS_SELECTED = "SettingsSelected";
        public static readonly string PRODUCT_SCAN_SELECTED = "ProductScanSelected";
        public static readonly string PRODUCT_SCAN_ENTERED = "ProductScanEntered";
        public static readonly string PRODUCT_SCAN_EXITED = "ProductScanExited";
        /// <summary>
        /// The product scan, music game, parent section, sticker book, puzzle game and photo scene
        /// areas each get the same four names: Selected, Entered, Exited and Time.
        /// </summary>
        public static readonly string PRODUCT_SCAN_TIME = "ProductScanTime";
        public static readonly string MUSIC_GAME_SELECTED = "MusicGameSelected";
        public static readonly string MUSIC_GAME_ENTERED = "MusicGameEntered";
        public static readonly string MUSIC_GAME_EXITED = "MusicGameExited";
        public static readonly string MUSIC_GAME_TIME = "MusicGameTime";
        public static readonly string PARENT_SECTION_SELECTED = "ParentSectionSelected";
        public static readonly string PARENT_SECTION_ENTERED = "ParentSectionEntered";
        public static readonly string PARENT_SECTION_EXITED = "ParentSectionExited";
        public static readonly string PARENT_SECTION_TIME = "ParentSectionTime";
        public static readonly string STICKER_BOOK_SELECTED = "StickerBookSelected";
        public static readonly string STICKER_BOOK_ENTERED = "StickerBookEntered";
        public static readonly string STICKER_BOOK_EXITED = "StickerBookExited";
        public static readonly string STICKER_BOOK_TIME = "StickerBookTime";
        public static readonly string PUZZLE_GAME_SELECTED = "PuzzleGameSelected";
        public static readonly string PUZZLE_GAME_ENTERED = "PuzzleGameEntered";
        public static readonly string PUZZLE_GAME_EXITED = "PuzzleGameExited";
        public static readonly string PUZZLE_GAME_TIME = "PuzzleGameTime";
        public static readonly string PHOTO_SCENE_SELECTED = "PhotoSceneSelected";
        public static readonly string PHOTO_SCENE_ENTERED = "PhotoSceneEntered";
        public static readonly string PHOTO_SCENE_EXITED = "PhotoSceneExited";
        public static readonly string PHOTO_SCENE_TIME = "PhotoSceneTime";
        public static readonly string GET_MORE_SELECTED = "GetMoreSelected";
        public static readonly string PRODUCT_SCAN_COMPLETED = "ProductScanCompleted";
        public static readonly string PREWARD_UNLOCKED = "RewardUnlocked";
        public static readonly string REWARD_ACCEPTED = "RewardAccepted";
        public static readonly string GO_TO_REWARD = "GoToReward";
        public static readonly string GO_SCAN_MORE = "GoScanMore";
        public static readonly string CHARACTER_PLACED = "CharacterPlaced";
        public static readonly string CHARACTER_REMOVED = "CharacterRemoved";
        public static readonly string VIDEO_RECORDING_STARTED = "VideoRecordingStarted";
        public static readonly string VIDEO_RECORDED = "VideoRecorded";
        public static readonly string VIDEO_RECORDING_FAILED = "VideoRecordingFailed";
        public static readonly string MATH_GATE_STARTED = "MathGateStarted";
        public static readonly string MATH_GATE_SUCCESS = "MathGateSuccess";
        public static readonly string MATH_GATE_FAIL = "MathGateFail";
        /// <summary>
        /// The potty chart and custom chart groups mirror each other name for name, from Selected
        /// through Time.
        /// </summary>
        public static readonly string POTTY_CHART_SELECTED = "PottyChartSelected";
        public static readonly string POTTY_CHART_REFRESHED = "PottyChartRefreshed";
        public static readonly string POTTY_CHART_BOX_SELECTED = "PottyChartBoxSelected";
        public static readonly string POTTY_CHART_ROW_COMPLETED = "PottyChartRowCompleted";
        public static readonly string POTTY_CHART_STAR_PLACED = "PottyChartStarPlaced";
        public static readonly string POTTY_CHART_COMPLETED = "PottyChartCompleted";
        public static readonly string POTTY_CHART_EXITED = "PottyChartExited";
        public static readonly string POTTY_CHART_TIME = "PottyChartTime";
        public static readonly string CUSTOM_CHART_SELECTED = "CustomChartSelected";
        public static readonly string CUSTOM_CHART_REFRESHED = "CustomChartRefreshed";
        public static readonly string CUSTOM_CHART_BOX_SELECTED = "CustomChartBoxSelected";
        public static readonly string CUSTOM_CHART_ROW_COMPLETED = "CustomChartRowCompleted";
        public static readonly string CUSTOM_CHART_STAR_PLACED = "CustomChartStarPlaced";
        public static readonly string CUSTOM_CHART_COMPLETED = "CustomChartCompleted";
        public static readonly string CUSTOM_CHART_EXITED = "CustomChartExited";
        public static readonly string CUSTOM_CHART_TIME = "CustomChartTime";
        public static readonly string STICKER_BOOK_SCENE_SELECTED = "StickerBookSceneSelected";
        public static readonly string STICKER_BOOK_STICKER_PLACED = "StickerBookStickerPlaced";
        public static readonly string STICKER_BOOK_STICKER_REMOVED = "StickerBookStickerRemoved";
        public static readonly string STICKER_BOOK_PHOTO_TAKEN = "StickerBookPhotoTaken";
        public static readonly string STICKER_BOOK_STICKER_ADJUSTED = "StickerAdjusted";
        public static readonly string STICKER_BOOK_SCENE_EXITED = "StickerBookSceneExited";
        public static readonly string STICKER_BOOK_SCENE_TIME = "StickerBookSceneTime";
        /// <summary>
        /// Puzzle-level events, separate from the PUZZLE_GAME area events above.
        /// </summary>
        public static readonly string PUZZLE_STARTED = "PuzzleStarted";
        public static readonly string PUZZLE_COMPLETED = "PuzzleCompleted";
        public static readonly string PUZZLE_PLACE_ATTEMPT = "PuzzlePlaceAttempt";
        public static readonly string PUZZLE_COMPLETION_TIME = "PuzzleCompletionTime";
        public static readonly string NEW_PUZZLE_SELECTED = "NewPuzzleSelected";
        public static readonly string TAKE_NEW_PHOTO_SELECTED = "TakeNewPhotoSelected";
        public static readonly string EXISTING_PHOTO_USED = "ExistingPhotoUsed";
        public static readonly string PHOTO_SCENE_ITEM_PLACED = "PhotoSceneItemPlaced";
        public static readonly string PHOTO_SCENE_ITEM_REMOVED = "PhotoSceneItemRemoved";
        public static readonly string PHOTO_SCENE_ITEM_ADJUSTED = "PhotoSceneItemAdjusted";
        public static readonly string PHOTO_SCENE_PHOTO_TAKEN = "PhotoScenePhotoTaken";

        // PARAM CONSTANTS

        public static readonly string KEY_LICENSE = "license";
        /// <summary>
        /// These four are the only keys CreateParamDictionary writes, one per argument.
        /// </summary>
        public static readonly string KEY_LEVEL = "level";
        public static readonly string KEY_PARAM = "param";
        public static readonly string KEY_VALUE = "value";

        /// <summary>
        /// Each argument is added only when it is non-null and non-empty. So
        /// CreateParamDictionary("x", value: "3") gives {license: x, value: 3} with no level or
        /// param key, and all-empty arguments give an empty dictionary. The four keys are fixed and
        /// distinct, so Add never meets a duplicate.
        /// </summary>
        public static Dictionary<string, string> CreateParamDictionary(string license, string level = "", string param = "", string value = "")
        {
            var dictionary = new Dictionary<string, string>();

            if (!string.IsNullOrEmpty(license)) dictionary.Add(KEY_LICENSE, license);
            if (!string.IsNullOrEmpty(level)) dictionary.Add(KEY_LEVEL, level);
            if (!string.IsNullOrEmpty(param)) dictionary.Add(KEY_PARAM, param);
            if (!string.IsNullOrEmpty(value)) dictionary.Add(KEY_VALUE, value);

            return dictionary;
        }

        /// <summary>
        /// Reads a count without changing an existing one; a missing key is written as 1, so the
        /// first read and the stored value agree.
        /// </summary>
        public static int GetData(string key)
        {
            int launchCount;

            // GetInt reports through its return value whether the key existed; launchCount is
            // replaced below when it did not.
            if (!PrefsManager.instance.GetInt(key, out launchCount))
            {
                launchCount = 1;
                PrefsManager.instance.SetInt(key, launchCount);
            }

            return launchCount;
        }

        /// <summary>
        /// Returns the count after this call: a missing key gives 1, and a stored 4 becomes and
        /// returns 5. Counting therefore starts at 1 rather than 0.
        /// </summary>
        public static int GetDataAndIncrement(string key)
        {
            int launchCount;

            if (!PrefsManager.instance.GetInt(key, out launchCount))
            {
                launchCount = 1;
                PrefsManager.instance.SetInt(key, launchCount);
            }
            else
            {
                // Plain int addition, unchecked by default in C#, so a stored int.MaxValue would
                // wrap to int.MinValue.
                launchCount++;
                PrefsManager.instance.SetInt(key, launchCount);
            }

            return launchCount;
        }
    }
}
