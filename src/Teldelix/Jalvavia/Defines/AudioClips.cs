/*
 * Asset paths for the sounds the app plays, grouped by purpose: generic clicks, music, chart and
 * activity effects, and voice-over lines. Each value is a slash-separated path with no file
 * extension. A lookup by path only succeeds when every folder and file segment matches the asset
 * exactly, including numeric prefixes and case. The fields are static readonly, so callers read
 * the current string at run time.
 */
namespace Teldelix.Jalvavia.Defines
{
    public static class AudioClips
    {
        public static readonly string CAMERA_CLICK = "Audio/SFX/Generic/Camera_Click";
        public static readonly string GENERAL_BUTTON_CLICK = "Audio/SFX/Generic/UI_GenericButtonClick";

        /// <summary>
        /// Most music file names here end in _LOOP, but MUSIC_PLACE_CHARACTER_ON_STAGE sits in the
        /// Music folder with a file name that has no _LOOP suffix.
        /// </summary>
        public static readonly string MUSIC_POTTY = "Audio/Music/MUS_Potty_LOOP";
        public static readonly string MUSIC_PUZZLE = "Audio/Music/MUS_Puzzle_LOOP";
        public static readonly string MUSIC_STICKER = "Audio/Music/MUS_Sticker_LOOP";
        public static readonly string MUSIC_LANDING_PAGE = "Audio/Music/Zooster_LOOP_1";
        public static readonly string MUSIC_PLACE_CHARACTER_ON_STAGE = "Audio/Music/UI_PlaceCharacterOntoStage";

        /// <summary>
        /// The six DAILY fields all point into the CustomChart folder, so renaming that folder
        /// means changing all six paths.
        /// </summary>
        public static readonly string SFX_DAILY_Chart_Complete = "Audio/SFX/CustomChart/ButtonPush_Penguin";
        public static readonly string SFX_DAILY_Penguin_Appear = "Audio/SFX/CustomChart/First_Penguin_APPEAR";
        public static readonly string SFX_DAILY_Penguin_Disappear = "Audio/SFX/CustomChart/First_Penguin_DISAPPEAR";
        public static readonly string SFX_DAILY_Chart_Progress = "Audio/SFX/CustomChart/Land_On_Shoulders_Penguin";
        public static readonly string SFX_DAILY_Reward_Popup = "Audio/SFX/CustomChart/Overlay_APPEAR";
        public static readonly string SFX_DAILY_Chart_Regress = "Audio/SFX/CustomChart/Remove_Penguin";

        /// <summary>
        /// Back and Move clips come in four stages each, and the number ending each field name
        /// matches the Stage number in its path: stage 3, for example, maps to
        /// SFX_POTTY_Giraffe_Back3 and SFX_POTTY_Giraffe_Move3.
        /// </summary>
        public static readonly string SFX_POTTY_Giraffe_Back1 = "Audio/SFX/PottyChart/Giraffe_Head_Back_Stage_1";
        public static readonly string SFX_POTTY_Giraffe_Back2 = "Audio/SFX/PottyChart/Giraffe_Head_Back_Stage_2";
        public static readonly string SFX_POTTY_Giraffe_Back3 = "Audio/SFX/PottyChart/Giraffe_Head_Back_Stage_3";
        public static readonly string SFX_POTTY_Giraffe_Back4 = "Audio/SFX/PottyChart/Giraffe_Head_Back_Stage_4";

        public static readonly string SFX_POTTY_Giraffe_Move1 = "Audio/SFX/PottyChart/Giraffe_Head_Move_Stage_1";
        public static readonly string SFX_POTTY_Giraffe_Move2 = "Audio/SFX/PottyChart/Giraffe_Head_Move_Stage_2";
        public static readonly string SFX_POTTY_Giraffe_Move3 = "Audio/SFX/PottyChart/Giraffe_Head_Move_Stage_3";
        public static readonly string SFX_POTTY_Giraffe_Move4 = "Audio/SFX/PottyChart/Giraffe_Head_Move_Stage_4";

        /// <summary>
        /// The potty chart has its own click, drag and drop clips, separate from the generic button
        /// click above.
        /// </summary>
        public static readonly string SFX_POTTY_Success = "Audio/SFX/PottyChart/Level_SUCCESS";
        public static readonly string SFX_POTTY_UIClick = "Audio/SFX/PottyChart/UI_Click";
        public static readonly string SFX_POTTY_DragSticker = "Audio/SFX/PottyChart/UI_Drag_Star";
        public static readonly string SFX_POTTY_DropSticker = "Audio/SFX/PottyChart/UI_Place_Star";

        /// <summary>
        /// Drop uses a file named UI_PuzzlePiece_Place2, and the path has to keep that exact name.
        /// </summary>
        public static readonly string SFX_PUZZLE_Complete = "Audio/SFX/PuzzleActivity/UI_Puzzle_COMPLETE";
        public static readonly string SFX_PUZZLE_Drag = "Audio/SFX/PuzzleActivity/UI_PuzzlePiece_Grab";
        public static readonly string SFX_PUZZLE_Drop = "Audio/SFX/PuzzleActivity/UI_PuzzlePiece_Place2";
        public static readonly string SFX_PUZZLE_Return = "Audio/SFX/PuzzleActivity/UI_PuzzlePiece_SlipLetGo";

        public static readonly string SFX_STICKER_Drag = "Audio/SFX/StickerActivity/UI_Drag";
        public static readonly string SFX_STICKER_Drop = "Audio/SFX/StickerActivity/UI_Drop";

        /// <summary>
        /// Voice-over file names start with a number followed by the spoken words; the number is
        /// part of the file name, so it has to stay in the path.
        /// </summary>
        public static readonly string VO_GENERAL_AreYouSure = "Audio/VoiceOver/General/1_Are_you_sure";
        public static readonly string VO_GENERAL_Yes = "Audio/VoiceOver/General/2_Yes";
        public static readonly string VO_GENERAL_No = "Audio/VoiceOver/General/3_No";
        public static readonly string VO_GENERAL_Oops = "Audio/VoiceOver/General/4_Oops";
        public static readonly string VO_GENERAL_TryAgain = "Audio/VoiceOver/General/5_Try_Again";
        public static readonly string VO_GENERAL_Uh_Oh = "Audio/VoiceOver/General/6_Uh_Oh";

        /// <summary>
        /// The sticker prompts come in Pick and Choose pairs for one item, a scene and a photo.
        /// </summary>
        public static readonly string VO_STICKER_PickOne = "Audio/VoiceOver/Generic_Sticker_Book/1_Pick_one";
        public static readonly string VO_STICKER_ChooseOne = "Audio/VoiceOver/Generic_Sticker_Book/2_Choose_one";
        public static readonly string VO_STICKER_PickAScene = "Audio/VoiceOver/Generic_Sticker_Book/3_Pick_a_scene";
        public static readonly string VO_STICKER_ChooseAScene = "Audio/VoiceOver/Generic_Sticker_Book/4_Choose_a_scene";
        public static readonly string VO_STICKER_PickAPhoto = "Audio/VoiceOver/Generic_Sticker_Book/5_Pick_a_photo";
        public static readonly string VO_STICKER_ChooseAPhoto = "Audio/VoiceOver/Generic_Sticker_Book/6_Choose_a_photo";
        public static readonly string VO_STICKER_DragASticker = "Audio/VoiceOver/Generic_Sticker_Book/7_Drag_a_sticker";
        public static readonly string VO_STICKER_SaveThisSticker = "Audio/VoiceOver/Generic_Sticker_Book/8_Save_this_sticker";
        public static readonly string VO_STICKER_TakeAPhoto = "Audio/VoiceOver/Generic_Sticker_Book/9_Take_a_photo";

        public static readonly string VO_DRAG_A_CHARACTER_ON_STAGE = "Audio/VoiceOver/Music_Activity/1_Drag_a_character";

        /// <summary>
        /// The product scan prompts here start at file number 2. The numbers belong to the file
        /// names and index nothing in this class.
        /// </summary>
        public static readonly string VO_PRODUCT_SCAN_UI_CentreThePackage = "Audio/VoiceOver/Product_Scan_UI/2_Centre_the_Package";
        public static readonly string VO_PRODUCT_SCAN_UI_MakeSureToKeep = "Audio/VoiceOver/Product_Scan_UI/3_Make_sure_to_keep";
        public static readonly string VO_PRODUCT_SCAN_UI_ScanAgain = "Audio/VoiceOver/Product_Scan_UI/4_Scan_again";
        public static readonly string VO_PRODUCT_SCAN_UI_Alt_DoYouWantToScanAgain = "Audio/VoiceOver/Product_Scan_UI/5_ALT_Do_you_want_to_scan_again";
        public static readonly string VO_PRODUCT_SCAN_UI_ScanThese = "Audio/VoiceOver/Product_Scan_UI/6_Scan_these";
        public static readonly string VO_PRODUCT_SCAN_UI_ScanNow = "Audio/VoiceOver/Product_Scan_UI/7_Scan_now";

        /// <summary>
        /// Three choice prompts, then one line per reward kind and a generic one; the file numbers
        /// for the last four are 4, 5, 6 and 8.
        /// </summary>
        public static readonly string VO_REWARD_ANNOUNCE_ChooseAReward = "Audio/VoiceOver/Reward_Announcements/1_Choose_a_Reward";
        public static readonly string VO_REWARD_ANNOUNCE_PickOne = "Audio/VoiceOver/Reward_Announcements/2_Pick_one";
        public static readonly string VO_REWARD_ANNOUNCE_ChooseOne = "Audio/VoiceOver/Reward_Announcements/3_Choose_one";
        public static readonly string VO_REWARD_ANNOUNCE_YouJustWonA_Sticker = "Audio/VoiceOver/Reward_Announcements/4_You_just_won_a_sticker_reward";
        public static readonly string VO_REWARD_ANNOUNCE_YouJustWonA_Music = "Audio/VoiceOver/Reward_Announcements/5_You_just_won_a_music_reward";
        public static readonly string VO_REWARD_ANNOUNCE_YouJustWonA_Puzzle = "Audio/VoiceOver/Reward_Announcements/6_You_just_won_a_puzzle_reward";
        public static readonly string VO_REWARD_ANNOUNCE_YouJustWonA_Reward = "Audio/VoiceOver/Reward_Announcements/8_You_won_a_reward";

        /// <summary>
        /// Thirteen success lines numbered 1 to 13 in their folder. Field names follow the spoken
        /// words, while each path keeps its file name exactly as stored.
        /// </summary>
        public static readonly string VO_SUCCESS_GreatJob = "Audio/VoiceOver/Success/1_Great_job";
        public static readonly string VO_SUCCESS_YouDidIt = "Audio/VoiceOver/Success/2_You_did_it";
        public static readonly string VO_SUCCESS_WowThatWasGreat = "Audio/VoiceOver/Success/3_Wow_that_was_great";
        public static readonly string VO_SUCCESS_Congrats = "Audio/VoiceOver/Success/4_Congratulations";
        public static readonly string VO_SUCCESS_WellDone = "Audio/VoiceOver/Success/5_Well_dome";
        public static readonly string VO_SUCCESS_NiceJob = "Audio/VoiceOver/Success/6_Nice_Job";
        public static readonly string VO_SUCCESS_ThatsGreat = "Audio/VoiceOver/Success/7_That's_great";
        public static readonly string VO_SUCCESS_Excellent = "Audio/VoiceOver/Success/8_Excellent";
        public static readonly string VO_SUCCESS_Fantastic = "Audio/VoiceOver/Success/9_Fantastic";
        public static readonly string VO_SUCCESS_Wonderful = "Audio/VoiceOver/Success/10_Wonderful";
        public static readonly string VO_SUCCESS_YouGotIt = "Audio/VoiceOver/Success/11_You_got_it";
        public static readonly string VO_SUCCESS_Super = "Audio/VoiceOver/Success/12_Super";
        public static readonly string VO_SUCCESS_Cool = "Audio/VoiceOver/Success/13_Cool";

        /// <summary>
        /// Page-title lines, one field per page. ALT fields point to a second wording of a title,
        /// as VO_ALT_LEARN_TO_SCAN does beside VO_LEARN_TO_SCAN.
        /// </summary>
        public static readonly string VO_LEARN_TO_SCAN = "Audio/VoiceOver/Title_of_Different_Pages/1_Learn_to_Scan";
        public static readonly string VO_ALT_LEARN_TO_SCAN = "Audio/VoiceOver/Title_of_Different_Pages/2_ALT_Learn_How_to_Scan";
        public static readonly string VO_MAIN_MENU = "Audio/VoiceOver/Title_of_Different_Pages/3_Main_Menu";
        public static readonly string VO_PRODUCT_SCANNER = "Audio/VoiceOver/Title_of_Different_Pages/4_Product_Scanner";
        public static readonly string VO_ALT_STICKER_ADVENTURE = "Audio/VoiceOver/Title_of_Different_Pages/7_ALT_Sticker_Adventure";
        public static readonly string VO_MUSIC_ACTIVITY = "Audio/VoiceOver/Title_of_Different_Pages/8_Music_Activity";
        public static readonly string VO_MUSIC_MAKER = "Audio/VoiceOver/Title_of_Different_Pages/9_Music_Maker";
        public static readonly string VO_POTTY_TRAINING_CHART = "Audio/VoiceOver/Title_of_Different_Pages/10_Potty_Training_Chart";
        public static readonly string VO_DAILY_CHART = "Audio/VoiceOver/Title_of_Different_Pages/11_Daily_Chart";
        public static readonly string VO_CUSTOM_CHART = "Audio/VoiceOver/Title_of_Different_Pages/12_Custom_Chart";
        /// <summary>
        /// The puzzle title path uses file number 18, though the field sits between the 12 and 14
        /// entries. Field order here has no effect on which file a path names.
        /// </summary>
        public static readonly string VO_PUZZLE_ACTIVITY = "Audio/VoiceOver/Title_of_Different_Pages/18_Puzzle";
        public static readonly string VO_SETTINGS = "Audio/VoiceOver/Title_of_Different_Pages/14_Settings";
        public static readonly string VO_OPTIONS = "Audio/VoiceOver/Title_of_Different_Pages/15_Options";
        /// <summary>
        /// The only clip from the Welcome_to_the_App folder.
        /// </summary>
        public static readonly string VO_WELCOME_TO_MY_IXLEVIA_REWARDS = "Audio/VoiceOver/Welcome_to_the_App/1_Welcome_to_my_Ixlevia_Rewards";
    }
}
