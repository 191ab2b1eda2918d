/*
 * Renders one rank band of prizes. The heading comes from the band's first entry, and bands
 * starting at ranks 1 to 3 also get a crown and a numbered frame. Each prize becomes a
 * RankingRewardSubItem row. The frame grows 70 pixels per extra row, matching the spacing
 * PointRankingReward uses to stack bands.
 */
using System.Collections.Generic;
using System.Linq;
using ServerClientAPI.ResponseData;
using UnityEngine;

public class RankingRewardItem : MonoBehaviour
{
    /// <summary>
    /// D2 pads the rank to two digits, so rank 3 selects "ranking_plate_l_03".
    /// </summary>
    private const string _frameSprite = "ranking_plate_l_{0:D2}";

    /// <summary>
    /// The enum values equal ranks 1 to 3, so a rank can be cast straight to its crown sprite
    /// alias.
    /// </summary>
    private enum CrownSprite
    {
        [Alias("ranking_crown_gold")]
        GOLD = 1,
        [Alias("ranking_crown_silver")]
        SILVER,
        [Alias("ranking_crown_copper")]
        BRONZE
    }

    [SerializeField]
    private GameObject _prefabSubItem;
    [SerializeField]
    private GameObject _objCrown;
    [SerializeField]
    private UISprite _sprCrown;
    [SerializeField]
    private UISprite _sprFrame;
    [SerializeField]
    private UILabel _lblRank;
    [SerializeField] 
    private UIWidget _widget;
    [SerializeField]
    private GameObject _objList;

    public void initItemWithList(List<SpecialRankingRewardData> list)
    {
        var first = list.First();
        // A ranked band starting below 4 keeps its start; any other band, including the unranked
        // band with end ≤ 0, falls to 4 and gets no crown. Example: start 2 and end 5 give 2, a
        // silver crown and plate 02, while start 0 and end 3 give 0, which also gets no crown.
        int first_rank = first.ranking_end > 0 && first.ranking_start < 4 ? first.ranking_start : 4;
        if (0 < first_rank && first_rank < 4)
        {
            _objCrown.SetActive(true);
            _sprCrown.spriteName = ((CrownSprite)first_rank).GetAlias();
            _sprFrame.spriteName = string.Format(_frameSprite, first_rank);
        }
        
        string rank_str = string.Empty;
        // Heading rules: end ≤ 0 shows the entry reward label, equal start and end show a single
        // rank, and anything else shows a start-to-end range.
        if (first.ranking_end <= 0)
        {
            rank_str = SingletonMonoBehaviour <MessageData>.Instance.Get("menu", "ranking_entry_reward_name");
        }
        else if (first.ranking_start == first.ranking_end)
        {
            rank_str = string.Format(SingletonMonoBehaviour <MessageData>.Instance.Get("menu", "rank_rank"),
                first.ranking_start);
        }
        else
        {
            rank_str = string.Format(SingletonMonoBehaviour <MessageData>.Instance.Get("menu", "rank_to_rank_h_unit"),
                first.ranking_start, first.ranking_end);
        }
        _lblRank.text = rank_str;

        initSubItems(list);
    
        _widget.pivot = UIWidget.Pivot.Center;
    }

    private void initSubItems(List<SpecialRankingRewardData> list)
    {
        for (int itemIndex = 0; itemIndex < list.Count; itemIndex++)
        {
            var obj = NGUITools.AddChild(_objList, _prefabSubItem);
            // Rows step 70 pixels down from y 0 at x -110.
            obj.transform.localPosition = new Vector3(-110, -(70 * itemIndex), 0f);
            var rankingRewardSubItem = obj.GetComponent<RankingRewardSubItem>();
            rankingRewardSubItem.makeSubItem(obj, list[itemIndex]);
        }
        
        // Example: 3 prizes give a frame 260 pixels high.
        _sprFrame.height = 120 + (list.Count - 1) * 70;
    }
}
