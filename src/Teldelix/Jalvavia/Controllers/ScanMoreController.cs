/*
 * Drives the scan-more popup, which plays a voice prompt when shown. Its scan button completes
 * with SCAN only if some activity type still has unlocks left and today's scan limit isn't
 * reached; otherwise it shows a message dialog and completes with BACK, the same result the close
 * button gives.
 */
using Teldelix.Jalvavia.Audio;
using Teldelix.Jalvavia.Defines;
using Teldelix.Jalvavia.Managers;
using Teldelix.Jalvavia.Scenes;
using Teldelix.Jalvavia.UI;
using Teldelix.Core.Utilities;

using System.Collections.Generic;

namespace Teldelix.Jalvavia.Controllers
{
	public class ScanMoreController : Controller<ScanMorePopup>
	{
		/// <summary>
		/// The voice clip cached here is played in OnViewAdded and unloaded in OnViewOutStarted.
		/// </summary>
		public ScanMoreController () : base ("ScanMorePopup", (int)GameDefines.ViewDepths.POPUPS, true)
		{
			AudioController.instance.CacheAudioClip (AudioClips.VO_PRODUCT_SCAN_UI_ScanThese, AudioClips.VO_PRODUCT_SCAN_UI_ScanThese, "VOICE");
		}

		public enum ScanMoreResult
		{
			BACK,
			SCAN
		};

		protected override void OnViewAdded ()
		{
			AudioController.instance.Play (AudioClips.VO_PRODUCT_SCAN_UI_ScanThese, "VOICE", false);

			_view.close += OnCloseClicked;
			_view.scan += OnScanClicked;

			var arguments = Analytics.CreateParamDictionary(AppManager.ActiveLicense.Name);
			FlurryAnalyticsManager.LogEvent(Analytics.GET_MORE_SELECTED, arguments);
		}
		
		protected override void OnViewOutStarted ()
		{
			_view.close -= OnCloseClicked;
			_view.scan -= OnScanClicked;
			AudioController.instance.UnloadCachedAudioClip (AudioClips.VO_PRODUCT_SCAN_UI_ScanThese);
		}

		void OnCloseClicked ()
		{
			PlayUIButtonClickSound ();
			TriggerComplete ((int)ScanMoreResult.BACK);
		}

		void OnScanClicked ()
		{
			PlayUIButtonClickSound ();


            // Stops at the first activity type with unlocks left; if none has any, scanning can't
            // unlock anything.
            IList<ActivityType> activityTypes = EnumUtils.GetValues<ActivityType>();
            bool canScanProduct = false;

            foreach (ActivityType activityType in activityTypes)
            {
                if (AppManager.DoesActivityHaveRemainingUnlocks(activityType) == true)
                {
                    canScanProduct = true;
                    break;
                }
            }

			// The unlock check runs before the daily limit, so with nothing left to unlock the
			// limit message never shows.
			if (canScanProduct == false) 
			{
				new MessageDialogController("Maximum Reached", "You have unlocked everything for now. Keep checking for more rewards!", false, false);
				TriggerComplete ((int)ScanMoreResult.BACK);

            }
            else if (AppManager.HasReachedScanLimitToday() == true)
            {
				new MessageDialogController ("Maximum Reached", "Come back tomorrow and scan more.", false, false);
				TriggerComplete ((int)ScanMoreResult.BACK);
			}
			else
			{
				// Reads and increments a stored launch counter, which is sent as this scan's
				// analytics parameter.
				int scanID = Analytics.GetDataAndIncrement(Analytics.DATA_PRODUCT_SCAN_LAUNCH_NUM);
				var arguments = Analytics.CreateParamDictionary(string.Empty, scanID.ToString());
				FlurryAnalyticsManager.LogEvent(Analytics.PRODUCT_SCAN_SELECTED, arguments);
				TriggerComplete ((int)ScanMoreResult.SCAN);
			}
		}
	}
}
