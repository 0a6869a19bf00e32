/*
 * Drives the potty chart screen. The constructor caches the screen's audio, OnViewAdded wires the
 * view's events, and OnViewStarted loads sticker sprites and the page 0 task data from a
 * ChartManager into the view. Checkbox toggles are written through the manager and then move the
 * giraffe progress, play a stage sound and may open a reward popup or a limit message. Dragging
 * and dropping a sticker reassigns which task holds it. The screen ends through TriggerComplete
 * with a PottyChartResult, on close or when a reward popup's play-now choice maps to an activity,
 * and the chart is saved first in both cases.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Teldelix;
using Teldelix.Core;
using Teldelix.Core.IO;
using Teldelix.Core.Utilities;
using Teldelix.Jalvavia.Audio;
using Teldelix.Jalvavia.Data;
using Teldelix.Jalvavia.Defines;
using Teldelix.Jalvavia.Managers;
using Teldelix.Jalvavia.UI;


namespace Teldelix.Jalvavia.Controllers
{
    public class PottyChartController : Controller<PottyChartView>
    {
        /// <summary>
        /// Passed to TriggerComplete as ints; NONE is only used inside OnScannerPopupComplete to
        /// mean the screen should stay open.
        /// </summary>
        public enum PottyChartResult
        {
            NONE = 0,
            CLOSE,
            GOTO_PHOTO_SCENE,
            GOTO_MUSIC_ACTIVITY,
            GOTO_STICKER_ACTIVITY, 
            GOTO_PUZZLE_ACTIVITY,
        }

        /// <summary>
        /// Every chart read, write and save in this controller goes through this one manager, and
        /// every page-indexed call uses page 0.
        /// </summary>
        private ChartManager _chartManager = new ChartManager(GameDefines.ChartNames.POTTY_CHART, false, 3, 4);
        /// <summary>
        /// Set while the reset confirmation is open and cleared in OnResetComplete after disposal.
        /// </summary>
        private PottyConfirmDialogController resetDialogController;
		/// <summary>
		/// Kept as a field so OnScannerPopupComplete can read Result and ScannerRewardType before
		/// disposing the popup.
		/// </summary>
		private ScannerSuccessPopupController _scanPopupController;
		
        /// <summary>
        /// Caches every clip the screen plays, each keyed by its own name under a BGM, SFX or VOICE
        /// group; OnViewOutStarted unloads the same list.
        /// </summary>
        public PottyChartController()
            : base("PottyChartUI", 1, true)
        {
            AudioController.instance.CacheAudioClip(AudioClips.MUSIC_POTTY, AudioClips.MUSIC_POTTY, "BGM");			
            AudioController.instance.CacheAudioClip(AudioClips.SFX_POTTY_Giraffe_Back1, AudioClips.SFX_POTTY_Giraffe_Back1, "SFX");			
            AudioController.instance.CacheAudioClip(AudioClips.SFX_POTTY_Giraffe_Back2, AudioClips.SFX_POTTY_Giraffe_Back2, "SFX");			
            AudioController.instance.CacheAudioClip(AudioClips.SFX_POTTY_Giraffe_Back3, AudioClips.SFX_POTTY_Giraffe_Back3, "SFX");			            
			AudioController.instance.CacheAudioClip(AudioClips.SFX_POTTY_Giraffe_Back4, AudioClips.SFX_POTTY_Giraffe_Back4, "SFX");			
			AudioController.instance.CacheAudioClip(AudioClips.SFX_POTTY_Giraffe_Move1, AudioClips.SFX_POTTY_Giraffe_Move1, "SFX");			
            AudioController.instance.CacheAudioClip(AudioClips.SFX_POTTY_Giraffe_Move2, AudioClips.SFX_POTTY_Giraffe_Move2, "SFX");			
            AudioController.instance.CacheAudioClip(AudioClips.SFX_POTTY_Giraffe_Move3, AudioClips.SFX_POTTY_Giraffe_Move3, "SFX");			            
			AudioController.instance.CacheAudioClip(AudioClips.SFX_POTTY_Giraffe_Move4, AudioClips.SFX_POTTY_Giraffe_Move4, "SFX");			
			AudioController.instance.CacheAudioClip(AudioClips.SFX_POTTY_Success, AudioClips.SFX_POTTY_Success, "SFX");			
			AudioController.instance.CacheAudioClip(AudioClips.SFX_POTTY_UIClick, AudioClips.SFX_POTTY_UIClick, "SFX");			
			AudioController.instance.CacheAudioClip(AudioClips.SFX_POTTY_DragSticker, AudioClips.SFX_POTTY_DragSticker, "SFX");			
			AudioController.instance.CacheAudioClip(AudioClips.SFX_POTTY_DropSticker, AudioClips.SFX_POTTY_DropSticker, "SFX");			
			AudioController.instance.CacheAudioClip(AudioClips.VO_POTTY_TRAINING_CHART, AudioClips.VO_POTTY_TRAINING_CHART, "VOICE");			
			AudioController.instance.CacheAudioClip(AudioClips.VO_GENERAL_AreYouSure, AudioClips.VO_GENERAL_AreYouSure, "VOICE");			
        }

        /// <summary>
        /// stickerReleased and stickerDragStarted are not subscribed here but in OnViewStarted,
        /// after the view has been initialized with its stickers.
        /// </summary>
        protected override void OnViewAdded()
        {
            _view.close += OnCloseClicked;
            _view.reset += OnResetClicked;
            _view.gridCellChanged += OnGridCellChanged;

            _view.stickerRemoved += OnStickerRemoved;
            _view.ConfettiPlayed += OnConfettiPlayed;
            _view.started += OnViewStarted;

            // Analytics: Start recording time
            Dictionary<string, string> eventParams = Analytics.CreateParamDictionary(string.Empty,string.Empty,string.Empty,string.Empty);
            // Starts a timed event (last argument true); OnCloseClicked ends it with
            // EndTimedEvent.
            FlurryAnalyticsManager.LogEvent(Analytics.POTTY_CHART_TIME, eventParams, true);
        }

		void StartMusic()
		{			
            AudioController.instance.Play(AudioClips.MUSIC_POTTY, "BGM", true);
		}
		
        private void OnViewStarted()
        {
            // StartMusic is handed to the voice clip's Play call, so the background music is
            // started from that callback rather than here.
            AudioController.instance.Play(AudioClips.VO_POTTY_TRAINING_CHART, "VOICE", StartMusic);
            // Unsubscribes itself, so the loading below runs once per subscription.
            _view.started -= OnViewStarted;
            UnlockableContentDataEntry[] unlockedStickers;
            UnlockableContentDataEntry[] inAppPurchasedStickers;
            _chartManager.GetUnlockedStickers(out unlockedStickers, out inAppPurchasedStickers);

            // Load the Assets
            var assets = new KeyValuePair<UnlockableContentDataEntry, UI2DSprite>[unlockedStickers.Length + inAppPurchasedStickers.Length];

            // Unlocked stickers live under Common/Chart/Stickers, while purchased ones use the
            // active license's name as the root folder.
            string path = FileHelper.PathCombine("Common", "Chart", "Stickers");
            for (int i = 0; i < unlockedStickers.Length; i++)
            {
                string contentPath = FileHelper.PathCombine(path, unlockedStickers[i].contentData.AssetPath);
                // Resources.Load returns null when no asset exists at the path, so a missing
                // sprite is stored as null rather than failing.
                UI2DSprite sprite = Resources.Load<UI2DSprite>(contentPath);
                assets[i] = new KeyValuePair<UnlockableContentDataEntry, UI2DSprite>(unlockedStickers[i], sprite);
            }

            ContentLicense activeLicense = AppManager.ActiveLicense;
            if (activeLicense != null)
            {
                path = FileHelper.PathCombine(activeLicense.Name, "Chart", "Stickers");
                for (int i = 0; i < inAppPurchasedStickers.Length; i++)
                {
                    string contentPath = FileHelper.PathCombine(path, inAppPurchasedStickers[i].contentData.AssetPath);
                    UI2DSprite sprite = Resources.Load<UI2DSprite>(contentPath);
                    assets[i + unlockedStickers.Length] = new KeyValuePair<UnlockableContentDataEntry, UI2DSprite>(inAppPurchasedStickers[i], sprite);
                }
            }

            ChartTaskEntry[] taskDatas = null;
            // Only page 0's tasks are loaded, and the same array is reused below to restore row
            // glows.
            _chartManager.GetTasksForPage(0, out taskDatas);
            _view.Initialize(taskDatas, assets);

            _view.stickerReleased += OnStickerReleased;
            _view.stickerDragStarted += OnStickerDragStarted;

            _view.UpdateChartProgress(_chartManager.GetChartCompletion(), false);

            // Check for previous completion
            for (int i = 0; i < taskDatas.Length; i++)
            {
                // Restores the glow for rows that were completed earlier but never received a
                // sticker, since the view starts without that state.
                if (taskDatas[i].IsComplete() && !taskDatas[i].HasSticker())
                {
                    _view.SetStickerGlowOnRow(taskDatas[i].Row, true);
                }
            }

            // One time hint
            if (!AppManager.Settings.HasSeenPottyChart)
            {
                // The hint is shown only while HasSeenPottyChart is false, and the flag is set
                // only in the complete handler, so the hint returns until it is dismissed.
                MessageDialogController dialogController = new MessageDialogController(string.Empty, "Complete a row on the Potty Chart\nand earn a reward!", false, true);
                dialogController.complete += () =>
                {
                    AppManager.SetHasSeenPottyChart(true, true);
                    dialogController.Dispose();
                };
            }
        }

        private void OnStickerDragStarted(ChartStickerItem stickerItem)
        {
            // Play drag sound
            AudioController.instance.Play(AudioClips.SFX_POTTY_DragSticker, "SFX");
        }

        /// <summary>
        /// The sticker is first cleared from whichever page 0 task already holds it, so moving it
        /// from row 1 to row 2 empties row 1 before setting row 2. A rowIndex of -1 means it was
        /// dropped outside any row, leaving it removed; otherwise a task entry is created if the
        /// row has none.
        /// </summary>
        private void OnStickerReleased(ChartStickerItem stickerItem, GameObject surface, int rowIndex)
        {
            ChartTaskEntry data;
            if (_chartManager.GetTaskBySticker(0, stickerItem.ContentId, out data))
            {
                data.Sticker = System.Guid.Empty;
                _chartManager.SetTaskOnPage(0, data);
            }

            if (rowIndex != -1)
            {
                AudioController.instance.Play(AudioClips.SFX_POTTY_DropSticker, "SFX");

                _view.SetStickerGlowOnRow(rowIndex, false);                

                if (!_chartManager.GetTaskOnPage(0, rowIndex, out data))
                {
                    data = new ChartTaskEntry(rowIndex);
                }

                data.Sticker = stickerItem.ContentId;
                _chartManager.SetTaskOnPage(0, data);
            }
        }

        /// <summary>
        /// Only the view changes here: when a sticker leaves a row whose task is complete, that row
        /// glows again to invite a new sticker.
        /// </summary>
        private void OnStickerRemoved(CarouselItem sticker, int row)
        {
            ChartTaskEntry data;
            if (_chartManager.GetTaskOnPage(0, row, out data) && _chartManager.IsTaskComplete(0, data.Row))
            {
                _view.SetStickerGlowOnRow(data.Row, true);
            }
        }

        /// <summary>
        /// Undoes every subscription made in OnViewAdded and OnViewStarted (started was already
        /// removed there) and unloads the clips cached by the constructor.
        /// </summary>
        protected override void OnViewOutStarted()
        {
            _view.stickerReleased -= OnStickerReleased;
            _view.stickerDragStarted -= OnStickerDragStarted;
            _view.close -= OnCloseClicked;
            _view.reset -= OnResetClicked;
            _view.gridCellChanged -= OnGridCellChanged;
            _view.stickerRemoved -= OnStickerRemoved;
            _view.ConfettiPlayed -= OnConfettiPlayed;

			AudioController.instance.UnloadCachedAudioClip(AudioClips.MUSIC_POTTY);			
			AudioController.instance.UnloadCachedAudioClip(AudioClips.SFX_POTTY_Giraffe_Back1);			
			AudioController.instance.UnloadCachedAudioClip(AudioClips.SFX_POTTY_Giraffe_Back2);			
			AudioController.instance.UnloadCachedAudioClip(AudioClips.SFX_POTTY_Giraffe_Back3);			
			AudioController.instance.UnloadCachedAudioClip(AudioClips.SFX_POTTY_Giraffe_Back4);			
			AudioController.instance.UnloadCachedAudioClip(AudioClips.SFX_POTTY_Giraffe_Move1);			
			AudioController.instance.UnloadCachedAudioClip(AudioClips.SFX_POTTY_Giraffe_Move2);			
			AudioController.instance.UnloadCachedAudioClip(AudioClips.SFX_POTTY_Giraffe_Move3);			
			AudioController.instance.UnloadCachedAudioClip(AudioClips.SFX_POTTY_Giraffe_Move4);			
			AudioController.instance.UnloadCachedAudioClip(AudioClips.SFX_POTTY_Success);			
			AudioController.instance.UnloadCachedAudioClip(AudioClips.SFX_POTTY_UIClick);			
			AudioController.instance.UnloadCachedAudioClip(AudioClips.SFX_POTTY_DragSticker);			
			AudioController.instance.UnloadCachedAudioClip(AudioClips.SFX_POTTY_DropSticker);			
			AudioController.instance.UnloadCachedAudioClip(AudioClips.VO_POTTY_TRAINING_CHART);			
			AudioController.instance.UnloadCachedAudioClip(AudioClips.VO_GENERAL_AreYouSure);						
        }

        /// <summary>
        /// The data is updated first so the completion queries below see the new cell value. Glow
        /// changes only for rows without a sticker: on when the row is complete, off when it is
        /// not.
        /// </summary>
        private void OnGridCellChanged(int row, int column, bool value)
        {
            AudioController.instance.Play(AudioClips.SFX_POTTY_UIClick, "SFX");

            // Update the Data
            UpdateChartData(row, column, value);
            bool hasSticker = _chartManager.TaskHasSticker(0, row);
            float chartCompletion = _chartManager.GetChartCompletion();

            // Update UI
            if (_chartManager.IsTaskComplete(0, row))
            {
                if (!hasSticker)
                {
                    _view.SetStickerGlowOnRow(row, true);
                }

                // Show reward, unless the whole chart is complete
                if (chartCompletion < 1.0f)
                {
                    ShowRewardPopup();
                }
            }
            else if (!hasSticker)
            {
                _view.SetStickerGlowOnRow(row, false);
            }

            // Chart Completion Moves Giraffe
            _view.UpdateChartProgress(chartCompletion, true);

            // Also play the giraffe sound
            PlayGiraffeSound(row, value);

            // Analytics
            string slot = string.Empty;
            // Columns 0 to 3 map to fixed analytics labels; any other column is logged with a
            // fallback label.
            switch(column)
            {
                case 0: slot = "toilet"; break;
                case 1: slot = "wipe"; break;
                case 2: slot = "flush"; break;
                case 3: slot = "wash"; break;
                default: slot = "weird: no match"; break;
            }
            Dictionary<string, string> eventParams = Analytics.CreateParamDictionary(slot, row.ToString(), string.Empty, string.Empty);
            FlurryAnalyticsManager.LogEvent(Analytics.POTTY_CHART_BOX_SELECTED, eventParams, false);
        }

        private void OnConfettiPlayed()
        {
            ShowRewardPopup();
        }

        private void ShowRewardPopup()
        {
            // Capped at 10 scanned items a day; from then on the popup is replaced by a
            // come-back-tomorrow message. With nothing left to unlock, the scanner's
            // everything-unlocked message is shown instead, whatever the count.
            bool hasRemainingUnlocks = Array.Exists(EnumUtils.GetValues<ActivityType>(), AppManager.DoesActivityHaveRemainingUnlocks);
            // hasRemainingUnlocks is true if any ActivityType still has unlocks. The comparison is
            // strict, so with a count of 10 and a cap of 10 the message branch is taken.
            if (hasRemainingUnlocks && AppManager.Settings.NumItemsScannedToday < AppManager.MAX_SCANS_PER_DAY)
            {
                // The reward type is picked at random and no content id is passed (Guid.Empty).
                _scanPopupController = new ScannerSuccessPopupController(AppManager.PickRandomRewardType(), System.Guid.Empty, "OK");
                _scanPopupController.complete += OnScannerPopupComplete;
            }
            else
            {
                // Both cases share the "Maximum Reached" title; only the body text depends on
                // hasRemainingUnlocks.
                MessageDialogController controller = new MessageDialogController("Maximum Reached", hasRemainingUnlocks ? "Come back tomorrow for more rewards." : "You have unlocked everything for now. Keep checking for more rewards!", false, false);
                controller.complete += () =>
                {
                    controller.Dispose();
                    controller = null;
                };
            }
        }

        /// <summary>
        /// The stage number comes from the row's checked count after the toggle. Checking the third
        /// box gives 3 and plays Move_Stage_3. Unchecking it gives 2, which the increment turns
        /// into 3 for Back_Stage_3, matching the stage being left. A count of 4 also logs the
        /// completed row with its 1-based number.
        /// </summary>
        private void PlayGiraffeSound(int rowIndex, bool active)
        {
            int completion = _chartManager.GetTaskCompletion(0, rowIndex);
            if (completion == 4)
            {
                // Analytics, do this before checking the row is not active, otherwise the analytics event would never get called.
                // Analytics
                int rowNumber = rowIndex + 1;
                Dictionary<string, string> eventParams = Analytics.CreateParamDictionary(string.Empty, rowNumber.ToString(), string.Empty, string.Empty);
                FlurryAnalyticsManager.LogEvent(Analytics.POTTY_CHART_ROW_COMPLETED, eventParams, false);
            }

            if (!active)
            {
                completion++;
            }

            string path = active ? "Audio/SFX/PottyChart/Giraffe_Head_Move_Stage_" : "Audio/SFX/PottyChart/Giraffe_Head_Back_Stage_";
            path += completion.ToString();

            AudioController.instance.Play(path, "SFX");
        }

        /// <summary>
        /// Returns without any change when the row has no task entry, unlike OnStickerReleased,
        /// which creates one. A missing slot is created for the column, and the change is committed
        /// back through Set and SetTaskOnPage.
        /// </summary>
        private void UpdateChartData(int row, int column, bool value)
        {
            ChartTaskEntry task;
            if (!_chartManager.GetTaskOnPage(0, row, out task))
            {
                return;
            }

            ChartSlotEntry slot;
            if (!task.Get(column, out slot))
            {
                slot = new ChartSlotEntry(column, value);
            }

            slot.Completed = value;
            task.Set(slot);

            _chartManager.SetTaskOnPage(0, task);
        }

		/// <summary>
		/// Only a PLAY_NOW result with one of the four listed activity types produces a navigation
		/// result. Anything else leaves NONE, so the popup is disposed and the chart stays open
		/// without saving here.
		/// </summary>
		private void OnScannerPopupComplete()
		{
			_scanPopupController.complete -= OnScannerPopupComplete;
			
			PottyChartResult result = PottyChartResult.NONE;
			if (_scanPopupController.Result == (int)ScannerSuccessPopupController.ScanResult.PLAY_NOW)
			{
				switch (_scanPopupController.ScannerRewardType)
				{
				case ActivityType.PhotoScene:
					result = PottyChartResult.GOTO_PHOTO_SCENE;
					break;
				case ActivityType.MusicGame:
					result = PottyChartResult.GOTO_MUSIC_ACTIVITY;
					break;
				case ActivityType.StickerBook:
					result = PottyChartResult.GOTO_STICKER_ACTIVITY;
					break;
				case ActivityType.Puzzle:
					result = PottyChartResult.GOTO_PUZZLE_ACTIVITY;
					break;
				}
			}
			
			_scanPopupController.Dispose();
			_scanPopupController = null;

			if (result != PottyChartResult.NONE)
			{
				// Saves before TriggerComplete because the screen is left for the chosen activity.
				_chartManager.Save();				
                TriggerComplete((int)result);
			}

		}
	
        /// <summary>
        /// Saves the chart, ends the timed event started in OnViewAdded, logs the exit and
        /// completes with CLOSE.
        /// </summary>
        private void OnCloseClicked()
        {
			PlayUIButtonClickSound();
			
            AudioController.instance.UnloadCachedAudioClip(AudioClips.VO_GENERAL_AreYouSure);						
            _chartManager.Save();

            // Analytics
            Dictionary<string, string> eventParams = Analytics.CreateParamDictionary(string.Empty,string.Empty,string.Empty,string.Empty);
            FlurryAnalyticsManager.EndTimedEvent(Analytics.POTTY_CHART_TIME, eventParams);
            FlurryAnalyticsManager.LogEvent(Analytics.POTTY_CHART_EXITED, eventParams, false);

            TriggerComplete((int)PottyChartResult.CLOSE);
        }

        /// <summary>
        /// Opens the confirmation dialog; its answer is handled in OnResetComplete.
        /// </summary>
        private void OnResetClicked()
        {
			PlayUIButtonClickSound();
			AudioController.instance.Play(AudioClips.VO_GENERAL_AreYouSure, "VOICE");
            resetDialogController = new PottyConfirmDialogController();
            resetDialogController.complete += OnResetComplete;
        }

        /// <summary>
        /// Only CONFIRM resets, but the dialog is unsubscribed and disposed whichever button closed
        /// it.
        /// </summary>
        private void OnResetComplete()
        {
            if (resetDialogController.Result == (int)PottyConfirmDialogController.PottyConfirmDialogResult.CONFIRM) 
            {
                Reset();
            }            

            resetDialogController.complete -= OnResetComplete;
            resetDialogController.Dispose();
            resetDialogController = null;
        }

        /// <summary>
        /// The refresh count is read and incremented for analytics. The page 0 data is cleared
        /// before the view, and nothing is saved here; saving happens on close or on reward
        /// navigation.
        /// </summary>
        private void Reset()
        {
            // Analytics
            int refreshCount = Analytics.GetDataAndIncrement(Analytics.DATA_POTTY_CHART_REFRESH_NUM);
            Dictionary<string, string> eventParams = Analytics.CreateParamDictionary(string.Empty,refreshCount.ToString(),string.Empty,string.Empty);
            FlurryAnalyticsManager.LogEvent(Analytics.POTTY_CHART_REFRESHED, eventParams, false);

            // Reset the Data
            _chartManager.ResetAllTasksOnPage(0);

            // Reset the Chart UI
            _view.Reset();
        }
    }
}
