using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// サーバから受け取ったテーブル (アイテム、ショップ、ログインボーナス) をクライアントで持つ.
/// 各テーブルは API の返信で作り直される。
/// </summary>
public class ServerClientDB : SingletonMonoBehaviour<ServerClientDB>
{
	/// <summary>
	/// アイテム情報 (ITEM_LIST の返信から)
	/// </summary>
	public class ItemInfo
	{
		public int		id;
		public string	item_name;
		public string	item_description;
		public int		item_icon;
		public int		item_effect;
	}

	/// <summary>
	/// ショップの商品 (SHOP_ITEM_LIST の返信から)
	/// </summary>
	public class ShopItemInfo
	{
		public int		id;
		public int		item_id;
		public int		item_icon;
		public int		item_price;
		public string	item_name_display;
		public int		item_price_display;
		public int		item_amount;
		public int		item_immediately_flag;
		public int		sell_flag;
		public int		shop_display_flag;
		public int		item_order;
		public int		purchase_limit;
		public int		item_have;
		public string	label_text;
		public string	label_text_unit;
	}

	/// <summary>
	/// ログインボーナスの一日分 (LOGIN_BONUS_LIST の返信から)
	/// </summary>
	public class LoginBonusInfo
	{
		public int		loginday;
		public string	category;		// "gem" "coin" "gacha" "card" "item" "custom"
		public int		item_id;
		public int		item_icon;
		public string	subject;
		public string	message;
	}

	/// <summary>
	/// アイテムID → アイテム情報
	/// </summary>
	public Dictionary<int, ItemInfo> ItemInfoTable = new Dictionary<int, ItemInfo>();

	/// <summary>
	/// ショップの商品一覧
	/// </summary>
	public List<ShopItemInfo> ShopItemLists = new List<ShopItemInfo>();

	/// <summary>
	/// 連続ログインボーナス (1日目から)
	/// </summary>
	public List<LoginBonusInfo> LoginBonusDayLists = new List<LoginBonusInfo>();

	/// <summary>
	/// 累計ログインボーナス
	/// </summary>
	public List<LoginBonusInfo> LoginBonusTotalDayLists = new List<LoginBonusInfo>();

	void Awake()
	{
		if (this != SingletonMonoBehaviour<ServerClientDB>.Instance)
		{
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// データの読み込み時、前のユーザーや前回のテーブルを捨てて受け取り直せる状態にする
	/// </summary>
	/// <summary>
	/// ダイバー情報のうちマスタから決まる項目 (最大レベル, 強化上限, 能力値, オーバーダイブスキル) を
	/// DiverID のマスタで埋める. 能力値はマスタの基本値に強化値を足したもの.
	/// </summary>
	public void GetDiverInfo(SaveData.DiverInfo info)
	{
		DiversData.DiverData data;
		if (!SingletonMonoBehaviour<DiversData>.Instance.DiverSets.TryGetValue(info.DiverID, out data))
		{
			return;
		}
		info.diver_max_level = data.max_level;
		info.diver_max_level_over_limit = data.max_level_over_limit;
		info.param_promote_limit_count = data.param_promote_limit_count;
		info.custom_od_skill_release_count = data.custom_od_skill_release_count;
		info.hp = data.base_life + info.diver_life_promote;
		info.atk = data.base_attack + info.diver_attack_promote;
		info.heal = data.base_heal + info.diver_heal_promote;
		info.overDiveSkill = new List<DiversData.JSON_OverDiveSkill>(data.overdiveSkill);
		info.customOverDiveSkill = data.customOverdiveSkill;
	}

	public void LoadLocalData()
	{
		ItemInfoTable.Clear();
		ShopItemLists.Clear();
		LoginBonusDayLists.Clear();
		LoginBonusTotalDayLists.Clear();
	}
}
