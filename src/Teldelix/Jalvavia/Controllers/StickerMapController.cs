/*
 * Shows the map of sticker-book backgrounds and turns the player's choice into a completion
 * result. The constructor clears the active page and builds _bgList from the license's
 * backgrounds, each paired with its unlock state. Unlocked backgrounds are marked viewed before
 * the view is added, and OnViewAdded then passes those entries to the map and starts the audio.
 * Picking an unlocked background tracks it as the active page, stores it in SelectedBackground and
 * completes with SELECT_BACKGROUND. A locked one opens the scan-more popup, whose SCAN result
 * completes with SCAN, and Close completes with BACK.
 */
using System;
using System.Collections.Generic;
using Teldelix.Core;
using Teldelix.Core.Utilities;
using Teldelix.Jalvavia.Audio;
using Teldelix.Jalvavia.Data;
using Teldelix.Jalvavia.Defines;
using Teldelix.Jalvavia.Managers;
using Teldelix.Jalvavia.UI;

namespace Teldelix.Jalvavia.Controllers
{
    public class StickerMapController : Controller<StickerMapView>
    {
        public enum StickerMapResult
        {
            BACK,
            SCAN,
            SELECT_BACKGROUND
        }

        private ScanMoreController _scanPopupController;

        private UnlockableContentDataEntry _selectedBackground;

        /// <summary>
        /// Keyed by each background's content ID; two backgrounds sharing an ID would make
        /// Dictionary.Add throw in the constructor.
        /// </summary>
        private readonly Dictionary<Guid, UnlockableContentDataEntry> _bgList =
            new Dictionary<Guid, UnlockableContentDataEntry>(new SimpleEqualityComparer<Guid>());

        public StickerMapController()
            : base("StickerMapUI", (int)GameDefines.ViewDepths.HUD, false)
        {
            // Clearing the tracked page first means no page is active until an unlocked background
            // is picked here.
            StickerBookManager.UntrackActivePage();
            ContentLicense license = AppManager.ActiveLicense;
            ContentDataEntry[] backgrounds = license.Backgrounds;
            for (int i = 0; i < backgrounds.Length; ++i)
            {
                UnlockableContentEntry unlockableEntry;
                AppManager.GetUnlockedContent(backgrounds[i].ID, out unlockableEntry);
                if (unlockableEntry.IsUnlocked)
                {
                    AppManager.MarkUnlockedItemAsViewed(backgrounds[i].ID, true);
                }
                _bgList.Add(backgrounds[i].ID,
                            new UnlockableContentDataEntry()
                                {contentData = backgrounds[i], unlockableData = unlockableEntry});
            }

            AddView();
        }

        /// <summary>
        /// Stays null until an unlocked background is selected, since only OnBackgroundSelected
        /// assigns it.
        /// </summary>
        public UnlockableContentDataEntry SelectedBackground
        {
            get { return _selectedBackground; }
        }

        private void PlayMusic()
        {
            SingletonMonoBehaviour<AudioController>.instance.Play(AudioClips.MUSIC_STICKER, "BGM", true);
        }

        protected override void OnViewAdded()
        {
            _view.closePressed += OnClose;
            _view.backgroundSelected += OnBackgroundSelected;

            var backgrounds = new UnlockableContentDataEntry[_bgList.Count];
            _bgList.Values.CopyTo(backgrounds, 0);

            _view.InitializeMap(backgrounds);
            //Chain background and music play
            SingletonMonoBehaviour<AudioController>.instance.Play(AudioClips.VO_ALT_STICKER_ADVENTURE, "BGM", PlayMusic);
        }

        private void OnBackgroundSelected(int pageIndex, UnlockableContentDataEntry backgroundData)
        {
			//Play SFX
            SingletonMonoBehaviour<AudioController>.instance.Play(AudioClips.SFX_PUZZLE_Drag,"SFX", false);
			
            if (backgroundData.unlockableData.IsUnlocked)
            {
                StickerBookManager.TrackActivePage(pageIndex, backgroundData.unlockableData.ID);
                // The lookup uses the unlockable data's ID, so it relies on that ID equalling the
                // content ID the entry was keyed under in the constructor.
                _selectedBackground = _bgList[backgroundData.unlockableData.ID];
                TriggerComplete((int)StickerMapResult.SELECT_BACKGROUND);
            }
            else
            {
                _scanPopupController = new ScanMoreController();
                _scanPopupController.complete += OnScanPopupComplete;
            }
        }

        private void OnScanPopupComplete()
        {
            _scanPopupController.complete -= OnScanPopupComplete;

            // Any other popup result leaves the map open with its own handlers still attached, so
            // another background can be picked.
            if (_scanPopupController.Result == (int)ScanMoreController.ScanMoreResult.SCAN)
            {
                TriggerComplete((int)StickerMapResult.SCAN);
            }
            _scanPopupController = null;
        }

        protected override void OnViewOutStarted()
        {
            _view.closePressed -= OnClose;
            _view.backgroundSelected -= OnBackgroundSelected;
        }

        protected void OnClose()
        {
            PlayUIButtonClickSound();

            TriggerComplete((int)StickerMapResult.BACK);
        }
    }
}
