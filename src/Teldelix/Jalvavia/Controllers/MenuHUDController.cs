/*
 * Drives the menu HUD's home, settings, parents and scanner buttons, plus its logo and label. Each
 * button handler plays a click sound. Unless the player is already in that section, it then raises
 * onSectionClick with the target section and completes the controller. The settings and parents
 * handlers first log math-gate analytics. The scanner handler first checks that something can
 * still be unlocked and that today's scan limit has not been reached. SetCurrentSection records
 * the active section so that a repeat press is ignored.
 */
using Teldelix.UI;
using Teldelix.Jalvavia.Defines;
using Teldelix.Jalvavia.Managers;
using Teldelix.Jalvavia.UI;
using System;

namespace Teldelix.Jalvavia.Controllers
{
    public class MenuHUDController : Controller<MenuHUD>
    {
        #region Fields

        /// <summary>
        /// Sprite names that SetHighlight puts on a button's UISprite.
        /// </summary>
        const string DESELECTED_STATE = "mainmenu_genericbutton";
        const string SELECTED_STATE = "mainmenu_genericbutton_selected";

        /// <summary>
        /// Checked by every button handler; a press for the current section stops after the click
        /// sound and, for settings, parents and scanner, after the analytics.
        /// </summary>
        MenuSection currentSection;

        #endregion

        #region Events

        /// <summary>
        /// Starts with an empty handler so it can be invoked even when nobody has subscribed.
        /// </summary>
        public event Action<MenuSection> onSectionClick = s => { };

        #endregion

        #region Enums

        public enum MenuSection
        {
            PARENTS_GATE,
            HOME,
            SETTINGS,
            PARENTS,
            SCANNER
        }

        #endregion

        public MenuHUDController() : base("MenuHUD", (int)GameDefines.ViewDepths.HUD, true)
        {

        }

        #region Public Methods

        public void SetCurrentSection(MenuSection section)
        {
            // Only the home, settings and parents buttons get a start-active flag; PARENTS_GATE or
            // SCANNER leaves all three false.
            currentSection = section;

            _view.HomeButton.startsActive = section == MenuSection.HOME;
            _view.SettingsButton.startsActive = section == MenuSection.SETTINGS;
            _view.ParentsButton.startsActive = section == MenuSection.PARENTS;
        }

        private void SetHighlight(UIButton button, bool highlight)
        {
            button.gameObject.GetComponent<UISprite>().spriteName = highlight ? SELECTED_STATE : DESELECTED_STATE;
        }

        public void SetLogoVisible(bool visible)
        {
            _view._logoSprite.enabled = visible;
        }

        public void SetLabelVisible(bool visible)
        {
            _view._hudLabel.enabled = visible;
        }

        public void SetLabelText(string text)
        {
            _view._hudLabel.text = text;
        }

        #endregion

        #region MVC: Updates

        protected override void OnViewAdded()
        {
            _view.home += OnHome;
            _view.settings += OnSettings;
            _view.parents += OnParents;
            _view.scanner += OnScanner;
        }

        protected override void OnViewOutStarted () 
        {
            _view.home -= OnHome;
            _view.settings -= OnSettings;
            _view.parents -= OnParents;
            _view.scanner -= OnScanner;
		}

        #endregion

        #region Event Handlers

        void OnHome()
        {
            PlayUIButtonClickSound();
            if (currentSection == MenuSection.HOME)
                return;

            onSectionClick(MenuSection.HOME);
            TriggerComplete();
        }

        void OnSettings()
        {
            // Both counters are incremented and logged before the current-section check, so they
            // count every press, repeats included.
            int analyticsData = Analytics.GetDataAndIncrement(Analytics.DATA_MATH_GATE_LAUNCH_NUM);
            FlurryAnalyticsManager.LogEvent(Analytics.MATH_GATE_STARTED, Analytics.CreateParamDictionary("Settings", analyticsData.ToString()), false);

            int viewsData = Analytics.GetDataAndIncrement(Analytics.DATA_SETTINGS_LAUNCH_NUM);
            FlurryAnalyticsManager.LogEvent(Analytics.SETTINGS_SELECTED, Analytics.CreateParamDictionary(string.Empty, viewsData.ToString()), false);

            PlayUIButtonClickSound();

            if (currentSection == MenuSection.SETTINGS)
                return;

            onSectionClick(MenuSection.SETTINGS);
            TriggerComplete();

        }

        void OnParents()
        {
            int analyticsData = Analytics.GetDataAndIncrement(Analytics.DATA_MATH_GATE_LAUNCH_NUM);
            FlurryAnalyticsManager.LogEvent(Analytics.MATH_GATE_STARTED, Analytics.CreateParamDictionary("Parent", analyticsData.ToString()), false);

            int parentsData = Analytics.GetDataAndIncrement(Analytics.DATA_PARENT_SECTION_LAUNCH_NUM);
            FlurryAnalyticsManager.LogEvent(Analytics.PARENT_SECTION_SELECTED, Analytics.CreateParamDictionary(string.Empty, parentsData.ToString()), false);

            PlayUIButtonClickSound();

            if (currentSection == MenuSection.PARENTS)
                return;

            onSectionClick(MenuSection.PARENTS);
            TriggerComplete();
        }

        void OnScanner()
        {
            int scanCount = Analytics.GetDataAndIncrement(Analytics.DATA_PRODUCT_SCAN_LAUNCH_NUM);
            FlurryAnalyticsManager.LogEvent(Analytics.PRODUCT_SCAN_SELECTED, Analytics.CreateParamDictionary(string.Empty, scanCount.ToString()), false);

            PlayUIButtonClickSound();

            if (currentSection == MenuSection.SCANNER)
                return;

            // One activity type with remaining unlocks is enough to continue; the dialog below is
            // shown only when no type has any left.
            var values = Enum.GetValues(typeof(ActivityType));

            bool hasRemainingUnlocks = false;

            foreach(ActivityType activity in values)
            {
                if(AppManager.DoesActivityHaveRemainingUnlocks(activity) == true)
                {
                    hasRemainingUnlocks = true;
                    break;
                }
            }

            if (hasRemainingUnlocks == false)
            {
                new MessageDialogController("Maximum Reached", "You have unlocked everything for now. Keep checking for more rewards!", false);

                return;
            }

            // The daily limit is checked only after unlocks are known to remain, so a player with
            // nothing left to unlock sees the unlock message instead of this one.
            if(AppManager.HasReachedScanLimitToday() == true)
            {
                new MessageDialogController("Maximum Reached", "Come back tomorrow and scan more.", false);

                return;
            }

            onSectionClick(MenuSection.SCANNER);
            TriggerComplete();
        }

        #endregion
    }
}
