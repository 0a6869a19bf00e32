/*
 * Runs the camera product scanner: it starts the Vuforia object tracker and listens for scans, a
 * help button, a close button and a random-token button. Each outcome becomes either a follow-up
 * popup or a completion result from ScannerResult. A time-out countdown runs while the player
 * scans. Paths that open a popup stop the tracker, and paths that return to scanning reset and
 * restart the countdown and restart the tracker. While a success or update popup is open, the
 * ScanSuccess handler is unsubscribed, so further scans are ignored until scanning resumes. The
 * first visit plays a tutorial video and saves that it was seen.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Vuforia;

using Teldelix.Core;
using Teldelix.Core.Timing;

using Teldelix.Jalvavia.Audio;
using Teldelix.Jalvavia.Data;
using Teldelix.Jalvavia.Defines;
using Teldelix.Jalvavia.Managers;
using Teldelix.Jalvavia.UI;

namespace Teldelix.Jalvavia.Controllers
{
	public class ScannerController : Controller<ScannerView>
	{
		/// <summary>
		/// SCAN_FAILURE is the value that the scan-time analytics event is first logged with in
		/// OnViewAdded.
		/// </summary>
		public static string SCAN_SUCCESS		= "success";
		public static string SCAN_FAILURE		= "failure";

		public enum ScannerResult
		{
			/// <summary>
			/// Nothing was chosen after scanning - mostly occurs when the scanner results in an error.
			/// </summary>
			GOTO_MAIN_MENU = 0,
			
			/// <summary>
			/// User chose to play the Photo Scene.
			/// </summary>
			GOTO_PHOTO_SCENE = 1,
			
			/// <summary>
			/// User chose to navigate to the Music Game.
			/// </summary>
			GOTO_MUSIC_ACTIVITY = 2,

			/// <summary>
			/// User chose to navigate to the Sticker Activity
			/// </summary>
			GOTO_STICKER_ACTIVITY = 3,

			/// <summary>
			/// User chose to navigate to the Puzzle
			/// </summary>
			GOTO_PUZZLE_ACTIVITY = 4
		}

		/// <summary>
		/// Becomes true after the first scan that DetermineRewardType accepts and stays true for
		/// the life of the controller.
		/// </summary>
		public bool SuccessfullyScanned
		{
			get
			{
				return _successfullyScanned;
			}
		}

		/// <summary>
		/// Popup controllers are kept in fields so their complete handlers can read Result and
		/// unsubscribe.
		/// </summary>
		private ScannerErrorController		mScannerErrorController;
		private ScannerHelpPopupController 	mScannerHelpPopupController;
		private ScannerSuccessPopupController	mScannerSuccessPopupController;
		private ScannerTimeOutPopupController	mScannerTimeOutPopupController;
		private MessageDialogController		mMessageDialogController;
		private UpdateRequiredController	_updatePopup;

		private bool _successfullyScanned = false;
		/// <summary>
		/// Number of accepted scans in this visit. It is sent with the go-to-reward and scan-more
		/// analytics events.
		/// </summary>
		private int _rewardCount = 0;
		private ICountdownTimer		_timeOutTimer;

        public ScannerController() : base("ScannerViewUI", (int)GameDefines.ViewDepths.DEFAULT, true)
        {
			AudioController.instance.CacheAudioClip(AudioClips.VO_PRODUCT_SCANNER, AudioClips.VO_PRODUCT_SCANNER,"VOICE");
		}

		protected override void OnViewAdded ()
		{
			_view.ScanSuccess += HandleOnScanSuccessful;
			_view.ScannerInitializationErrorOccured += HandleScannerInitializationErrorOccured;

			_view.OnClose			+= HandleOnClose;
			_view.OnHelp			+= HandleOnHelp;
			_view.RandomTokenPressed += HandleRandomTokenPressed;

			// The voice prompt plays only once the tutorial has been seen. On the first visit the
			// video plays instead, and the flag is saved straight away, so the video does not play
			// automatically again.
			if(AppManager.Settings.HasViewedScanTutorial)
			{
				AudioController.instance.Play(AudioClips.VO_PRODUCT_SCANNER,"VOICE");
			}
			else
			{
				PlayScanTutorialVideo();
				AppManager.Settings.HasViewedScanTutorial = true;
				SaveManager.Save(AppManager.Settings);
			}
			
			// The time-out countdown has a length of 120. When it completes, HandleScannerTimeOut
			// opens the time-out popup.
			_timeOutTimer = TimerManager.CreateCountdownTimer(120d, true);
			_timeOutTimer.Completed += HandleScannerTimeOut;

			// The stored launch count is sent as the parameter of the scan-entered event.
			int launchCount = Analytics.GetData(Analytics.DATA_PRODUCT_SCAN_LAUNCH_NUM); 

			Dictionary<string,string> dict = Analytics.CreateParamDictionary(string.Empty,launchCount.ToString());
			FlurryAnalyticsManager.LogEvent(Analytics.PRODUCT_SCAN_ENTERED,dict);

			dict = Analytics.CreateParamDictionary(string.Empty,SCAN_FAILURE);
			FlurryAnalyticsManager.LogEvent(Analytics.PRODUCT_SCAN_TIME,dict,true);



		}

		protected override void OnViewOutStarted ()
		{
			_view.ScanSuccess -= HandleOnScanSuccessful;
			_view.ScannerInitializationErrorOccured -= HandleScannerInitializationErrorOccured;
		
			_view.OnClose					-= HandleOnClose;
			_view.OnHelp					-= HandleOnHelp;
			_view.RandomTokenPressed		-= HandleRandomTokenPressed;
		}

		/// <summary>
		/// The scene is left: no gate, scan or time-out reaches this scanner any more.
		/// </summary>
		protected override void OnDispose()
		{
			// Removing the parent gate handler here covers the case where the scanner is left
			// while the gate is still open.
			ParentGateManager.Complete -= OnParentGateComplete;
			_view.ScanSuccess -= HandleOnScanSuccessful;
			TimerManager.RemoveTimer(_timeOutTimer);
			TrackerStop();
			AudioController.instance.UnloadCachedAudioClip(AudioClips.VO_PRODUCT_SCANNER);
		}


		/// <summary>
		/// On time-out, the tracker is stopped while the time-out popup is up. The countdown is
		/// restarted only if the player chooses to scan again.
		/// </summary>
		private void HandleScannerTimeOut(ITimer timer)
		{
			mScannerTimeOutPopupController = new ScannerTimeOutPopupController();
			mScannerTimeOutPopupController.complete += HandleTimeOutPopupComplete;

			TrackerStop();

		}

		private void HandleTimeOutPopupComplete ()
		{

			// HOME_PRESSED leaves the scanner for the main menu. SCAN_PRESSED resets and restarts
			// the countdown and resumes tracking.
			switch((ScannerTimeOutPopupController.ScannerTimeOutResult)mScannerTimeOutPopupController.Result)
			{
			case ScannerTimeOutPopupController.ScannerTimeOutResult.HOME_PRESSED:
				TriggerComplete((int)ScannerResult.GOTO_MAIN_MENU);
				break;

			case ScannerTimeOutPopupController.ScannerTimeOutResult.SCAN_PRESSED:
				_timeOutTimer.Reset();
				_timeOutTimer.Start();

				TrackerStart();


				break;

			default:
				Debug.LogError("Not a valid result from ScannerTimeOutPopupController");
				break;
			}
		}

        /// <summary>
        /// Closing unloads the cached voice clip, stops the countdown and completes with
        /// GOTO_MAIN_MENU.
        /// </summary>
        private void HandleOnClose()
        {
			AudioController.instance.UnloadCachedAudioClip(AudioClips.VO_PRODUCT_SCANNER);
			_timeOutTimer.Stop();

			PlayUIButtonClickSound();
			TriggerComplete((int)ScannerResult.GOTO_MAIN_MENU);
        }

		/// <summary>
		/// Help pauses both the countdown and the tracker while the help popup is open.
		/// OnScanHelpPopupComplete resumes both.
		/// </summary>
		private void HandleOnHelp()
		{
			_timeOutTimer.Stop();

			PlayUIButtonClickSound();

			mScannerHelpPopupController = new ScannerHelpPopupController();
			mScannerHelpPopupController.complete += OnScanHelpPopupComplete;

			TrackerStop();
		}

		private void HandleRandomTokenPressed()
		{
			_timeOutTimer.Stop();

			// Unity's integer Random.Range excludes the upper bound, so this yields 1, 2 or 3.
			// That value goes down the same path as a real scan.
			int scanValue = UnityEngine.Random.Range(1,4);
			HandleOnScanSuccessful(scanValue);
		}



        /// <summary>
        /// An initialization error opens no popup and goes straight back to the main menu.
        /// </summary>
        private void HandleScannerInitializationErrorOccured()
        {
			_timeOutTimer.Stop();

			TriggerComplete((int)ScannerResult.GOTO_MAIN_MENU);
        }

		private void OnScanHelpPopupComplete()
		{ 
			// Whichever choice is made, the tracker and countdown resume afterwards. PLAY_VIDEO
			// plays the tutorial first.
			switch((ScannerHelpPopupController.ScannerHelpPopupResult)mScannerHelpPopupController.Result)
			{
			case ScannerHelpPopupController.ScannerHelpPopupResult.CLOSE:
				// Nothing really to do
				break;
				
			case ScannerHelpPopupController.ScannerHelpPopupResult.PLAY_VIDEO:
				PlayScanTutorialVideo();
				break;

			default:
				Debug.LogError("Not a valid result from ScannerHelpPopupController");
				break;
			}
			
			mScannerHelpPopupController.complete -= OnScanHelpPopupComplete;
			mScannerHelpPopupController = null;

			TrackerStart();

			_timeOutTimer.Reset();
			_timeOutTimer.Start();
		}

		/// <summary>
		/// unlockType is the scanned value, and DetermineRewardType maps it to an activity and a
		/// license. If it maps, the success popup opens; if not, the update-required popup opens.
		/// Unsubscribing ScanSuccess first means a second scan cannot open another popup. The
		/// handlers that resume scanning subscribe it again.
		/// </summary>
		private void HandleOnScanSuccessful(int unlockType)
		{

			_timeOutTimer.Stop();
			_view.ScanSuccess -= HandleOnScanSuccessful;
			ActivityType activityType;
			System.Guid licenseId;

			if(AppManager.DetermineRewardType(unlockType, out activityType, out licenseId))
			{
				_successfullyScanned = true;
				_rewardCount++;

				mScannerSuccessPopupController = new ScannerSuccessPopupController(activityType, licenseId);
				mScannerSuccessPopupController.complete += OnScannerSuccessPopupComplete;
			}
			else
			{
  				_updatePopup = new UpdateRequiredController();
				_updatePopup.complete += OnUpdateComplete;
			}

			TrackerStop();
		}

		private void OnScannerSuccessPopupComplete()
		{
			// The handler is removed before the result is acted on, because TriggerComplete may
			// end this controller.
			mScannerSuccessPopupController.complete -= OnScannerSuccessPopupComplete;
			
			switch((ScannerSuccessPopupController.ScanResult)mScannerSuccessPopupController.Result)
			{
			case ScannerSuccessPopupController.ScanResult.PLAY_NOW:
				Dictionary<string,string> dict = Analytics.CreateParamDictionary(string.Empty,_rewardCount.ToString());
				FlurryAnalyticsManager.LogEvent(Analytics.GO_TO_REWARD,dict);
				
				// Activity types that are not listed leave the result at GOTO_MAIN_MENU.
				ScannerResult controllerResult = ScannerResult.GOTO_MAIN_MENU;
				
				switch(mScannerSuccessPopupController.ScannerRewardType)
				{
				case ActivityType.PhotoScene:
					controllerResult = ScannerResult.GOTO_PHOTO_SCENE;
					break;
					
				case ActivityType.MusicGame:
					controllerResult = ScannerResult.GOTO_MUSIC_ACTIVITY;
					break;

				case ActivityType.StickerBook:
					controllerResult = ScannerResult.GOTO_STICKER_ACTIVITY;
					break;

				case ActivityType.Puzzle:
					controllerResult = ScannerResult.GOTO_PUZZLE_ACTIVITY;
					break;
				}
				
				TriggerComplete((int)controllerResult);
				
				break;
				
			case ScannerSuccessPopupController.ScanResult.SCAN_MORE:
				Dictionary<string,string> scanMoreParams = Analytics.CreateParamDictionary(string.Empty,_rewardCount.ToString());
				FlurryAnalyticsManager.LogEvent(Analytics.GO_SCAN_MORE,scanMoreParams);
				
				// Scanning more is allowed only if some activity still has unlocks left and
				// today's scan limit has not been reached. The everything-unlocked message is
				// checked first and wins if both apply.
				IList<ActivityType> values = Teldelix.Core.Utilities.EnumUtils.GetValues<ActivityType>();
				bool hasUnlocks = false;
				foreach(ActivityType anyActivity in values)
				{
					if(AppManager.DoesActivityHaveRemainingUnlocks(anyActivity))
					{
						hasUnlocks = true;
						break;
					}
				}
				
				if(!hasUnlocks)
				{
					mMessageDialogController = new MessageDialogController("Maximum Reached","You have unlocked everything for now. Keep checking for more rewards!",false,false);
					mMessageDialogController.complete += HandleMaximumReachedPopupComplete;
				}
				else if(AppManager.HasReachedScanLimitToday())
				{
					mMessageDialogController = new MessageDialogController("Maximum Reached","Come back tomorrow and scan more.",false,false);
					mMessageDialogController.complete += HandleMaximumReachedPopupComplete;
				}

				else
				{
					// Resumes scanning: the scan handler is subscribed again, the countdown
					// restarts and the tracker starts.
					_view.ScanSuccess += HandleOnScanSuccessful;
					_timeOutTimer.Reset();
					_timeOutTimer.Start();
					
					TrackerStart();
					
				}
				break;
			}
		}

		private void OnUpdateComplete()
		{
			_updatePopup.complete -= OnUpdateComplete;
			// UPDATE opens the parent gate and waits for its Complete event. BACK resumes scanning
			// at once.
			switch(_updatePopup.Result)
			{
				case (int)UpdateRequiredController.UpdateRequiredResult.UPDATE:
					ParentGateManager.Show(true);
					ParentGateManager.Complete += OnParentGateComplete;
					
					break;
				case (int)UpdateRequiredController.UpdateRequiredResult.BACK:
					TrackerStart();
					_view.ScanSuccess += HandleOnScanSuccessful;
					_timeOutTimer.Reset();
					_timeOutTimer.Start();
					break;
			}
			_updatePopup = null;
		}



		/// <summary>
		/// Scanning resumes whether or not the gate was passed. Only a passed gate opens the store
		/// listing through Application.OpenURL.
		/// </summary>
		void OnParentGateComplete(bool success)
		{
			TrackerStart();
			_view.ScanSuccess += HandleOnScanSuccessful;
			_timeOutTimer.Reset();
			_timeOutTimer.Start();
			
			ParentGateManager.Complete -= OnParentGateComplete;
			
			if(success)
			{
				Application.OpenURL("market://details?id=com.example.rewardsapp");		
			}
			
		}

		/// <summary>
		/// Either maximum-reached message closes the scanner and returns to the main menu.
		/// </summary>
		private void HandleMaximumReachedPopupComplete()
		{
			mMessageDialogController.complete -= HandleMaximumReachedPopupComplete;
			mMessageDialogController = null;

			TriggerComplete((int)ScannerResult.GOTO_MAIN_MENU);
		}

		/// <summary>
		/// Plays the bundled tutorial movie full screen on black. Any input cancels it, and the
		/// picture keeps its aspect ratio.
		/// </summary>
		private void PlayScanTutorialVideo()
		{
			Handheld.PlayFullScreenMovie("ScanDirections.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);
		}

		/// <summary>
		/// Both tracker helpers do nothing when Vuforia has no ObjectTracker.
		/// </summary>
		private void TrackerStart()
		{
			ObjectTracker tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
			if(tracker != null)
			{
				tracker.Start();
			}
		}

		private void TrackerStop()
		{
			ObjectTracker tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
			if(tracker != null)
			{
				tracker.Stop();
			}
		}
	}
}
