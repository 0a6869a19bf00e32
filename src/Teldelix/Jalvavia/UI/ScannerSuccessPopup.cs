/*
 * Announces a scan reward. On start it caches four voice clips, wires the play and scan-more
 * buttons, and activates one randomly chosen character from characterList. showRewardIcon then
 * plays the voice line for the activity type and activates the icon for the license index in that
 * type's list. On destroy the clips are unloaded and the button handlers removed; button clicks
 * surface as OnPlayNow and OnScanMore.
 */
using Teldelix.UI;
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Teldelix.Jalvavia.UI
{
	public class ScannerSuccessPopup : View
	{
        public event Action OnPlayNow;
        public event Action OnScanMore;

		/// <summary>
		/// Icon lists per reward type, indexed by license; entry 0 doubles as the fallback.
		/// </summary>
		[SerializeField] private List<UISprite> stickerRewardIcons;
		[SerializeField] private List<UISprite> musicRewardIcons;
		[SerializeField] private List<UISprite> photoRewardIcons;
        [SerializeField] private List<UISprite> puzzleRewardIcons;
        [SerializeField] private UIButton playButton;
        [SerializeField] private UIButton scanMoreButton;

        [SerializeField] private List<GameObject> characterList;
        /// <summary>
        /// Character shown for this popup; characterList needs at least one entry for the pick in
        /// OnViewStart.
        /// </summary>
        private GameObject mActiveCharacter;

        /// <summary>
        /// Write-only; sets the first label found under the scan-more button, which must have one.
        /// </summary>
        public string ScanMoreText
        {
            set
            {
                UILabel label = scanMoreButton.GetComponentInChildren<UILabel>();
                label.text = value;
            }
        }

        protected override void OnViewStart()
        {
            EventDelegate.Add(playButton.onClick, OnPlayButtonClicked);
            EventDelegate.Add(scanMoreButton.onClick, OnScanMoreButtonClicked);

            // pre-cache audioclips
            Audio.AudioController.instance.CacheAudioClip(Defines.AudioClips.VO_REWARD_ANNOUNCE_YouJustWonA_Music, Defines.AudioClips.VO_REWARD_ANNOUNCE_YouJustWonA_Music, "VOICE");
            Audio.AudioController.instance.CacheAudioClip(Defines.AudioClips.VO_REWARD_ANNOUNCE_YouJustWonA_Puzzle, Defines.AudioClips.VO_REWARD_ANNOUNCE_YouJustWonA_Puzzle, "VOICE");
            Audio.AudioController.instance.CacheAudioClip(Defines.AudioClips.VO_REWARD_ANNOUNCE_YouJustWonA_Sticker, Defines.AudioClips.VO_REWARD_ANNOUNCE_YouJustWonA_Sticker, "VOICE");
            Audio.AudioController.instance.CacheAudioClip(Defines.AudioClips.VO_REWARD_ANNOUNCE_YouJustWonA_Reward, Defines.AudioClips.VO_REWARD_ANNOUNCE_YouJustWonA_Reward, "VOICE");

            // Random.Range with int bounds excludes the upper bound, so any index from 0 to Count
            // − 1 can be picked.
            int characterNum = UnityEngine.Random.Range(0, characterList.Count);
            mActiveCharacter = characterList[characterNum];
            mActiveCharacter.SetActive(true);
        }

		/// <summary>
		/// Photo scenes use the general reward voice line rather than one of their own. Unknown
		/// types log an error and show no icon.
		/// </summary>
		public void showRewardIcon(Defines.ActivityType type, int licenseIndex)
		{
			switch(type)
			{
				case Defines.ActivityType.StickerBook:
					Audio.AudioController.instance.Play(Defines.AudioClips.VO_REWARD_ANNOUNCE_YouJustWonA_Sticker, "VOICE", false);
					EnableRewardIcon(stickerRewardIcons, licenseIndex);
					break;

				case Defines.ActivityType.MusicGame:
					Audio.AudioController.instance.Play(Defines.AudioClips.VO_REWARD_ANNOUNCE_YouJustWonA_Music, "VOICE", false);
					EnableRewardIcon(musicRewardIcons, licenseIndex);
					break;

				case Defines.ActivityType.PhotoScene:
					Audio.AudioController.instance.Play(Defines.AudioClips.VO_REWARD_ANNOUNCE_YouJustWonA_Reward, "VOICE", false);
					EnableRewardIcon(photoRewardIcons, licenseIndex);
					break;

				case Defines.ActivityType.Puzzle:
				Audio.AudioController.instance.Play(Defines.AudioClips.VO_REWARD_ANNOUNCE_YouJustWonA_Puzzle, "VOICE", false);
					EnableRewardIcon(puzzleRewardIcons, licenseIndex);
					break;

				default:
					Debug.LogError("Invalid reward type");
					break;
			}
		}

		/// <summary>
		/// Example: index 5 on a three-icon list shows icons[0]; an empty list has no fallback.
		/// </summary>
		private void EnableRewardIcon(List<UISprite> icons, int index)
		{
            // Display a generic icon if the license being scanned doesn't contain a sticker, music,
            // photo, puzzle

            if (icons.Count > index) 
            {
                icons[index].gameObject.SetActive(true);
            }
            else
            {
                icons[0].gameObject.SetActive(true);
            }
		}

        /// <summary>
        /// Releases the same four clips cached in OnViewStart before unhooking the buttons.
        /// </summary>
        protected override void OnViewDestroy()
        {
            // unload cached audio
            Audio.AudioController.instance.UnloadCachedAudioClip(Defines.AudioClips.VO_REWARD_ANNOUNCE_YouJustWonA_Music);
            Audio.AudioController.instance.UnloadCachedAudioClip(Defines.AudioClips.VO_REWARD_ANNOUNCE_YouJustWonA_Puzzle);
            Audio.AudioController.instance.UnloadCachedAudioClip(Defines.AudioClips.VO_REWARD_ANNOUNCE_YouJustWonA_Reward);
            Audio.AudioController.instance.UnloadCachedAudioClip(Defines.AudioClips.VO_REWARD_ANNOUNCE_YouJustWonA_Sticker);

            EventDelegate.Remove(playButton.onClick, OnPlayButtonClicked);
            EventDelegate.Remove(scanMoreButton.onClick, OnScanMoreButtonClicked);

        }

        /// <summary>
        /// Both handlers raise their event only when it has subscribers.
        /// </summary>
        void OnPlayButtonClicked()
        {
            if(OnPlayNow != null)
            {
                OnPlayNow();
            }
        }

        void OnScanMoreButtonClicked()
        {
            if(OnScanMore != null)
            {
                OnScanMore();
            }
        }
	}
}
