/*
 * Runs the editable daily chart screen. The constructor caches the screen's audio; OnViewAdded
 * wires the view's events, and OnViewOutStarted unwires them and unloads the clips. Chart data is
 * read and written only on page 0, through one ChartManager. The view reports cell toggles,
 * sticker drags and text edits, and the controller stores them in task entries, then sends
 * progress, sticker glow and sounds back to the view. A completed row can open a reward popup
 * whose choice ends the screen with a DailyChartResult, while Close saves and ends it with CLOSE.
 */
using Teldelix.Core;
using Teldelix.Core.IO;
using Teldelix.Core.Utilities;
using Teldelix.Jalvavia.Audio;
using Teldelix.Jalvavia.Data;
using Teldelix.Jalvavia.Defines;
using Teldelix.Jalvavia.Managers;
using Teldelix.Jalvavia.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using AudioChannels = Teldelix.Jalvavia.Defines.CustomAudioBuses;



namespace Teldelix.Jalvavia.Controllers
{
	public class DailyChartController : Controller<DailyChartView>
	{
		/// <summary>
		/// Values passed as ints to TriggerComplete. The GOTO values come only from a PLAY_NOW
		/// choice in the reward popup, CLOSE comes only from the close button, and NONE is never
		/// sent.
		/// </summary>
		public enum DailyChartResult
		{
			NONE,
			GOTO_PHOTO_SCENE,
			GOTO_MUSIC_ACTIVITY,
			GOTO_STICKER_ACTIVITY,
			GOTO_PUZZLE_ACTIVITY,
			CLOSE
		}

		/// <summary>
		/// The only store of chart state for this screen. This controller calls Save only on close
		/// and just before leaving for a reward activity.
		/// </summary>
		private ChartManager _chartManager = new ChartManager(GameDefines.ChartNames.DAILY_CHART, false, 4, 7);

		/// <summary>
		/// Set while the reset confirmation is open, and set back to null in OnResetComplete once
		/// its result is handled.
		/// </summary>
		private PottyConfirmDialogController _resetDialogController;
		/// <summary>
		/// Set while the reward popup is open. OnScannerPopupComplete reads its result and reward
		/// type before it disposes of it.
		/// </summary>
		private ScannerSuccessPopupController _scanPopupController;

		/// <summary>
		/// Each clip cached here is unloaded in OnViewOutStarted, so a clip added here needs a
		/// matching UnloadCachedAudioClip there.
		/// </summary>
		public DailyChartController() : base("DailyChartUI", 1) {
			AudioController.instance.CacheAudioClip(AudioClips.MUSIC_POTTY, AudioClips.MUSIC_POTTY, AudioChannels.BGM);
			AudioController.instance.CacheAudioClip(AudioClips.SFX_DAILY_Chart_Complete, AudioClips.SFX_DAILY_Chart_Complete, AudioChannels.SFX);
			AudioController.instance.CacheAudioClip(AudioClips.SFX_DAILY_Penguin_Appear, AudioClips.SFX_DAILY_Penguin_Appear, AudioChannels.SFX);
			AudioController.instance.CacheAudioClip(AudioClips.SFX_DAILY_Penguin_Disappear, AudioClips.SFX_DAILY_Penguin_Disappear, AudioChannels.SFX);
			AudioController.instance.CacheAudioClip(AudioClips.SFX_DAILY_Chart_Progress, AudioClips.SFX_DAILY_Chart_Progress, AudioChannels.SFX);
			AudioController.instance.CacheAudioClip(AudioClips.SFX_DAILY_Reward_Popup, AudioClips.SFX_DAILY_Reward_Popup, AudioChannels.SFX);
			AudioController.instance.CacheAudioClip(AudioClips.SFX_DAILY_Chart_Regress, AudioClips.SFX_DAILY_Chart_Regress, AudioChannels.SFX);
			AudioController.instance.CacheAudioClip(AudioClips.SFX_POTTY_UIClick, AudioClips.SFX_POTTY_UIClick, AudioChannels.SFX);
			AudioController.instance.CacheAudioClip(AudioClips.SFX_POTTY_DragSticker, AudioClips.SFX_POTTY_DragSticker, AudioChannels.SFX);
			AudioController.instance.CacheAudioClip(AudioClips.SFX_POTTY_DropSticker, AudioClips.SFX_POTTY_DropSticker, AudioChannels.SFX);
			AudioController.instance.CacheAudioClip(AudioClips.VO_CUSTOM_CHART, AudioClips.VO_CUSTOM_CHART, AudioChannels.VOICE);
			AudioController.instance.CacheAudioClip(AudioClips.VO_GENERAL_AreYouSure, AudioClips.VO_GENERAL_AreYouSure, AudioChannels.VOICE);
		}
		
		protected override void OnViewAdded() {
			// Each handler is subscribed with a new delegate. The matching -= in OnViewOutStarted
			// still removes it, because delegates for the same method on the same instance compare
			// equal.
			_view.Close += new System.Action(OnCloseClicked);
			_view.Reset += new System.Action(OnResetClicked);
			_view.GridCellChanged += new System.Action<int, int, bool>(OnGridCellChanged);
			_view.stickerReleased += new System.Action<CarouselItem, GameObject, int>(OnStickerReleased);
			_view.stickerDragStarted += new System.Action<CarouselItem>(OnStickerDragStarted);
			_view.stickerRemoved += new System.Action<CarouselItem, int>(OnStickerRemoved);
			_view.animationChanged += new Action<DAILY_CHART_PROGRESS, int>(OnAnimationChanged);
			_view.TitleTextChanged += new System.Action<string>(OnTitleTextChanged);
			_view.TaskTextChanged += new System.Action<string, int>(OnTaskTextChanged);
			_view.ViewStarted += new System.Action(OnViewStarted);
			_view.completedAnimationPlayed += new System.Action(OnConfettiAnimationPlayed);

            // Hides the input field that Unity shows above the on-screen keyboard while title and
            // task text are edited.
            TouchScreenKeyboard.hideInput = true;
			// FLURRY
			Dictionary<string, string> paramaters = Analytics.CreateParamDictionary(string.Empty, string.Empty, string.Empty, string.Empty);
            // Starts a timed event (the true argument), which OnCloseClicked ends. Leaving through
            // a reward choice does not end it in this controller.
            FlurryAnalyticsManager.LogEvent(Analytics.CUSTOM_CHART_TIME, paramaters, true);
        }

        /// <summary>
        /// Fills the view with chart data before the voice-over plays. StartMusic is passed as the
        /// voice clip's callback, so the looping music follows the voice line.
        /// </summary>
        private void OnViewStarted() {
			InitializeChart();

            AudioController.instance.Play(AudioClips.VO_CUSTOM_CHART, AudioChannels.VOICE, StartMusic);
        }

		private void StartMusic()
		{
			AudioController.instance.Play(AudioClips.MUSIC_POTTY, AudioChannels.BGM, true);
		}

		/// <summary>
		/// Must stay in step with OnViewAdded and the constructor: each subscription is removed
		/// here and each cached clip is unloaded.
		/// </summary>
		protected override void OnViewOutStarted() {
			_view.Close -= new System.Action(OnCloseClicked);
			_view.Reset -= new System.Action(OnResetClicked);
			_view.GridCellChanged -= new System.Action<int, int, bool>(OnGridCellChanged);
			_view.stickerReleased -= new System.Action<CarouselItem, GameObject, int>(OnStickerReleased);
			_view.stickerDragStarted -= new System.Action<CarouselItem>(OnStickerDragStarted);
			_view.stickerRemoved -= new System.Action<CarouselItem, int>(OnStickerRemoved);
			_view.animationChanged -= new Action<DAILY_CHART_PROGRESS, int>(OnAnimationChanged);
			_view.TitleTextChanged -= new System.Action<string>(OnTitleTextChanged);
			_view.TaskTextChanged -= new System.Action<string, int>(OnTaskTextChanged);
			_view.ViewStarted -= new System.Action(OnViewStarted);
			_view.completedAnimationPlayed -= new System.Action(OnConfettiAnimationPlayed);

			AudioController.instance.UnloadCachedAudioClip(AudioClips.MUSIC_POTTY);
			AudioController.instance.UnloadCachedAudioClip(AudioClips.SFX_DAILY_Chart_Complete);
			AudioController.instance.UnloadCachedAudioClip(AudioClips.SFX_DAILY_Penguin_Appear);
			AudioController.instance.UnloadCachedAudioClip(AudioClips.SFX_DAILY_Penguin_Disappear);
			AudioController.instance.UnloadCachedAudioClip(AudioClips.SFX_DAILY_Chart_Progress);
			AudioController.instance.UnloadCachedAudioClip(AudioClips.SFX_DAILY_Reward_Popup);
			AudioController.instance.UnloadCachedAudioClip(AudioClips.SFX_DAILY_Chart_Regress);
			AudioController.instance.UnloadCachedAudioClip(AudioClips.SFX_POTTY_UIClick);
			AudioController.instance.UnloadCachedAudioClip(AudioClips.SFX_POTTY_DragSticker);
			AudioController.instance.UnloadCachedAudioClip(AudioClips.SFX_POTTY_DropSticker);
			AudioController.instance.UnloadCachedAudioClip(AudioClips.VO_GENERAL_AreYouSure);	
			AudioController.instance.UnloadCachedAudioClip(AudioClips.VO_POTTY_TRAINING_CHART);
			AudioController.instance.UnloadCachedAudioClip(AudioClips.VO_CUSTOM_CHART);
		}

		// Event Listeners

		private void OnCloseClicked() {
			// Persists chart edits before CLOSE hands control away from this screen.
			_chartManager.Save();

			// FLURRY
			Dictionary<string, string> paramaters = Analytics.CreateParamDictionary(string.Empty, string.Empty, string.Empty, string.Empty);
            // Ends the timer started in OnViewAdded, then logs the exit with the same empty
            // parameters.
            FlurryAnalyticsManager.EndTimedEvent(Analytics.CUSTOM_CHART_TIME, paramaters);
            FlurryAnalyticsManager.LogEvent(Analytics.CUSTOM_CHART_EXITED, paramaters, false);

            TriggerComplete((int)DailyChartResult.CLOSE);
		}

		private void OnResetClicked() {
            // The reset runs later, and only if OnResetComplete finds that the dialog returned
            // CONFIRM.
            AudioController.instance.Play(AudioClips.VO_GENERAL_AreYouSure, AudioChannels.VOICE, false);

            _resetDialogController = new PottyConfirmDialogController();
			_resetDialogController.complete += new System.Action(OnResetComplete);
		}

        private void OnResetComplete() {
            if (_resetDialogController.Result == (int)PottyConfirmDialogController.PottyConfirmDialogResult.CONFIRM) {
				Reset();
			}

			// The dialog is unsubscribed, disposed and cleared whether or not it was confirmed, so
			// the next reset press builds a new one.
			_resetDialogController.complete -= new System.Action(OnResetComplete);
			_resetDialogController.Dispose();
			_resetDialogController = null;			
        }

		private void Reset() {
            // Reads and increments the refresh counter, so the logged value is the running count
            // of resets.
            int refresh = Analytics.GetDataAndIncrement(Analytics.DATA_CUSTOM_CHART_REFRESH_NUM);
			Dictionary<string, string> paramaters = Analytics.CreateParamDictionary(string.Empty, refresh.ToString(), string.Empty, string.Empty);
			FlurryAnalyticsManager.LogEvent(Analytics.CUSTOM_CHART_REFRESHED, paramaters, false);

			// Clears the data first, then resets the view's grid, stickers and animation. The loop
			// turns off glow on every row, since no row is complete after a reset.
			_chartManager.ResetAllTasksOnPage(0);

			_view.ResetChart();
			_view.ReturnAllStickersToCarousel();
			_view.ResetAnimation();
			int totalCount = _chartManager.GetTaskCountForPage(0);
			for (int row = 0; row < totalCount; row++) {
				_view.EnableStickerGlow(row, false);
			}
        }

		private void OnGridCellChanged(int row, int column, bool value)
		{
			// Acts only when UpdateChartData reports a real change, so an event that repeats a
			// cell's current value plays no click and logs nothing.
			if (UpdateChartData(row, column, value))
			{
				AudioController.instance.Play(AudioClips.SFX_POTTY_UIClick, AudioChannels.SFX, false);
				int logColumn = column + 1; // Log uses 1 based indexing
				int logRow = row + 1; // Log uses 1 based indexing
				Dictionary<string, string> paramaters = Analytics.CreateParamDictionary(logColumn.ToString(), logRow.ToString(), string.Empty, string.Empty);
				FlurryAnalyticsManager.LogEvent(Analytics.CUSTOM_CHART_BOX_SELECTED, paramaters, false);

				float completion = _chartManager.GetChartCompletion();
				// Completion is recomputed over the whole chart after each change, and the true
				// argument animates the view's progress.
				_view.UpdateChartProgress(completion, true);

				// Runs when the changed cell leaves its row complete. Such a row glows until a
				// sticker sits on it, and a row that already has a sticker stays unlit.
				if (_chartManager.IsTaskComplete(0, row))
				{
					if (!_chartManager.TaskHasSticker(0, row)) {
						_view.EnableStickerGlow(row, true);
					}
					else {
						_view.EnableStickerGlow(row, false);
					}

					// At full completion no popup opens from this method; only the completed event
					// is logged, and the popup is left to OnConfettiAnimationPlayed. The logged
					// count reads the launch counter without incrementing it. Below full
					// completion, each completed row opens the popup at once.
					if (completion >= 1.0F)
					{
						int logCompleted = Analytics.GetData(Analytics.DATA_CUSTOM_CHART_LAUNCH_NUM);
						Dictionary<string, string> paramaters2 = Analytics.CreateParamDictionary(string.Empty, logCompleted.ToString(), string.Empty, string.Empty);
						FlurryAnalyticsManager.LogEvent(Analytics.CUSTOM_CHART_COMPLETED, paramaters2, false);
					}
					else
					{
						ShowRewardPopup();
					}

					// FLURRY
					int logRowComplete = row + 1; // Log uses 1 based indexing
                    Dictionary<string, string> paramaters3 = Analytics.CreateParamDictionary(string.Empty, logRowComplete.ToString(), string.Empty, string.Empty);
					FlurryAnalyticsManager.LogEvent(Analytics.CUSTOM_CHART_ROW_COMPLETED, paramaters3, false);
					// END FLURRY
				}
			}
		}

		private void OnConfettiAnimationPlayed() {
			// just show reward popup for now, potentially wait for other animations
			ShowRewardPopup();
		}

		private void ShowRewardPopup() {
			// Daily cap: at 10 or more scanned items today the reward popup is replaced by a "come
			// back tomorrow" message. With nothing left to unlock, the scanner's everything-unlocked
			// message is shown instead, whatever the count.
			bool hasRemainingUnlocks = Array.Exists(EnumUtils.GetValues<ActivityType>(), AppManager.DoesActivityHaveRemainingUnlocks);
			if (hasRemainingUnlocks && AppManager.Settings.NumItemsScannedToday < AppManager.MAX_SCANS_PER_DAY) {
				// The reward type is picked at random. OnScannerPopupComplete handles the result
				// when the popup completes.
				_scanPopupController = new ScannerSuccessPopupController(AppManager.PickRandomRewardType(), Guid.Empty, "OK");
				_scanPopupController.complete += new System.Action(OnScannerPopupComplete);
			} else {
				var messageController = new MessageDialogController("Maximum Reached", hasRemainingUnlocks ? "Come back tomorrow for more rewards." : "You have unlocked everything for now. Keep checking for more rewards!", false);
				// This dialog only disposes of itself when it completes. It returns no result and
				// does not end the chart screen.
				messageController.complete += delegate() {
					messageController.Dispose();
					messageController = null;
				};
			}
		}

		private void OnAnimationChanged(DAILY_CHART_PROGRESS progress, int delta) {
			// The sign of delta picks the direction. Examples: delta 1 at STAGE_2 plays the
			// progress sound; delta -1 at NO_PROGRESS plays the penguin disappear sound; delta 0
			// takes the else branch, where COMPLETE plays nothing.
			if (delta > 0) {
				switch (progress) {
				case DAILY_CHART_PROGRESS.STAGE_1:
					AudioController.instance.Play(AudioClips.SFX_DAILY_Penguin_Appear, AudioChannels.SFX, false);
					break;
				case DAILY_CHART_PROGRESS.COMPLETE:
					AudioController.instance.Play(AudioClips.SFX_DAILY_Chart_Complete, AudioChannels.SFX, false);
					break;
				default:
					AudioController.instance.Play(AudioClips.SFX_DAILY_Chart_Progress, AudioChannels.SFX, false);
					break;
				}
			} else {
				switch (progress) {
				case DAILY_CHART_PROGRESS.NO_PROGRESS:
					AudioController.instance.Play(AudioClips.SFX_DAILY_Penguin_Disappear, AudioChannels.SFX, false);
					break;
				case DAILY_CHART_PROGRESS.STAGE_1:
				case DAILY_CHART_PROGRESS.STAGE_2:
				case DAILY_CHART_PROGRESS.STAGE_3:
					AudioController.instance.Play(AudioClips.SFX_DAILY_Chart_Regress, AudioChannels.SFX, false);
					break;
				default:
					break;
				}
			}
		}

		private void OnScannerPopupComplete() {
			// Unsubscribes first, then maps a PLAY_NOW choice to its activity result. Any other
			// choice, or an ActivityType with no case, leaves NONE, and the chart stays open.
			_scanPopupController.complete -= new System.Action(OnScannerPopupComplete);

			DailyChartResult result = DailyChartResult.NONE;
			if (_scanPopupController.Result == (int)ScannerSuccessPopupController.ScanResult.PLAY_NOW) {
				switch (_scanPopupController.ScannerRewardType) {
				case ActivityType.PhotoScene:
					result = DailyChartResult.GOTO_PHOTO_SCENE;
					break;
				case ActivityType.MusicGame:
					result = DailyChartResult.GOTO_MUSIC_ACTIVITY;
					break;
				case ActivityType.StickerBook:
					result = DailyChartResult.GOTO_STICKER_ACTIVITY;
					break;
				case ActivityType.Puzzle:
					result = DailyChartResult.GOTO_PUZZLE_ACTIVITY;
					break;
				default:
					break;
				}
			}

			_scanPopupController.Dispose();
			_scanPopupController = null;

			// Saves only when leaving for an activity. If the player stays, nothing is saved here.
			if (result != DailyChartResult.NONE) {
				_chartManager.Save();
				TriggerComplete((int)result);
			}
		}

        private void OnTitleTextChanged(string newTitle) {
			// Written straight into page 0 on every change event from the view.
			_chartManager.SetTitleOnPage(0, newTitle);
        }

		private void OnTaskTextChanged(string newText, int row) {
			ChartTaskEntry chartData;
			// Text for a row with no stored task is dropped, because only an existing entry is
			// renamed.
			if (_chartManager.GetTaskOnPage(0, row, out chartData)) {
				chartData.Name = newText;
				_chartManager.SetTaskOnPage(0, chartData);
			}
		}

		// Return false if data is unchanged
		private bool UpdateChartData(int row, int column, bool value) {
			// Ends up true when the slot is new or when its Completed flag flips. Example: a
			// stored slot with Completed true and value true returns false, and value false
			// returns true.
			bool changed = false;

			ChartTaskEntry chartData;
			if (_chartManager.GetTaskOnPage(0, row, out chartData) == false) {
				return false;
			}

			ChartSlotEntry entry;
			if (chartData.Get(column, out entry) == false) {
				// A missing slot is created with the requested value and counts as a change, even
				// when value is false.
				entry = new ChartSlotEntry(column, value);
				changed = true;
			}

			if (changed == false && entry.Completed == value) {
				changed = false;
			} else {
				changed = true;
			}

			entry.Completed = value;

			// The slot and task are stored back even when nothing changed. Only the return value
			// tells the caller whether to react.
			chartData.Set(entry);
			_chartManager.SetTaskOnPage(0, chartData);

			return changed;
		}
				
		private void OnStickerReleased(CarouselItem sticker, GameObject surface, int rowIndex) {
			ChartTaskEntry chartData;

			// take the sticker from its old row, if it has one
			if (_chartManager.GetTaskBySticker(0, sticker.ContentId, out chartData)) {
				chartData.Sticker = Guid.Empty;
				_chartManager.SetTaskOnPage(0, chartData);
			}

			// A rowIndex of -1 means the sticker was dropped off the grid, so it only leaves its
			// old row. Any sticker already stored on the target row is overwritten.
			if (rowIndex != -1) {
				AudioController.instance.Play(AudioClips.SFX_POTTY_DropSticker, AudioChannels.SFX, false);
				// Glow goes off because the row now has a sticker.
				_view.EnableStickerGlow(rowIndex, false);

				ChartTaskEntry newTask;
				// A row with no stored task gets a new entry, so the sticker can still be placed.
				if (!_chartManager.GetTaskOnPage(0, rowIndex, out newTask)) {
					newTask = new ChartTaskEntry(rowIndex);
				}

				newTask.Sticker = sticker.ContentId;			

				_chartManager.SetTaskOnPage(0, newTask);

				// FLURRY
				int logRow = rowIndex + 1; // Log uses 1 based indexing
                Dictionary<string, string> paramaters = Analytics.CreateParamDictionary(string.Empty, logRow.ToString(), string.Empty, string.Empty);
				FlurryAnalyticsManager.LogEvent(Analytics.CUSTOM_CHART_STAR_PLACED, paramaters, false);
			}
		}

		private void OnStickerDragStarted(CarouselItem sticker) {
			AudioController.instance.Play(AudioClips.SFX_POTTY_DragSticker, AudioChannels.SFX, false);
		}

		private void OnStickerRemoved(CarouselItem sticker, int row) {
			ChartTaskEntry task;
			// Glow comes back only when the row's task exists and is complete, so a cleared,
			// incomplete row stays unlit.
			if (_chartManager.GetTaskOnPage(0, row, out task) && _chartManager.IsTaskComplete(0, task.Row)) {
				_view.EnableStickerGlow(task.Row, true);
			}
		}

		private void InitializeChart() {
			string title;
			// A missing or empty stored title leaves the view's own title unchanged.
			if (_chartManager.GetTitleOnPage(0, out title) && !string.IsNullOrEmpty(title)) {
				_view.SetTitleText(title);
			}

			UnlockableContentDataEntry[] free, bought;
			// If the sticker lookup fails, view.Initialize is skipped, but progress and glow below
			// still run.
			if (_chartManager.GetUnlockedStickers(out free, out bought))
			{
				// Free stickers fill the first free.Length slots and bought ones follow. For
				// example, 3 free and 2 bought fill indices 0 to 2, then 3 and 4.
				var stickers = new KeyValuePair<UnlockableContentDataEntry, UI2DSprite>[free.Length + bought.Length];
				var license = AppManager.ActiveLicense;

				// Free sprites load from a common Resources folder, and bought ones load from a
				// folder named after the active license. A missing asset leaves a null sprite in
				// its pair.
				string resourcePath = FileHelper.PathCombine("Common", "Chart", "Stickers");
				for (int i = 0; i < free.Length; i++)
				{
					string path = FileHelper.PathCombine(resourcePath, free[i].contentData.AssetPath);
					var sprite = Resources.Load(path, typeof(UI2DSprite)) as UI2DSprite;
					stickers[i] = new KeyValuePair<UnlockableContentDataEntry, UI2DSprite>(free[i], sprite);
				}

				if (bought.Length > 0)
				{
					resourcePath = FileHelper.PathCombine(license.Name, "Chart", "Stickers");
					for (int i = 0; i < bought.Length; i++)
					{
						string path = FileHelper.PathCombine(resourcePath, bought[i].contentData.AssetPath);
						var sprite = Resources.Load(path, typeof(UI2DSprite)) as UI2DSprite;
						stickers[i + free.Length] = new KeyValuePair<UnlockableContentDataEntry, UI2DSprite>(bought[i], sprite);
					}
				}

				ChartTaskEntry[] tasks = null;
				_chartManager.GetTasksForPage(0, out tasks);
				_view.Initialize(tasks, stickers);
			}

			// The false argument sets the initial progress without animation. Then each row glows
			// only when it is complete and has no sticker.
			_view.UpdateChartProgress(_chartManager.GetChartCompletion(), false);
			int totalCount = _chartManager.GetTaskCountForPage(0);
			for (int row = 0; row < totalCount; row++) {
				if (_chartManager.IsTaskComplete(0, row) && !_chartManager.TaskHasSticker(0, row)) {
					_view.EnableStickerGlow(row, true);
				} else {
					_view.EnableStickerGlow(row, false);
				}
			}

			// The seen flag is set only when this hint dialog completes.
			if (AppManager.Settings.HasSeenDailyChart == false) {
				var dialogController = new MessageDialogController(string.Empty, "Complete a row on the Chart\nand earn a reward!", false, true);
				dialogController.complete += delegate() {
					AppManager.SetHasSeenDailyChart(true, true);

					dialogController.Dispose();
				};
			}
		}
	}
}
