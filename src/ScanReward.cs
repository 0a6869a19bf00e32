/*
 * A clickable reward slot. Initialize takes a reward object as a child and stores an unlock model
 * and index. It then resizes the given widget so its longer side equals _iconSize while keeping
 * the reward's aspect ratio. Clicking the button raises `selected` with the stored model and
 * index. The click handler is added in Start and removed in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using Teldelix.Jalvavia.Data;
using Teldelix.Jalvavia.UI.Common;
using System;
using Teldelix.UI;

public class ScanReward : MonoBehaviour
{
    [SerializeField]
    private UIButton _rewardButton;

    private GameObject _reward;
    private UnlockTreeModel _unlock;
    private int _index;

    [SerializeField]
    private int _iconSize = 200;

    /// <summary>
    /// Handlers receive the unlock model and index stored by Initialize.
    /// </summary>
    public event Action<UnlockTreeModel, int> selected;
    
    void Start()
    {
        EventDelegate.Add(_rewardButton.onClick, OnRewardSelected);
    }

    private void OnDestroy()
    {
        EventDelegate.Remove(_rewardButton.onClick, OnRewardSelected);
    }


    public void Initialize(GameObject rewardObject, UIWidget reward, UnlockTreeModel unlock, int index)
    {
        _reward = rewardObject;

        // Reparenting and resetting the local transform centres the reward in this slot at unit
        // scale.
        _reward.transform.parent = transform;
        _reward.transform.localPosition = Vector3.zero;
        _reward.transform.localScale = Vector3.one;
        
        _unlock = unlock;

        _index = index;

        UIBasicSprite rewardSprite = _reward.GetComponent<UIBasicSprite>();
        // These widget sizes are overwritten by whichever branch below runs.
        int width = reward.width;
        int height = reward.height;

        if(rewardSprite)
        {
            ////  Calculate width and height from sprite
            width = rewardSprite.width;
            height = rewardSprite.height;
        } 
        else
        {
            // A reward without a sprite is measured from the UIAnimationWidgetContainer among its
            // children; a MusicCharacter on it is set up first.
            MusicCharacter component = _reward.GetComponent<MusicCharacter>();
            if (component) 
            {
                component.SetupComponents();
            }

            UIAnimationWidgetContainer animWidget = _reward.GetComponentInChildren<UIAnimationWidgetContainer>();
            width = animWidget.width;
            height = animWidget.height;
        }

        int lW = width;
        int lH = height;
        // Example: 400x200 gives factor 2, so the widget becomes 200 wide and ceil(200/2) = 100
        // high. 200x400 gives factor 0.5, so it becomes 200 high and 100 wide. Square sizes take
        // the else branch.
        float factor = (float)width / (float) height;

        if (width > height)
        {
            lW = _iconSize;
            lH = Mathf.CeilToInt(_iconSize / factor);
            reward.height = lH;
            reward.width = _iconSize;
        }
        else
        { 
            lH = _iconSize;
            lW = Mathf.CeilToInt(_iconSize * factor);
            reward.height = _iconSize;
            reward.width = lW;
        }
    }

    void OnRewardSelected()
    {
        if (selected != null) {
            selected(_unlock, _index);
        }
    }
}
