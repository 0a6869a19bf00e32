/*
 * Runs the main menu. It clears the active license, fills the view with one entry per given
 * license, and restores the saved scroller offset. When the player launches an activity from a
 * license, it makes that license active and completes with the matching MainMenuResult. The
 * scroller offset is saved again as the view leaves.
 */
using Teldelix.Jalvavia.Data;
using Teldelix.Jalvavia.Defines;
using Teldelix.Jalvavia.Managers;
using Teldelix.Jalvavia.UI;
using System;

namespace Teldelix.Jalvavia.Controllers
{
    public class MainMenuController : Controller<MainMenuView>
    {
        #region Constants

        public enum MainMenuResult
        {
            STICKER_BOOK_LAUNCHED,
            MUSIC_GAME_LAUNCHED,
            PUZZLE_GAME_LAUNCHED,
            PHOTO_GAME_LAUNCHED
        }

        #endregion

        #region Fields

        private ContentLicense[] _licenses = null;
        #endregion

        #region Constructors

        public MainMenuController(ContentLicense[] licenses)
            : base("MainMenuUI", (int)GameDefines.ViewDepths.MENUS, false)
        {
            // Stored before AddView so LoadLicenses has the array when the view is added. Setting
            // Guid.Empty leaves no license active while the menu is showing.
            _licenses = licenses;

            AppManager.SetActiveLicense(Guid.Empty);

            AddView();
        }

        #endregion

        #region Properties
        public float ScrollerOffset
        {
            get { return _view.ScrollerOffset; }
        }
        #endregion
        #region View Events

        protected override void OnViewAdded()
        {
            _view.LaunchLicenseActivity += OnActivityLaunched;

            float offset = AppManager.Settings.MainMenuScrollerOffset;
            _view.ScrollerOffset = offset;

            LoadLicenses();
        }

        protected override void OnViewOutStarted()
        {
            _view.LaunchLicenseActivity -= OnActivityLaunched;
            // Unhooks first, then saves the current scroll position so the next OnViewAdded can
            // restore it.
            AppManager.SetMainMenuScrollerOffset(_view.ScrollerOffset, true);
        }

        #region Private Methods

        void LoadLicenses()
        {
            foreach (ContentLicense license in _licenses)
            {
                _view.AddLicense(license);
            }
        }

        #endregion

        #region Event Handlers

        void OnActivityLaunched(Guid license, ActivityType activity)
        {
            // Any activity not matched below keeps this sticker-book default.
            MainMenuResult result = MainMenuResult.STICKER_BOOK_LAUNCHED;

            switch (activity)
            {
                case ActivityType.MusicGame:
                    result = MainMenuResult.MUSIC_GAME_LAUNCHED;
                    break;
                case ActivityType.Puzzle:
                    result = MainMenuResult.PUZZLE_GAME_LAUNCHED;
                    break;
                case ActivityType.StickerBook:
                    result = MainMenuResult.STICKER_BOOK_LAUNCHED;
                    break;
                case ActivityType.PhotoScene:
                    result = MainMenuResult.PHOTO_GAME_LAUNCHED;
                    break;
            }

            // The license is made active before completion, so whatever handles the result already
            // sees it. The result is passed as its int value.
            AppManager.SetActiveLicense(license);
            TriggerComplete((int)result);
        }

        #endregion

        #endregion
    }
}
