/*
 * Keeps Traditional Chinese UI text as public static string fields, read by name with no lookup
 * table. Several strings are composite format strings whose {0} takes one inserted value, such as
 * a count or a number of turns. Some carry \n line breaks or NGUI color markup, where [ffff00]
 * starts yellow text and [-] ends it.
 */
using UnityEngine;

namespace EvtaFen.ClientTranslate {
    /// <summary>
    /// UIのテキスト（繁体字）
    /// </summary>
    public class UI_Text_TW {
        /// <summary>
        /// 夢石
        /// </summary>
        /// <value>The item dream drop.</value>
        public static string dream_drop = "夢石";
        /// <summary>
        /// 獲得金幣/Coin數
        /// </summary>
        public static string coin = "金幣";
        /// <summary>
        /// 獲得DP數
        /// </summary>
        public static string diver_point = "DP";
        /// <summary>
        /// 夢行者
        /// </summary>
        /// <value>The item diver.</value>
        public static string diver = "夢行者";
        /// <summary>
        /// 道具
        /// </summary>
		public static string item = "道具";
        /// <summary>
        /// ステージ
        /// </summary>
		public static string stage = "關卡";

        /// <summary>
        /// 道具交換の現在持っている個数テキスト
        /// </summary>
        public static string exchange_item_info_remain = "尚餘 {0} 個";

        /// <summary>
        /// 称号獲得の称号名テキスト
        /// </summary>
        public static string login_bonus_ranking_result_master_title_name = "已獲得\n[ffff00]{0}[-]";

        /// <summary>
        /// 
        /// 在庫一覧用テキスト
        /// 
        /// </summary>
        
        // 「売却用」売却タブを押した時のテキスト
        public static string menu_diver_inventory_for_sell = "出售用";
        // 「バランス」テキスト
        public static string menu_diver_inventory_fix_type_1 = "平衡型";
        // 「アタック」テキスト
        public static string menu_diver_inventory_fix_type_2 = "攻擊型";
        // 「ヒール」テキスト
        public static string menu_diver_inventory_fix_type_3 = "回復型";
        // 「ガード」テキスト
        public static string menu_diver_inventory_fix_type_4 = "防禦型";
        /// <summary>
        /// Types 1 to 4 name combat roles, while types 5 to 9 name material categories; 5 and 6
        /// have the same text as the GROW_EXP and GROW_EVOLVE face-icon tabs further down.
        /// </summary>
        public static string menu_diver_inventory_fix_type_5 = "強化素材";
        public static string menu_diver_inventory_fix_type_6 = "進化素材";
        // 「技能強化」テキスト
        public static string menu_diver_inventory_fix_type_7 = "技能成長素材";
        /// <summary>
        /// Type 8 matches the GROW_PARAM tab text, and type 9 repeats the for-sale text of
        /// menu_diver_inventory_for_sell.
        /// </summary>
        public static string menu_diver_inventory_fix_type_8 = "育成素材";
        public static string menu_diver_inventory_fix_type_9 = "出售用";

        /// <summary>
        /// 
        /// 夢行者プロフィール用テキスト
        /// 
        /// </summary>
        
        // 売却テキスト
        public static string menu_diver_profile_pig_for_sell = "出售用";
        // プロフィールのタイトル
        public static string menu_diver_profile_title = "個人檔案";

        //スキルパネルのカテゴリタブ
        public static string menu_faceicon_category_GROW_EXP = "強化素材";   // 経験値
        /// <summary>
        /// This skill tab text is shorter than inventory type 7, which adds 成長.
        /// </summary>
        public static string menu_faceicon_category_GROW_SKILL = "技能素材";  // 技
        public static string menu_faceicon_category_GROW_EVOLVE = "進化素材";  // 進化
        public static string menu_faceicon_category_GROW_PARAM = "育成素材";  // 成長

        // パッチアッフ゜テキスト
        public static string title_download_root_info = "依據連線狀態，有可能花費數分鐘。\n請於連線狀態良好的地點嘗試下載。";

        // ショートスキル
        public static string skill_panel_obj_charge_label_A = "使用技能券\n尚餘 {0} 次";
        /// <summary>
        /// Variant B is the all-targets form of A; both fill {0} with the number of uses left.
        /// </summary>
        public static string skill_panel_obj_charge_label_B = "使用全體技能券\n尚餘 {0} 次";
        /// <summary>
        /// {0} is the number of tickets the player holds, and the next field is the all-targets
        /// form.
        /// </summary>
        public static string skill_panel_obj_skill_short_txt_A = "要使用技能券嗎？\n目前持有 {0} 張";
        public static string skill_panel_obj_skill_short_txt_B = "要使用全體技能券嗎？\n目前持有 {0} 張";
        /// <summary>
        /// {0} is a turn count; for example, 3 gives "3 回合".
        /// </summary>
        public static string skill_panel_obj_skill_cost_charge = "{0} 回合";
        public static string skill_panel_obj_skill_short_txt_C = "尚餘 {0} 回合";

        // Facebook招待
        public static string menu_facebook_api_title = "邀請好友";
        /// <summary>
        /// If sent as a Facebook app request message, this must stay within the 60 characters that
        /// both CallAppRequestAsFriendSelector methods check before sending.
        /// </summary>
        public static string menu_facebook_api_message = "邀請您！";

        // ユーザー名入力画面デフォルトネーム
        public static string username_input_default_name = "請輸入名稱";

        // リザルトの拾得お宝関連UI
        // 獲得数値＋獲得文言の合成ように分かりやすくしたテキスト
        //ドロップアイテム
        public static string ui_text_result_sub_root_1stclear_bounus_txt_dream_drop = "已獲得 {0} 個夢石！";
        //ドロップゴールド
        public static string ui_text_result_sub_root_1stclear_bounus_txt_coin_drop = "已獲得 {0} 個金幣！";
    }

}
