/*
 * Fills one point reward row from the entry at a given index of
 * SCAPI_SpecialPointReward.Data.POINT_REWARD_LIST: its target points, description, reward icon and
 * completed mask.
 */
using UnityEngine;

public class PointRewardItem : MonoBehaviour
{
    [SerializeField] 
    private GameObject _maskComplete;
    [SerializeField] 
    private GameObject _iconClear;
    
    [SerializeField] 
    private UILabel _msgPoint;
    [SerializeField] 
    private UILabel _msgDesc;
    
    [SerializeField]
    private UIViewReward _rewardIcon;

    public void initItemWithIndex(int index)
    {
        // The index must fall within the static list, which Done sorted with incomplete rewards
        // first.
        var t = SCAPI_SpecialPointReward.Data.POINT_REWARD_LIST[index];
        
        _msgPoint.text = string.Format("{0:n0} pt", t.target_point);
        _msgDesc.text = t.reward_description2;

        setIcon(t);
        
        // The mask and clear icon are only switched on here, never off.
        if (t.complete_flag)
        {
            _maskComplete.SetActive(true);
            _iconClear.SetActive(true);
        }
    }

    /// <summary>
    /// Copies the reply fields into a MissionReward so UIViewReward.Setup can draw the icon,
    /// casting reward_category to the mission enum.
    /// </summary>
    private void setIcon(SCAPI_SpecialPointReward._POINT_REWARD_LIST info)
    {
        MissionReward reward = new MissionReward();
        reward.reward_category = (MISSON_REWARD_CATEGORY)info.reward_category;
        reward.reward_item_icon = info.reward_item_icon;
        reward.reward_item_id = info.reward_item_id;
        reward.reward_item_level = info.reward_item_level;
        reward.reward_item_amount = info.reward_item_amount;
        reward.diver_info = info.diver_info;
        _rewardIcon.Setup(reward);
    }
}
