/*
 * Builds the participation-conditions popup for a special ranking stage and keeps a bit-set error
 * code with a develop-only dump of its set bits. The popup method instantiates a prefab under a
 * center panel. It then walks the stage's play-condition fields in a fixed order, turning each
 * limit that is set into a localized title and body row on the popup script. Numeric limits count
 * as set when positive, while rarity limits count as set when not negative. For each min/max pair,
 * one range row appears when both are set; otherwise a separate min row and max row appear for
 * whichever is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ScoreRankingArchivedManager
{
    /// <summary>
    /// Combination of ErrorCode bits, read by OutputError; the private setter means only this class
    /// can change it.
    /// </summary>
    public static ErrorCode errorCode { get; private set; }
    private const int FRIEND_INDEX = 4;
    private static readonly char[] ELEMENTS = { 'w', 'r', 'b', 'g', 'p' };
    /// <summary>
    /// A null detail returns before anything is created. The popup object is created first and only
    /// then checked for its RankingDetailCondition component, so a prefab without that component is
    /// destroyed at once and no rows are added.
    /// </summary>
    public static void ShowParticipationConditionsPopup(SCAPI_SpecialRankingStageDetail.RankingList detail)
    {
        if (null == detail) return;
        // Loads the condition prefab from Resources and parents the new instance under the scene
        // object named Panel_Center_Center; both lookups happen on every call.
        var obj = MenuUtil.AddChild(GameObject.Find("Panel_Center_Center")
            , Resources.Load("menu/menu_special_ranking/ranking_detail_condition") as GameObject
            , false);
        var script = obj.GetComponent<MenuSpecialRanking.RankingDetailCondition>();
        if (script == null)
        {
            // Destroying with zero delay removes the half-built popup so it is not left on screen
            // without the script that fills it.
            MenuUtil.DestroyObject(obj, 0);
            return;
        }
        // Every condition below is read from this one object; the diver ID and attribution lists
        // are read through Count, so both must be non-null here.
        var detailData = detail.STAGE_PLAY_CONDITION;
        var conditions = new List<string>();
        var messageData = SingletonMonoBehaviour<MessageData>.Instance;
        // The title is set once before any rows, and rows then appear in the order of the blocks
        // below.
        script.SetTitle(messageData.Get("menu", "special_ranking_popup_title"));

        // 自由枠 ランク
        string member, body;
        // Zero or a negative value means no limit. For example, min 10 and max 50 give one range
        // row formatted with both numbers. Min 10 and max 0 give only the min row. Both 0 give no
        // row. The same scheme repeats for score grade, total level, diver level, party size,
        // master 18 and each master attribute rank.
        if (0 < detailData.cond_user_rank_min && 0 < detailData.cond_user_rank_max)
        {
            member = messageData.Get("menu", "special_ranking_user_rank_title");
            body = string.Format(messageData.Get("menu", "special_ranking_user_rank_range"), detailData.cond_user_rank_min, detailData.cond_user_rank_max);
            // AddCondition takes a title, a body, an optional diver ID list, an optional
            // attribution list and an extra label; plain numeric rows pass null for both lists and
            // an empty label.
            script.AddCondition(member, body, null, null, string.Empty);
        }
        else
        {
            if (0 < detailData.cond_user_rank_min)
            {
                member = messageData.Get("menu", "special_ranking_user_rank_title");
                body = string.Format(messageData.Get("menu", "special_ranking_user_rank_min"), detailData.cond_user_rank_min);
                script.AddCondition(member, body, null, null, string.Empty);
            }
            if (0 < detailData.cond_user_rank_max)
            {
                member = messageData.Get("menu", "special_ranking_user_rank_title");
                body = string.Format(messageData.Get("menu", "special_ranking_user_rank_max"), detailData.cond_user_rank_max);
                script.AddCondition(member, body, null, null, string.Empty);
            }
        }
        // 自由枠 スコアグレードランク
        if (0 < detailData.cond_score_grade_level_min && 0 < detailData.cond_score_grade_level_max)
        {
            member = messageData.Get("menu", "special_ranking_score_grade_title");
            body = string.Format(messageData.Get("menu", "special_ranking_score_grade_range"), detailData.cond_score_grade_level_min, detailData.cond_score_grade_level_max);
            script.AddCondition(member, body, null, null, string.Empty);
        }
        else
        {
            if (0 < detailData.cond_score_grade_level_min)
            {
                member = messageData.Get("menu", "special_ranking_score_grade_title");
                body = string.Format(messageData.Get("menu", "special_ranking_score_grade_min"), detailData.cond_score_grade_level_min);
                script.AddCondition(member, body, null, null, string.Empty);
            }
            if (0 < detailData.cond_score_grade_level_max)
            {
                member = messageData.Get("menu", "special_ranking_score_grade_title");
                body = string.Format(messageData.Get("menu", "special_ranking_score_grade_max"), detailData.cond_score_grade_level_max);
                script.AddCondition(member, body, null, null, string.Empty);
            }
        }
        // 女神ID
        if (0 < detailData.cond_diver_ids.Count)
        {
            member = messageData.Get("menu", "special_ranking_score_diver_title");
            body = string.Format(messageData.Get("menu", "special_ranking_score_diver"), detailData.cond_diver_ids);
            script.AddCondition(member, body, detailData.cond_diver_ids, null, string.Empty);
        }
        // 女神属性
        if (0 < detailData.cond_diver_attributions.Count)
        {
            member = messageData.Get("menu", "special_ranking_score_element_title");
            body = string.Empty;
            script.AddCondition(member, body, null, detailData.cond_diver_attributions, messageData.Get("menu", "special_ranking_score_element"));
        }
        // 女神レアリティ
        var fix = (DiversData.RARITY)detailData.cond_diver_rarity_fix;
        var min = (DiversData.RARITY)detailData.cond_diver_rarity_min;
        var max = (DiversData.RARITY)detailData.cond_diver_rarity_max;
        if (-1 < (int)fix)
        {
            member = messageData.Get("menu", "special_ranking_diver_rarity_title");
            // The enum alias, not the raw number, is what the formatted text displays.
            body = string.Format(messageData.Get("menu", "special_ranking_diver_rarity_fix"), fix.GetAlias());
            script.AddCondition(member, body, null, null, string.Empty);
        }
        else if (-1 < (int)min && -1 < (int)max)
        {
            member = messageData.Get("menu", "special_ranking_diver_rarity_title");
            body = string.Format(messageData.Get("menu", "special_ranking_diver_rarity_range"), min.GetAlias(), max.GetAlias());
            script.AddCondition(member, body, null, null, string.Empty);
        }
        else
        {
            // Reached only when fix is unset and at most one of min or max is set, so at most one
            // of these two rows is added.
            if (-1 < (int)min)
            {
                member = messageData.Get("menu", "special_ranking_diver_rarity_title");
                body = string.Format(messageData.Get("menu", "special_ranking_diver_rarity_min"), min.GetAlias());
                script.AddCondition(member, body, null, null, string.Empty);
            }
            if (-1 < (int)max)
            {
                member = messageData.Get("menu", "special_ranking_diver_rarity_title");
                body = string.Format(messageData.Get("menu", "special_ranking_diver_rarity_max"), max.GetAlias());
                script.AddCondition(member, body, null, null, string.Empty);
            }
        }
        // トータルレベル
        if (0 < detailData.cond_diver_level_sum_min && 0 < detailData.cond_diver_level_sum_max)
        {
            member = messageData.Get("menu", "special_ranking_diver_total_level_title");
            body = string.Format(messageData.Get("menu", "special_ranking_diver_total_level_range"), detailData.cond_diver_level_sum_min, detailData.cond_diver_level_sum_max);
            script.AddCondition(member, body, null, null, string.Empty);
        }
        else
        {
            if (0 < detailData.cond_diver_level_sum_min)
            {
                member = messageData.Get("menu", "special_ranking_diver_total_level_title");
                body = string.Format(messageData.Get("menu", "special_ranking_diver_total_level_min"), detailData.cond_diver_level_sum_min);
                script.AddCondition(member, body, null, null, string.Empty);
            }
            if (0 < detailData.cond_diver_level_sum_max)
            {
                member = messageData.Get("menu", "special_ranking_diver_total_level_title");
                body = string.Format(messageData.Get("menu", "special_ranking_diver_total_level_max"), detailData.cond_diver_level_sum_max);
                script.AddCondition(member, body, null, null, string.Empty);
            }
        }
        // 女神レベル
        if (0 < detailData.cond_diver_level_min && 0 < detailData.cond_diver_level_max)
        {
            member = messageData.Get("menu", "special_ranking_diver_level_title");
            body = string.Format(messageData.Get("menu", "special_ranking_diver_level_range"), detailData.cond_diver_level_min, detailData.cond_diver_level_max);
            script.AddCondition(member, body, null, null, string.Empty);
        }
        else
        {
            if (0 < detailData.cond_diver_level_min)
            {
                member = messageData.Get("menu", "special_ranking_diver_level_title");
                body = string.Format(messageData.Get("menu", "special_ranking_diver_level_min"), detailData.cond_diver_level_min);
                script.AddCondition(member, body, null, null, string.Empty);
            }
            if (0 < detailData.cond_diver_level_max)
            {
                member = messageData.Get("menu", "special_ranking_diver_level_title");
                body = string.Format(messageData.Get("menu", "special_ranking_diver_level_max"), detailData.cond_diver_level_max);
                script.AddCondition(member, body, null, null, string.Empty);
            }
        }
        // エントリー人数
        if (0 < detailData.cond_party_member_min && 0 < detailData.cond_party_member_max)
        {
            member = messageData.Get("menu", "special_ranking_party_member_title");
            body = string.Format(messageData.Get("menu", "special_ranking_party_member_range"), detailData.cond_party_member_min, detailData.cond_party_member_max);
            script.AddCondition(member, body, null, null, string.Empty);
        }
        else
        {
            if (0 < detailData.cond_party_member_min)
            {
                member = messageData.Get("menu", "special_ranking_party_member_title");
                body = string.Format(messageData.Get("menu", "special_ranking_party_member_min"), detailData.cond_party_member_min);
                script.AddCondition(member, body, null, null, string.Empty);
            }
            if (0 < detailData.cond_party_member_max)
            {
                member = messageData.Get("menu", "special_ranking_party_member_title");
                body = string.Format(messageData.Get("menu", "special_ranking_party_member_max"), detailData.cond_party_member_max);
                script.AddCondition(member, body, null, null, string.Empty);
            }
        }
        // マスター／女神18達成数
        if (0 < detailData.cond_master_18_min && 0 < detailData.cond_master_18_max)
        {
            member = messageData.Get("menu", "special_ranking_master_18_title");
            body = string.Format(messageData.Get("menu", "special_ranking_master_18_range"), detailData.cond_master_18_min, detailData.cond_master_18_max);
            script.AddCondition(member, body, null, null, string.Empty);
        }
        else
        {
            if (0 < detailData.cond_master_18_min)
            {
                member = messageData.Get("menu", "special_ranking_master_18_title");
                body = string.Format(messageData.Get("menu", "special_ranking_master_18_min"), detailData.cond_master_18_min);
                script.AddCondition(member, body, null, null, string.Empty);
            }
            if (0 < detailData.cond_master_18_max)
            {
                member = messageData.Get("menu", "special_ranking_master_18_title");
                body = string.Format(messageData.Get("menu", "special_ranking_master_18_max"), detailData.cond_master_18_max);
                script.AddCondition(member, body, null, null, string.Empty);
            }
        }
        // マスター赤ランク
        if (0 < detailData.cond_master_attr0_min && 0 < detailData.cond_master_attr0_max)
        {
            member = messageData.Get("menu", "special_ranking_master_atr0_title");
            body = string.Format(messageData.Get("menu", "special_ranking_master_atr0_range"), detailData.cond_master_attr0_min, detailData.cond_master_attr0_max);
            script.AddCondition(member, body, null, null, string.Empty);
        }
        else
        {
            if (0 < detailData.cond_master_attr0_min)
            {
                member = messageData.Get("menu", "special_ranking_master_atr0_title");
                body = string.Format(messageData.Get("menu", "special_ranking_master_atr0_min"), detailData.cond_master_attr0_min);
                script.AddCondition(member, body, null, null, string.Empty);
            }
            if (0 < detailData.cond_master_attr0_max)
            {
                member = messageData.Get("menu", "special_ranking_master_atr0_title");
                body = string.Format(messageData.Get("menu", "special_ranking_master_atr0_max"), detailData.cond_master_attr0_max);
                script.AddCondition(member, body, null, null, string.Empty);
            }
        }
        // マスター青ランク
        if (0 < detailData.cond_master_attr1_min && 0 < detailData.cond_master_attr1_max)
        {
            member = messageData.Get("menu", "special_ranking_master_atr1_title");
            body = string.Format(messageData.Get("menu", "special_ranking_master_atr1_range"), detailData.cond_master_attr1_min, detailData.cond_master_attr1_max);
            script.AddCondition(member, body, null, null, string.Empty);
        }
        else
        {
            if (0 < detailData.cond_master_attr1_min)
            {
                member = messageData.Get("menu", "special_ranking_master_atr1_title");
                body = string.Format(messageData.Get("menu", "special_ranking_master_atr1_min"), detailData.cond_master_attr1_min);
                script.AddCondition(member, body, null, null, string.Empty);
            }
            if (0 < detailData.cond_master_attr1_max)
            {
                member = messageData.Get("menu", "special_ranking_master_atr1_title");
                body = string.Format(messageData.Get("menu", "special_ranking_master_atr1_max"), detailData.cond_master_attr1_max);
                script.AddCondition(member, body, null, null, string.Empty);
            }
        }
        // マスター緑ランク
        if (0 < detailData.cond_master_attr2_min && 0 < detailData.cond_master_attr2_max)
        {
            member = messageData.Get("menu", "special_ranking_master_atr2_title");
            body = string.Format(messageData.Get("menu", "special_ranking_master_atr2_range"), detailData.cond_master_attr2_min, detailData.cond_master_attr2_max);
            script.AddCondition(member, body, null, null, string.Empty);
        }
        else
        {
            if (0 < detailData.cond_master_attr2_min)
            {
                member = messageData.Get("menu", "special_ranking_master_atr2_title");
                body = string.Format(messageData.Get("menu", "special_ranking_master_atr2_min"), detailData.cond_master_attr2_min);
                script.AddCondition(member, body, null, null, string.Empty);
            }
            if (0 < detailData.cond_master_attr2_max)
            {
                member = messageData.Get("menu", "special_ranking_master_atr2_title");
                body = string.Format(messageData.Get("menu", "special_ranking_master_atr2_max"), detailData.cond_master_attr2_max);
                script.AddCondition(member, body, null, null, string.Empty);
            }
        }
        // マスター黄ランク
        if (0 < detailData.cond_master_attr3_min && 0 < detailData.cond_master_attr3_max)
        {
            member = messageData.Get("menu", "special_ranking_master_atr3_title");
            body = string.Format(messageData.Get("menu", "special_ranking_master_atr3_range"), detailData.cond_master_attr3_min, detailData.cond_master_attr3_max);
            script.AddCondition(member, body, null, null, string.Empty);
        }
        else
        {
            if (0 < detailData.cond_master_attr3_min)
            {
                member = messageData.Get("menu", "special_ranking_master_atr3_title");
                body = string.Format(messageData.Get("menu", "special_ranking_master_atr3_min"), detailData.cond_master_attr3_min);
                script.AddCondition(member, body, null, null, string.Empty);
            }
            if (0 < detailData.cond_master_attr3_max)
            {
                member = messageData.Get("menu", "special_ranking_master_atr3_title");
                body = string.Format(messageData.Get("menu", "special_ranking_master_atr3_max"), detailData.cond_master_attr3_max);
                script.AddCondition(member, body, null, null, string.Empty);
            }
        }
        // マスター紫ランク
        if (0 < detailData.cond_master_attr4_min && 0 < detailData.cond_master_attr4_max)
        {
            member = messageData.Get("menu", "special_ranking_master_atr4_title");
            body = string.Format(messageData.Get("menu", "special_ranking_master_atr4_range"), detailData.cond_master_attr4_min, detailData.cond_master_attr4_max);
            script.AddCondition(member, body, null, null, string.Empty);
        }
        else
        {
            if (0 < detailData.cond_master_attr4_min)
            {
                member = messageData.Get("menu", "special_ranking_master_atr4_title");
                body = string.Format(messageData.Get("menu", "special_ranking_master_atr4_min"), detailData.cond_master_attr4_min);
                script.AddCondition(member, body, null, null, string.Empty);
            }
            if (0 < detailData.cond_master_attr4_max)
            {
                member = messageData.Get("menu", "special_ranking_master_atr4_title");
                body = string.Format(messageData.Get("menu", "special_ranking_master_atr4_max"), detailData.cond_master_attr4_max);
                script.AddCondition(member, body, null, null, string.Empty);
            }
        }
        if (0 <= script.GetCount())
        {
            script.SetBody(messageData.Get("menu", "special_ranking_no_condition"));
        }
    }
    /// <summary>
    /// The Conditional attribute makes the compiler drop every call to this method unless the
    /// DEVELOP symbol is defined where it is called, so release builds pay nothing for it.
    /// </summary>
    [System.Diagnostics.Conditional("DEVELOP")]
    public static void OutputError()
    {
        var sb = string.Empty;
        // The enum has 30 names, including NONE, and 29 single-bit flags, so the loop below tests
        // bits 0 through 29.
        var names = Enum.GetNames(typeof(ErrorCode));
        var length = names.Length;
        for(var i = 0; i < length; ++i)
        {
            // Each pass tests one bit on its own, so a single defined flag prints by name. For
            // example, i = 5 gives 1 << 5 = 32, which is cond_diver_ids, and if that bit is set in
            // errorCode the text gains "(5)cond_diver_ids:".
            var flag = (ErrorCode)(1 << i);
            if ((errorCode & flag) != 0)
            {
                sb += string.Format("({0}){1}:", i, flag);
            }
        }
        if (0 < sb.Length)
        {
        }
    }
    /// <summary>
    /// Each value is a distinct single bit, so several conditions can be marked at once with | and
    /// tested with &amp;; NONE is 0, meaning no bit is set. There is no Flags attribute, so
    /// printing a combined value gives a number rather than names, which is why OutputError tests
    /// one bit at a time.
    /// </summary>
    public enum ErrorCode
    {
        NONE = 0,
        /// <summary>
        /// Bit 0; the condition fields follow from bit 1 up in roughly the same order the popup
        /// shows them.
        /// </summary>
        condition_id = 1 << 0,
        cond_user_rank_min = 1 << 1,
        cond_user_rank_max = 1 << 2,
        cond_score_grade_rank_min = 1 << 3,
        cond_score_grade_rank_max = 1 << 4,
        cond_diver_ids = 1 << 5,
        cond_diver_attributions = 1 << 6,
        cond_diver_level_sum_min = 1 << 7,
        cond_diver_level_sum_max = 1 << 8,
        cond_diver_level_min = 1 << 9,
        cond_diver_level_max = 1 << 10,
        cond_party_member_min = 1 << 11,
        cond_party_member_max = 1 << 12,
        cond_master_18_min = 1 << 13,
        cond_master_18_max = 1 << 14,
        cond_master_attr0_min = 1 << 15,
        cond_master_attr0_max = 1 << 16,
        cond_master_attr1_min = 1 << 17,
        cond_master_attr1_max = 1 << 18,
        cond_master_attr2_min = 1 << 19,
        cond_master_attr2_max = 1 << 20,
        cond_master_attr3_min = 1 << 21,
        cond_master_attr3_max = 1 << 22,
        cond_master_attr4_min = 1 << 23,
        cond_master_attr4_max = 1 << 24,
        /// <summary>
        /// The rarity bits come last, at 25 through 28, after all the master attribute bits, even
        /// though the popup shows rarity before total level.
        /// </summary>
        cond_diver_rarity_fix = 1 << 25,
        cond_diver_rarity_min = 1 << 26,
        cond_diver_rarity_max = 1 << 27,
        cond_diver_rarity_limit = 1 << 28,
    }
}
