/*
 * Shows the scan-success popup for one activity. As soon as the view appears, it credits one token
 * to that activity and logs the unlock. The token goes to the given license, or to the global pool
 * when the license is Guid.Empty. The player then picks PLAY_NOW, which sets the active license
 * first, or SCAN_MORE. ScannerController reads Result and ScannerRewardType afterwards.
 */
using System.Collections.Generic;
using System.Linq;

using Teldelix.Jalvavia.UI;
using Teldelix.Jalvavia.Defines;
using Teldelix.Jalvavia.Managers;

namespace Teldelix.Jalvavia.Controllers
{
	public class ScannerSuccessPopupController : Controller<ScannerSuccessPopup>
	{
		private const string BASE_PATH		= "Content/General/UI/Textures/Generic/";
		
		public enum ScanResult
		{
			SCAN_MORE			= 0,
			PLAY_NOW			= 1
		}
		private System.Guid mLicenseID = System.Guid.Empty;
		private string mScanButtonText;
		
		private ActivityType mScannerRewardType;
		
		/// <summary>
		/// When scanButtonText is null or empty, the view's own scan-more label stays unchanged.
		/// </summary>
		public ScannerSuccessPopupController(ActivityType unlockType, System.Guid license, string scanButtonText = null) : base("ScanSuccessPopup",(int)GameDefines.ViewDepths.POPUPS,false)
		{
			mScannerRewardType = unlockType;
			mLicenseID = license;
			mScanButtonText = scanButtonText;
			
			AddView();
		}
		
		public ActivityType ScannerRewardType
		{
			get
			{
				return mScannerRewardType;
			}
		}
		
		protected override void OnViewAdded ()
		{
			_view.OnPlayNow 	+= HandleOnPlayNow;
			_view.OnScanMore	+= HandleOnScanMore;

			
			
			if(!string.IsNullOrEmpty(mScanButtonText))
			{
				_view.ScanMoreText = mScanButtonText;
			}
			
			// Reads the count, adds one and writes it back, so a count of 2 becomes 3.
			int tokenCount = AppManager.GetTokenCountForActivity(mLicenseID,mScannerRewardType);
			tokenCount++;
			AppManager.UpdateTokenCountForActivity(mLicenseID,mScannerRewardType,tokenCount,true,true);

			// Puzzle and any other unlisted type are logged as "Unhandled Activity Type".
			string activityName = "Unhandled Activity Type";
			switch(mScannerRewardType)
			{
				case ActivityType.MusicGame:
					activityName = "Music Activity";
					break;
				case ActivityType.PhotoScene:
					activityName = "Photo Activity";
					break;
				case ActivityType.StickerBook:
					activityName = "Sticker Activity";
					break;
			}

			Dictionary<string,string> dict = Analytics.CreateParamDictionary(string.Empty,activityName);
			FlurryAnalyticsManager.LogEvent(Analytics.PREWARD_UNLOCKED,dict);

			// Index into ContentManager.Licenses used to pick the icon. It stays 0 when the
			// license is Guid.Empty or is not found.
			int licenseIndex = 0;
			
			if(mLicenseID != System.Guid.Empty)
			{
				for(int i = 0, count = ContentManager.Licenses.Length; i < count; ++i)
				{
					if(ContentManager.Licenses[i].ID == mLicenseID)
					{
						licenseIndex = i;
						break;
					}
				}
			}

			_view.showRewardIcon(mScannerRewardType, licenseIndex);
		}
		
		protected override void OnViewOutStarted ()
		{
			_view.OnPlayNow 	-= HandleOnPlayNow;
			_view.OnScanMore	-= HandleOnScanMore;
		}

		/// <summary>
		/// Collects the licenses that have content for the activity and at least one remaining
		/// unlock. It then picks one with Unity's integer Random.Range, whose upper bound is
		/// exclusive, so any index from 0 to Count - 1 can come out.
		/// </summary>
		private System.Guid PickRandomActivityLicense(ActivityType activity)
		{
			List<System.Guid> licenses = new List<System.Guid>();
			
			for(int i = 0; i < ContentManager.Licenses.Length; i++)
			{
				int remainingUnlocks = AppManager.GetRemainingUnlockCountForActivity(ContentManager.Licenses[i].ID,activity);
				if(ContentManager.ContentExistsForActivity(ContentManager.Licenses[i],activity) && remainingUnlocks > 0)
				{
					licenses.Add(ContentManager.Licenses[i].ID);
				}
			}

			int random = UnityEngine.Random.Range(0,licenses.Count);

			return licenses[random];
		}
		
		private void HandleOnPlayNow()
		{
			if(mLicenseID != System.Guid.Empty)
			{
				AppManager.SetActiveLicense(mLicenseID);
			}
			else
			{
				AppManager.SetActiveLicense(PickRandomActivityLicense(mScannerRewardType));
			}
			
			TriggerComplete((int)ScanResult.PLAY_NOW);
		}
		
		private void HandleOnScanMore()
		{
			TriggerComplete((int)ScanResult.SCAN_MORE);
		}
	}
}
