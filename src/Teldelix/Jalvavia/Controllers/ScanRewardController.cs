/*
 * Shows a choose-a-reward popup for one activity, fills it with reward icons, and on each pick
 * unlocks that reward's bundle, spends one token and then either closes or asks for another pick.
 * The constructor caches three voice clips and adds the view. OnViewAdded wires the rewardSelected
 * event and builds the icon list. OnRewardSelected then handles each pick until the tokens or the
 * rewards run out. The reward list passed in is the caller's own list object, so the removals made
 * here are visible to the caller.
 */
using UnityEngine;
using System.Collections.Generic;
using Teldelix.Jalvavia.UI;
using Teldelix.Jalvavia.Data;
using Teldelix.Jalvavia.Managers;
using Teldelix.Jalvavia.Audio;
using Teldelix.Jalvavia.Defines;
namespace Teldelix.Jalvavia.Controllers
{
	public class ScanRewardController : Controller<ScanRewardPopup>
	{
		private ActivityType _activityType;
		private List<UnlockTreeModel> _rewardList;
		
		/// <summary>
		/// Number of reward slots the popup shows. It is handed to the view's DisplayCount before
		/// any reward is added.
		/// </summary>
		private int _displayCount;

		/// <summary>
		/// Set on the last pick and never cleared, so once true the popup is finished.
		/// </summary>
		private bool _exit = false;
		
		public ScanRewardController(ActivityType activityType, int displayCount,List<UnlockTreeModel> rewardList):base("ScanRewardPopup",(int)GameDefines.ViewDepths.DEFAULT,false)
		{
			_rewardList = rewardList;
			_displayCount = displayCount;
			_activityType = activityType;


			AudioController.instance.CacheAudioClip(AudioClips.VO_REWARD_ANNOUNCE_ChooseAReward, AudioClips.VO_REWARD_ANNOUNCE_ChooseAReward,"VOICE");
			AudioController.instance.CacheAudioClip(AudioClips.VO_REWARD_ANNOUNCE_PickOne, AudioClips.VO_REWARD_ANNOUNCE_PickOne,"VOICE");
			AudioController.instance.CacheAudioClip(AudioClips.VO_REWARD_ANNOUNCE_ChooseOne, AudioClips.VO_REWARD_ANNOUNCE_ChooseOne,"VOICE");




			AddView();

		}
		
		
		protected override void OnViewAdded ()
		{
			_view.rewardSelected += OnRewardSelected;
			_view.DisplayCount = _displayCount;
			AudioController.instance.Play(AudioClips.VO_REWARD_ANNOUNCE_ChooseAReward,"VOICE");
			// The view is initialized before any AddReward call and repositioned once after all
			// rewards are added.
			_view.InitializeRewards();

			foreach(UnlockTreeModel tree in _rewardList)
			{
				string bundlePath;
				// The icon bundle path is the license name, an activity folder and the icon, so a
				// StickerBook reward gives "<license>/StickerBook/<icon>". Any other activity
				// type, such as Puzzle, gives an empty path, and that reward is skipped.
				switch(_activityType)
				{
					case ActivityType.StickerBook: bundlePath = AppManager.ActiveLicense.Name + "/StickerBook/" + tree.Icon;
						break;
					case ActivityType.PhotoScene: bundlePath = AppManager.ActiveLicense.Name + "/TailActivity/" + tree.Icon;
						break;
					case ActivityType.MusicGame: bundlePath = AppManager.ActiveLicense.Name + "/MusicGame/" + tree.Icon;
						break;
					default: bundlePath = string.Empty;
						break;
				}

				if(!string.IsNullOrEmpty(bundlePath))
					_view.AddReward(bundlePath,tree);
			}

			_view.Reposition();
		}
		
		protected override void OnViewOutStarted ()
		{
			_view.rewardSelected -= OnRewardSelected;
		}

		private void OnRewardSelected(UnlockTreeModel unlock)
		{
			PlayUIButtonClickSound();

			string activityName = "Unhandled Activity Type: ";
			switch(_activityType)
			{
			case ActivityType.MusicGame:
				activityName = "Music Activity: ";
				break;
			case ActivityType.PhotoScene:
				activityName = "Photo Activity: ";
				break;
			case ActivityType.StickerBook:
				activityName = "Sticker Activity: ";
				break;
			}
			
			// The analytics value joins the activity prefix and the reward name, for example
			// "Music Activity: " followed by the name.
			Dictionary<string,string> dict = Analytics.CreateParamDictionary(AppManager.ActiveLicense.Name,activityName + unlock.Name);
			FlurryAnalyticsManager.LogEvent(Analytics.REWARD_ACCEPTED,dict);

			// Each item in the bundle unlocks separately; the activity's remaining-unlock count,
			// which counts bundles, goes down once.
			foreach( System.Guid id in unlock.Bundle)
			{
				AppManager.UnlockItem(id, true);
			}
			AppManager.DecrementRemainingUnlockCountForActivity(AppManager.ActiveLicense.ID, _activityType);

			// Removes every entry equal to the picked reward, so it cannot be offered again and
			// the count check below sees the shorter list.
			_rewardList.RemoveAll(delegate(UnlockTreeModel match) {
				return match.Equals(unlock);
			});

			// Tokens are spent from the active license first. The global pool, keyed by
			// Guid.Empty, is used only when the license has none left.
			int activeLicenseTokenCount = AppManager.GetTokenCountForActivity(AppManager.ActiveLicense.ID,_activityType);
			int globalTokenCount = AppManager.GetTokenCountForActivity(System.Guid.Empty,_activityType);
			
			if(activeLicenseTokenCount > 0)
			{
				activeLicenseTokenCount--;
				AppManager.UpdateTokenCountForActivity(AppManager.ActiveLicense.ID,_activityType,activeLicenseTokenCount,false,true);
			}
			else
			{
				globalTokenCount--;
				AppManager.UpdateTokenCountForActivity(System.Guid.Empty,_activityType,globalTokenCount,false,true);
			}

			// The total uses the counts after the decrement. License 1 and global 2 gives 0 + 2 =
			// 2, and the popup stays open. License 0 and global 1 gives 0 + 0 = 0, and it closes.
			int totalToken = activeLicenseTokenCount + globalTokenCount;

			if(totalToken < 1 || _rewardList.Count < 1)
			{
				_exit = true;
			}

			if(_exit)
			{
				AudioController.instance.UnloadCachedAudioClip(AudioClips.VO_REWARD_ANNOUNCE_ChooseAReward);
				AudioController.instance.UnloadCachedAudioClip(AudioClips.VO_REWARD_ANNOUNCE_PickOne);
				AudioController.instance.UnloadCachedAudioClip(AudioClips.VO_REWARD_ANNOUNCE_ChooseOne);
				TriggerComplete();
			}
			else
			{
				// Picks one of the two follow-up prompts at random, each about half the time.
				AudioController.instance.Play(new System.Random().NextDouble() < 0.5 ? AudioClips.VO_REWARD_ANNOUNCE_PickOne : AudioClips.VO_REWARD_ANNOUNCE_ChooseOne, "VOICE");
			}
		}
	}
}
