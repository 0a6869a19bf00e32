/*
 * Strings and depth values shared across the game: chart names, a game data key, UI view names,
 * scene names and view depths. Each string is only a name, so any edit must keep it identical to
 * whatever it is compared with. Because these are compile-time constants, C# copies their values
 * into each caller when it compiles. Code built against an old value keeps that value until it is
 * rebuilt.
 */
namespace Teldelix.Jalvavia.Defines
{
    public static class GameDefines
    {
        /// <summary>
        /// Each chart name has the same spelling as an ActivityType member name: PottyChart and
        /// DailyChart.
        /// </summary>
        public static class ChartNames
        {
            public const string POTTY_CHART = "PottyChart";
            public const string DAILY_CHART = "DailyChart";
        }

        /// <summary>
        /// A single game data key string, named for accepted terms and conditions.
        /// </summary>
        public static class GameData
        {
            public const string ACCEPTED_TERMS_CONDITIONS = "AcceptedTermsAndConditions";
        }

        /// <summary>
        /// UI view names. Most values end in UI, Popup, HUD or View, but the constant names do not
        /// always spell their values. For example, GAMEPLAY_HUD is "GameUI", CUSTOMER_SUPPORT_UI is
        /// "SupportDialogUI", and SCANNER_TIMEOUT_POPUP has a capital O in "ScannerTimeOutPopup".
        /// </summary>
        public static class Menus
        {
            public const string VIEW_MANAGER = "ViewManager";
            public const string LOADING_TRANSITION = "LoadingTransitionUI";
            public const string MAIN_MENU_UI = "MainMenuUI";
            public const string GAMEPLAY_HUD = "GameUI";
            public const string HELP_POPUP = "HelpUI";
            public const string SETTINGS = "SettingsUI";
            public const string MENU_HUD = "MenuHUD";
            public const string SCANNER_VIEW_UI = "ScannerViewUI";
            public const string MESSAGE_DIALOG_UI = "MessageDialogUI";
            public const string TERMS_DIALOG_UI = "TermsDialogUI";
            public const string PRIVACY_DIALOG_UI = "PrivacyDialogUI";
            public const string CUSTOMER_SUPPORT_UI = "SupportDialogUI";
            public const string PARENTGATE_UI = "ParentGateUI";
            public const string PARENTSECTION_UI = "ParentSectionUI";
            public const string POTTY_CHART_UI = "PottyChartUI";
            public const string DAILY_CHART_UI = "DailyChartUI";
            public const string POTTY_CONFIRM_DIALOG_UI = "PottyConfirmDialogUI";
            public const string PUZZLE_DIFFICULTY_UI = "PuzzleDifficultyUI";
            public const string PUZZLE_GAME_UI = "PuzzleGameUI";
            public const string PHOTO_GAME_UI = "PhotoGameUI";
            public const string PHOTO_MAP_UI = "PhotoMapUI";
            public const string STICKER_MAP_UI = "StickerMapUI";
            public const string STICKER_BOOK_UI = "StickerBookUI";
            public const string MUSIC_STAGE_VIEW = "MusicStageView";
            public const string MUSIC_GAME_HUD = "MusicGameHUD";
            public const string SCAN_MORE_POPUP = "ScanMorePopup";
            public const string SCAN_REWARD_POPUP = "ScanRewardPopup";
            public const string SCAN_SUCCESS_POPUP = "ScanSuccessPopup";
            public const string SCAN_HELP_POPUP = "ScanHelpPopup";
            public const string SCANNER_ERROR_POPUP = "ScannerErrorPopup";
            public const string SCANNER_TIMEOUT_POPUP = "ScannerTimeOutPopup";
            public const string PUZZLE_COMPLETE_POPUP = "PuzzleCompletePopup";
            public const string UPDATE_REQUIRED_POPUP = "UpdateRequiredPopup";
        }

        /// <summary>
        /// Scene names. Some values differ from their constant names: PHOTO_GAME_SCENE is
        /// "PhotoScene" and STICKER_BOOK_GAME_SCENE is "StickerBookScene", both without "Game".
        /// </summary>
        public static class Scenes
        {
            public const string MAIN_MENU_SCENE = "MainMenuScene";
            public const string GAME_SCENE = "GameScene";
            public const string SETTINGS_SCENE = "SettingsScene";
            public const string PUZZLE_GAME_SCENE = "PuzzleGameScene";
            public const string PARENT_GATE_SCENE = "ParentGateScene";
            public const string PARENT_SECTION_SCENE = "ParentSectionScene";
            public const string STICKER_BOOK_GAME_SCENE = "StickerBookScene";
            public const string PHOTO_GAME_SCENE = "PhotoScene";
            public const string SCANNER_SCENE = "ScannerScene";
            public const string MUSIC_GAME_SCENE = "MusicGameScene";
        }

        /// <summary>
        /// Members run from the highest value to the lowest, LOADING_SCREEN 20 down to DEFAULT -2.
        /// There are gaps between them, such as 15 to 11 and 1 to -2, so new depths can fit between
        /// existing ones. GAMEPLAY_HUD (5) is below GAMEPLAY (7), while HUD is 8.
        /// </summary>
        public enum ViewDepths
        {
            LOADING_SCREEN = 20,
            POPUPS_OVERLAY = 15,
            POPUPS = 11,
            HUD = 8,
            GAMEPLAY = 7,
            GAMEPLAY_HUD = 5,
            MENUS = 1,
            DEFAULT = -2,
        }
    }
}
