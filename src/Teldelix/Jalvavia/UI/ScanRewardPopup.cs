/*
 * Lists reward choices in a grid, showing at most _displayCount at a time. InitializeRewards loads
 * the shared button prefab and must run before AddReward. AddReward wraps an instantiated content
 * prefab in a reward button and hides it once the visible limit is reached. Picking a reward
 * raises rewardSelected, destroys that button and reveals the next hidden one, so the grid refills
 * in the order rewards were added.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using Teldelix.UI;
using Teldelix.Jalvavia.Data;
using Teldelix.Jalvavia.Managers;

namespace Teldelix.Jalvavia.UI
{
    public class ScanRewardPopup : View
    {
	    public event Action<UnlockTreeModel> rewardSelected;

        [SerializeField]
        private UIGrid _rewardsGrid;

        [SerializeField]
        private UIPanel _scrollViewPanel;

        [SerializeField]
        private UIPanel _thisView;

        [SerializeField]
        private MultiTextureBackground _background;

        private ScanReward _rewardButtonPrefab;

        public int DisplayCount { set{ _displayCount = value;} }

        private int _displayCount = 3;
        private List<ScanReward> _rewards = new List<ScanReward>();

        protected override void OnViewStart()
        {
            // Puts the scroll view panel one depth above this view's panel so it draws on top.
            _scrollViewPanel.depth = _thisView.depth + 1;

            if (_background != null)
            {
                _background.Color = AppManager.ActiveLicense.LicenseColor;
            }
        }

        protected override void OnViewDestroy()
        {
            foreach(var reward in _rewards)
            {
                reward.selected -= OnRewardSelected;
            }
        }

        /// <summary>
        /// index is the list position given in AddReward. Example with a limit of 3 and five
        /// rewards: selecting one destroys it, activates _rewards[3] and raises the limit to 4.
        /// Destroyed entries stay in the list.
        /// </summary>
        private void OnRewardSelected(UnlockTreeModel unlock, int index)
        {
            if (rewardSelected != null)
            {
                rewardSelected(unlock);
            }

            Destroy(_rewards[index].gameObject);
            if (_displayCount < _rewards.Count)
            {
                _rewards[_displayCount].gameObject.SetActive(true);
                _displayCount++;
            }

            _rewardsGrid.repositionNow = true;
        }

        public void InitializeRewards()
        {
            _rewardButtonPrefab = Resources.Load<ScanReward>("UI/Rewards/Reward");
        }

        public void AddReward(string prefabPath, UnlockTreeModel unlock)
        {
            ScanReward reward = Instantiate(_rewardButtonPrefab) as ScanReward;

            GameObject content = Resources.Load<GameObject>(prefabPath);
            GameObject instance = Instantiate(content) as GameObject;

            // Takes the widget from the content root, falling back to its first widget found
            // below.
            UIWidget widget = instance.GetComponent<UIWidget>();
            if (widget == null)
            {
                widget = instance.GetComponentInChildren<UIWidget>();
            }

            reward.Initialize(instance, widget, unlock, _rewards.Count);
            reward.selected += OnRewardSelected;

            reward.transform.parent = _rewardsGrid.transform;
            reward.transform.localScale = Vector3.one;
            reward.transform.localPosition = new Vector3(_rewards.Count, 0, 0);

            _rewards.Add(reward);

            // Rewards at index _displayCount and beyond start inactive until a selection reveals
            // them.
            if (_rewards.Count > _displayCount)
            {
                reward.gameObject.SetActive(false);
            }
        }

        public void Reposition()
        {
            _rewardsGrid.repositionNow = true;
        }
   
    }
}
